using UnityEngine;

namespace Com.Velderio.SimpleHostile
{
    public class WallCreaterDestroyer : MonoBehaviour
    {
        // Wall timers and the scale of walls sent out; the "Bullet" and "WallScale" power-ups change them.
        public float cTime;
        public float CurrentWallTimer = 5f;
        public float Dt;
        public float WallScaleToSend = 1;
    }
}
