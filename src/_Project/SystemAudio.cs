/*
 * Plays audio cues by adding a fresh AudioSource to the singleton's object on each call, and
 * Update destroys each source once it stops playing. Music is one such source set to loop, so it
 * stays playing and is never reclaimed until it is stopped. Starting new music first fades the old
 * music out. Stop fades any source linearly to silence over fadeTime in a coroutine, then stops
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SystemAudio : Singleton<SystemAudio>
{
    private List<AudioSource> m_sources = new List<AudioSource>();
    private AudioSource m_music;

    public static AudioSource Play(AudioCue cue)
    {
        if (cue == null || cue.m_clip == null)
        {
            return null;
        }

        SystemAudio system = Singleton<SystemAudio>.Get;
        AudioSource source = system.gameObject.AddComponent<AudioSource>();
        source.clip = cue.m_clip;
        source.volume = cue.m_volume;
        source.Play();
        system.m_sources.Add(source);
        return source;
    }

    public static void PlayMusic(AudioCue cue, float fadeTime)
    {
        SystemAudio system = Singleton<SystemAudio>.Get;
        if (system.m_music != null)
        {
            Stop(system.m_music, fadeTime);
        }

        system.m_music = Play(cue);
        if (system.m_music != null)
        {
            system.m_music.loop = true;
        }
    }

    public static void Stop(AudioSource source, float fadeTime)
    {
        Singleton<SystemAudio>.Get.StartCoroutine(CoroutineFadeOut(source, fadeTime));
    }

    static IEnumerator CoroutineFadeOut(AudioSource source, float fadeTime)
    {
        float startVolume = source.volume;
        // The null check lets the fade end quietly if the source is destroyed mid-fade, and a
        // fadeTime of 0 skips the loop and stops at once. For example, with fadeTime 2, at time
        // 0.5 the volume is 75% of its start.
        for (float time = 0.0f; time < fadeTime && source != null; time += Time.deltaTime)
        {
            source.volume = startVolume * (1.0f - time / fadeTime);
            yield return null;
        }

        if (source != null)
        {
            source.Stop();
        }
    }

    void Update()
    {
        foreach (AudioSource source in m_sources.ToArray())
        {
            if (!source.isPlaying)
            {
                m_sources.Remove(source);
                Destroy(source);
            }
        }
    }
}
