// Stand-in for the Unity engine's AudioSource: not Unity, only what the project's scripts call. Nothing is
// heard; the source keeps its clip, volume and loop settings.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public void Play() { }

        public void Stop() { }

        public void PlayOneShot(AudioClip clip) { }
    }
}
