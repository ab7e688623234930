/*
 * Switches an exit's sprite between closed and open each frame and plays a door sound. The exit is
 * open when every CarryTarget in the scene reports filled, and also when none exist. Start records
 * the state at load, so an exit that is already open makes no sound. The sound plays on a
 * closed-to-open change, and since m_wasOpen is never set back to false, it plays at most once.
 */
using UnityEngine;

public class ExitSprite : MonoBehaviour
{
    [SerializeField] private Sprite m_closedSprite;
    [SerializeField] private Sprite m_openSprite;

    [SerializeField] private AudioCue m_doorsound;

    SpriteRenderer m_spriteRenderer;

    private bool m_wasOpen = false;

    /// <summary>
    /// Searches the scene on each call. It returns true for an empty scene, because no target can
    /// fail the test.
    /// </summary>
    public bool IsOpen()
    {
        CarryTarget[] carryTargets = GameObject.FindObjectsOfType<CarryTarget>();

        foreach (CarryTarget carryTarget in carryTargets)
        {
            if (!carryTarget.IsFilled())
            {
                return false;
            }
        }

        return true;
    }

    void Awake()
    {
        m_spriteRenderer = GetComponent<SpriteRenderer>();
    }

    void Start()
    {
        m_wasOpen = true;

        CarryTarget[] carryTargets = GameObject.FindObjectsOfType<CarryTarget>();

        foreach (CarryTarget carryTarget in carryTargets)
        {
            if (!carryTarget.IsFilled())
            {
                m_wasOpen = false;
            }
        }
    }
    
    void Update()
    {
        bool open = true;

        CarryTarget[] carryTargets = GameObject.FindObjectsOfType<CarryTarget>();

        foreach (CarryTarget carryTarget in carryTargets)
        {
            if (!carryTarget.IsFilled())
            {
                open = false;
            }
        }

        if (open)
        {
            m_spriteRenderer.sprite = m_openSprite;
        }
        else
        {
            m_spriteRenderer.sprite = m_closedSprite;
        }

        // Only the closed-to-open edge plays the sound. Closing again does not reset m_wasOpen.
        if (open && !m_wasOpen)
        {
            SystemAudio.Play(m_doorsound);
            m_wasOpen = true;
        }
    }
}
