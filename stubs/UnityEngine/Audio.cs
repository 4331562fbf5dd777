// Stand-in for the engine's audio: silent clips and sources that play for the clip's length in engine time.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Loop;
        [SerializeField] private float m_Volume = 1f;
        private float playingUntil = -1;
        private float oneShotUntil = -1;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp(value, 0, 1); }
        }

        public bool isPlaying
        {
            get { return Time.time < playingUntil || Time.time < oneShotUntil; }
        }

        public void Play()
        {
            if (clip == null)
            {
                return;
            }
            playingUntil = loop ? float.MaxValue : Time.time + clip.length;
            Debug.Log(string.Format("sound: {0} (volume {1:0.##}{2})", clip.name, volume, loop ? ", loop" : ""));
        }

        public void Stop()
        {
            playingUntil = -1;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            if (oneShot == null)
            {
                return;
            }
            oneShotUntil = System.Math.Max(oneShotUntil, Time.time + oneShot.length);
            Debug.Log(string.Format("sound: {0} (volume {1:0.##})", oneShot.name, volume));
        }
    }
}
