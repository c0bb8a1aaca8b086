// Stand-in for Unity's AudioClip, AudioSource and AudioListener (engine not available here): no sound, only play state and time.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples;
        public int channels;
        public int frequency;

        /// <summary>Length in seconds.</summary>
        public float length
        {
            get { return frequency > 0 ? (float)samples / frequency : 0f; }
        }

        /// <summary>A blank clip of lengthSamples / frequency seconds, as Unity's AudioClip.Create.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioListener : Behaviour
    {
        /// <summary>While set, no AudioSource advances its play time.</summary>
        public static bool pause;
    }

    /// <summary>Plays in real time (unscaled, times pitch): isPlaying stays true until the clip's length has passed, or forever when looping.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public float time;

        private bool m_playing;
        private float m_oneShotLeft;
        private AudioClip m_oneShot;

        /// <summary>Stand-in only, for the host: the clip of the last PlayOneShot while one-shots play, else null.</summary>
        public AudioClip oneShotClip
        {
            get { return m_oneShotLeft > 0f ? m_oneShot : null; }
        }

        public bool isPlaying
        {
            get { return m_playing || m_oneShotLeft > 0f; }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            time = 0f;
            m_playing = true;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null)
            {
                m_oneShotLeft = Mathf.Max(m_oneShotLeft, clip.length);
                m_oneShot = clip;
            }
        }

        public void Stop()
        {
            m_playing = false;
            m_oneShotLeft = 0f;
            time = 0f;
        }

        internal override void OnEngineAwake()
        {
            if (playOnAwake)
            {
                Play();
            }
        }

        internal override void OnEngineUpdate()
        {
            if (AudioListener.pause)
            {
                return;
            }
            float dt = Time.unscaledDeltaTime * Mathf.Abs(pitch);
            m_oneShotLeft = Mathf.Max(0f, m_oneShotLeft - dt);
            if (!m_playing)
            {
                return;
            }
            if (clip == null)
            {
                Stop();
                return;
            }
            time += dt;
            if (time >= clip.length)
            {
                if (loop && clip.length > 0f)
                {
                    time %= clip.length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
