/*
 * Splash screen that plays sounds on demand and moves to the next scene on a Jump press once
 * starting is allowed. Nothing here calls the sound methods or SetCanStart, so they must be
 * reached by name from elsewhere. Holding Escape for more than 1.5 s quits.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Splash : MonoBehaviour
{
    [SerializeField] private string m_nextScene;

    [SerializeField] private AudioCue m_soundLanneVex;
    [SerializeField] private AudioCue m_soundTitle;
    [SerializeField] private AudioCue m_soundTextIn;
    [SerializeField] private AudioCue m_soundTextOut;

    [SerializeField] private GameObject m_holdEscToQuit;

    private bool m_canStart;

    private float m_escHeldTime;

    void PlayAudioLanneVex()
    {
        SystemAudio.Play(m_soundLanneVex);
    }

    void PlayAudioTitle()
    {
        SystemAudio.Play(m_soundTitle);
    }

    void PlayTextIn()
    {
        SystemAudio.Play(m_soundTextIn);
    }
    

    void PlayTextOut()
    {
        SystemAudio.Play(m_soundTextOut);
    }

    /// <summary>
    /// Until this runs, Jump presses are ignored.
    /// </summary>
    void SetCanStart()
    {
        m_canStart = true;
    }

    void Update()
    {
        if (m_canStart && Input.GetButtonDown("Jump"))
        {
            // m_nextScene must name a scene in the build.
            SceneManager.LoadScene(m_nextScene);
        }

        if (Input.GetKey(KeyCode.Escape))
        {
            m_holdEscToQuit.SetActive(true);
            m_escHeldTime += Time.deltaTime;

            // The timer resets on release, so the hold must be continuous.
            if (m_escHeldTime > 1.5f)
            {
                Application.Quit();
            }
        }
        else
        {
            m_holdEscToQuit.SetActive(false);
            m_escHeldTime = 0.0f;
        }
    }
}
