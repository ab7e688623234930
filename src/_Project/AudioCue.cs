using UnityEngine;

[System.Serializable]
public class AudioCue
{
    public AudioClip m_clip;
    public float m_volume = 1.0f;

    public void Play()
    {
        SystemAudio.Play(this);
    }
}
