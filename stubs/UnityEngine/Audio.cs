// Stands in for Unity: audio. Nothing is heard; a source plays its clip for the clip's length of simulated time.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        internal float m_length = 60f;
        public float length { get { return m_length; } }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        float m_start;
        bool m_playing;

        public bool isPlaying { get { return m_playing && clip != null && (loop || Time.time - m_start < clip.length); } }

        public void Play() { m_playing = true; m_start = Time.time; }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }
}
