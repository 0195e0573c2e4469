// Stand-in for Unity's audio (UnityEngine): sources, listener and clips hold state; no sound is played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float m_Length;
        private int m_Frequency = 44100;
        private int m_Channels = 1;

        private AudioClip()
        {
        }

        public float length => m_Length;

        public int frequency => m_Frequency;

        public int channels => m_Channels;

        public int samples => (int)(m_Length * m_Frequency);

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            // The stream flag is ignored and only the length, channel count and frequency are
            // kept; Unity's clip also holds sample data.
            return new AudioClip { name = name, m_Length = (float)lengthSamples / frequency, m_Channels = channels, m_Frequency = frequency };
        }
    }

    // A clip "plays" until its length has passed in game time (scaled by pitch); a looping one until Stop.
    public class AudioSource : Behaviour
    {
        private float m_StartTime;
        private float m_PlayLength = -1f;
        private float m_PausedAt = -1f;
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public float spatialBlend;
        public int priority = 128;
        public float maxDistance = 500f;

        public bool isPlaying
        {
            get
            {
                if (m_PlayLength < 0f || m_PausedAt >= 0f) return false;
                if (loop && clip != null) return true;
                return (Time.time - m_StartTime) * Mathf.Abs(pitch) < m_PlayLength;
            }
        }

        public float time
        {
            get { return m_PlayLength < 0f ? 0f : ((m_PausedAt >= 0f ? m_PausedAt : Time.time) - m_StartTime) * Mathf.Abs(pitch); }
            set { m_StartTime = Time.time - value / Mathf.Max(0.0001f, Mathf.Abs(pitch)); }
        }

        public void Play()
        {
            if (clip == null) return;
            m_StartTime = Time.time;
            m_PlayLength = clip.length;
            m_PausedAt = -1f;
        }

        /// <summary>
        /// The delay argument is ignored and playback starts at once; Unity waits that many samples
        /// before starting.
        /// </summary>
        public void Play(ulong delay) => Play();

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null) return;
            float remaining = isPlaying && !loop ? m_PlayLength - time : 0f;
            if (!isPlaying || (!loop && clip.length > remaining))
            {
                m_StartTime = Time.time;
                m_PlayLength = clip.length;
                m_PausedAt = -1f;
            }
        }

        public void Stop()
        {
            m_PlayLength = -1f;
            m_PausedAt = -1f;
        }

        public void Pause()
        {
            if (isPlaying) m_PausedAt = Time.time;
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
