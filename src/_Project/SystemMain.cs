/*
 * Keeps one persistent SystemMain across scenes. The first instance survives loads, and any later
 * one is destroyed in Awake. At game start the survivor instantiates a copy of each listed
 * system's GameObject as its child, then starts music and ambient sound. Each later scene load
 * runs a level-load step that waits one frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SystemMain : Singleton<SystemMain>
{
    [SerializeField] private AudioCue m_soundAmbient;
    [SerializeField] private AudioCue m_music;
    
    /// <summary>
    /// Each entry's whole GameObject is copied, not just the component.
    /// </summary>
    [SerializeField] private List<Component> m_systems;

    void Awake()
    {
        SetSingleton(false);

        // A second copy from a reloaded scene removes itself, so the systems are built only once.
        if (Singleton<SystemMain>.Instance != null && Singleton<SystemMain>.Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        // Marks the object to persist across scene loads; Unity requires it to be a root object
        // for this to work.
        DontDestroyOnLoad(this);

        OnGameStart();
        OnLevelLoad();
    }
    
    void Start()
    {
    }

    void OnLevelWasLoaded(int level)
    {
        // A duplicate still gets this callback before its deferred Destroy completes, so it must
        // not run level logic.
        if (Singleton<SystemMain>.Instance != null && Singleton<SystemMain>.Instance != this)
        {
            return;
        }

        OnLevelLoad();
    }

    void Update()
    {
    }

    void OnGameStart()
    {
        foreach (var system in m_systems)
        {
            Transform child = Instantiate(system.gameObject).transform;
            // The copy takes the source's name, replacing the "(Clone)" suffix Unity adds, so it
            // can be found by that name.
            child.name = system.name;
            child.parent = transform;
        }

        SystemAudio.PlayMusic(m_music, 0.0f);
        m_soundAmbient.Play();
    }

    void OnLevelLoad()
    {
        StartCoroutine(CoroutineOnLevelLoad());
    }

    IEnumerator CoroutineOnLevelLoad()
    {       
        // Waits until the frame ends, after the new scene's objects have run their first updates.
        yield return new WaitForEndOfFrame();
    }
}
