using UnityEngine;

namespace Com.Velderio.SimpleHostile
{
    public class OnWall : MonoBehaviour
    {
        // Charging into a "ManCWalls" wall shakes the camera unless its type is 1 or 2.
        public int WallTypeOnWall;
    }
}
