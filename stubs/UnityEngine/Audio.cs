// Plain stand-in for the Unity engine: AudioSource is the speaker, it prints the clips it plays.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;

        /// <summary>
        /// Unity has no public AudioClip constructor; clips come from assets or AudioClip.Create.
        /// </summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1.0f;
        public bool loop;
        private bool m_playing;
        private float m_startTime;

        public bool isPlaying => m_playing && clip && (loop || Time.time - m_startTime < clip.length);

        public void Play()
        {
            m_playing = true;
            m_startTime = Time.time;
            Engine.Log("[sound] " + clip.name);
        }

        public void Stop()
        {
            if (isPlaying)
            {
                Engine.Log("[sound stops] " + clip.name);
            }
            m_playing = false;
        }
    }
}
