/*
 * Jitters this object's local position in x and y by up to Magnitude each frame for Duration
 * seconds, then returns it to its starting point. Shaker restarts any running shake but keeps the
 * first rest position, so repeated calls never take a jittered spot as the origin.
 */
using System.Collections;
using UnityEngine;

namespace Com.Velderio.SimpleHostile
{
    public class CameraShake : MonoBehaviour
    {
        public float Duration = 0.25f;
        public float Magnitude = 0.2f;

        private Vector3 origin;
        private bool shaking;

        public void Shaker()
        {
            StopAllCoroutines();
            if (!shaking)
            {
                origin = transform.localPosition;
            }
            StartCoroutine(Shake());
        }

        private IEnumerator Shake()
        {
            shaking = true;
            float t = 0;
            while (t < Duration)
            {
                transform.localPosition = origin + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * Magnitude;
                t += Time.deltaTime;
                yield return null;
            }
            transform.localPosition = origin;
            shaking = false;
        }
    }
}
