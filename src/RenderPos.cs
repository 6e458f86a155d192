/*
 * Copies the assigned camera's position and rotation in LateUpdate, after the Update calls have
 * moved it; with no camera set it does nothing.
 */
using UnityEngine;

namespace Com.Velderio.SimpleHostile
{
    public class RenderPos : MonoBehaviour
    {
        public Transform playerCamera;

        void LateUpdate()
        {
            if (playerCamera != null)
            {
                transform.position = playerCamera.position;
                transform.rotation = playerCamera.rotation;
            }
        }
    }
}
