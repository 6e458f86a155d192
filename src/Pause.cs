/*
 * Flips the static paused flag that ChargeSystem and Commands read. While paused it shows the
 * pause menu and frees and shows the cursor; otherwise it locks and hides the cursor.
 */
using UnityEngine;

namespace Com.Velderio.SimpleHostile
{
    public class Pause : MonoBehaviour
    {
        public static bool paused = false;

        public void TogglePause()
        {
            paused = !paused;

            // The first child is the pause menu.
            transform.GetChild(0).gameObject.SetActive(paused);
            Cursor.lockState = paused ? CursorLockMode.None : CursorLockMode.Locked;
            Cursor.visible = paused;
        }
    }
}
