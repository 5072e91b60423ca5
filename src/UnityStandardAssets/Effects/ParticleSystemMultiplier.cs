using UnityEngine;

namespace UnityStandardAssets.Effects
{
    public class ParticleSystemMultiplier : MonoBehaviour
    {
        // a simple script to scale the size, speed and lifetime of a particle system
        public float multiplier = 1;


        private void Start()
        {

            var systems = GetComponentsInChildren<ParticleSystem>();
            foreach (var system in systems)
            {

                system.startSize *= multiplier;
                system.startSpeed *= multiplier;
                // Lerp at 0.5 gives the midpoint between multiplier and 1, so a multiplier of 3
                // scales lifetime by 2 and 0.5 scales it by 0.75.
                system.startLifetime *= Mathf.Lerp(multiplier, 1, 0.5f); // make sure lifetime doesn't scale as much
                system.Clear();
                system.Play();
            }
        }
    }
}
