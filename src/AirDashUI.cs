/*
 * Keeps the air-dash slider filling back toward 1 over the local player's AirDashResetTime, and
 * flashes the slider's fill in NopeColor for NopeTime whenever RunNope is called. Update finds
 * ManagerV2 each frame and does nothing until it has a local player.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Com.Velderio.SimpleHostile
{
    public class AirDashUI : MonoBehaviour
    {
        public Slider AirDashSlider;
        // The slider's fill; it flashes NopeColor when a dash is refused.
        public Image Fill;
        public Color NopeColor = Color.red;
        public float NopeTime = 0.2f;

        private Color fillColor;
        private bool flashing;

        void Update()
        {
            ManagerV2 mv2 = FindObjectOfType<ManagerV2>();
            if (mv2 == null || mv2.LocalPlayer == null)
            {
                return;
            }
            float resetTime = mv2.LocalPlayer.GetComponent<Player>().AirDashResetTime;
            if (resetTime <= 0)
            {
                AirDashSlider.value = 1;
            }
            else if (AirDashSlider.value < 1)
            {
                // With a reset time of 3, each frame adds deltaTime / 3, so an empty slider is
                // full after 3 seconds; Min stops it at 1.
                AirDashSlider.value = Mathf.Min(1, AirDashSlider.value + Time.deltaTime / resetTime);
            }
        }

        public void RunNope()
        {
            StopAllCoroutines();
            // Mid-flash Fill.color is NopeColor, so the colour is saved only when no flash is
            // running; this keeps the true colour to restore.
            if (!flashing)
            {
                fillColor = Fill.color;
            }
            StartCoroutine(Nope());
        }

        private IEnumerator Nope()
        {
            flashing = true;
            Fill.color = NopeColor;
            yield return new WaitForSeconds(NopeTime);
            Fill.color = fillColor;
            flashing = false;
        }
    }
}
