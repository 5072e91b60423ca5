using UnityEngine;

namespace UnityStandardAssets.Effects
{
    public class SmokeParticles : MonoBehaviour
    {
        public AudioClip[] extinguishSounds; // an array of sounds to chose from when smoke is extinguished


        /// <summary>
        /// Integer Random.Range excludes its upper bound, so every index is valid; an empty array
        /// would throw here.
        /// </summary>
        private void Start()
        {
            // pick a random extinguish sound effect to play
            GetComponent<AudioSource>().clip = extinguishSounds[Random.Range(0, extinguishSounds.Length)];
            GetComponent<AudioSource>().Play();
        }
    }
}
