// Stand-in for UnityEngine's AudioSource and AudioListener (no Unity on .NET): they hold their
// settings and play nothing.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        float volumeValue = 1f;

        public AudioClip clip { get; set; }

        public float volume
        {
            get { return volumeValue; }
            set { volumeValue = Mathf.Clamp01(value); }
        }

        public bool loop { get; set; }

        public bool mute { get; set; }

        public bool ignoreListenerPause { get; set; }

        public bool ignoreListenerVolume { get; set; }

        public void Play() { }

        public void PlayOneShot(AudioClip clip) { }

        public void Stop() { }

        public void Pause() { }

        public void UnPause() { }
    }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1f;
    }
}
