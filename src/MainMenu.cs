/*
 * Resets pause and frees the cursor when the menu loads, and passes menu buttons to the launcher
 * or quits.
 */
using UnityEngine;

namespace Com.Velderio.SimpleHostile
{
    public class MainMenu : MonoBehaviour
    {
        public Launcher launcher;
        private void Start()
        {
            // Pause.paused is static and survives scene loads.
            Pause.paused = false;


            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;


        }
        public void JoinMatch()
        {
            launcher.Join();

        }
        public void CreateMatch()
        {
            launcher.Create();

        }
        public void QuitGame()
        {
            Application.Quit();

        }
    }
}
