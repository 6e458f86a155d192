/*
 * Holds a clip list and lets callers set its AudioSource's volume and destroy its object after s
 * seconds.
 */
using UnityEngine;

namespace Com.Velderio.SimpleHostile
{
    public class SoundMakerWW : MonoBehaviour
    {
        public AudioClip[] ListedSounds;

        public void VolAdj(float v)
        {
            GetComponent<AudioSource>().volume = v;
        }

        public void DestroyInSec(float s)
        {
            Destroy(gameObject, s);
        }
    }
}
