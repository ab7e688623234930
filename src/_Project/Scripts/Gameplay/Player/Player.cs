/*
 * Reads input each frame and drives CharacterMovement, the feet animator and the crouch state. It
 * also handles death, goal and powerup messages, which can reach it by name through SendMessage,
 * as TriggerTile sends to the player root. Crouching toggles on button press and is forced on when
 * the area above the feet overlaps ground. Standing up waits for room. While dead or won, walking
 * input is replaced by zero. Death reloads the current scene and a win loads the named level, each
 * after its sound and the HUD fade.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Player : MonoBehaviour
{
    [SerializeField] private GameObject m_feet;
    [SerializeField] private GameObject m_feetCrouch;

    /// <summary>
    /// The uncrouch ease moves feet from this height to 0 in m_uncrouchTime. With 16 and 0.5, that
    /// is 32 units per second, so half a second.
    /// </summary>
    [SerializeField] private float m_feetHeightCrouching = 16.0f;
    [SerializeField] private float m_uncrouchTime = 0.5f;

    [SerializeField] private AudioCue m_soundWin;
    [SerializeField] private AudioCue m_soundLose;

    [SerializeField] private AudioCue m_soundLotion;

    private CharacterMovement m_characterMovement;
    private BodyBlockManager m_bodyBlockManager;
    
    private bool m_crouching;
    private bool m_shouldCrouch;

    private float m_feetHeight;

    private bool m_dead = false;
    private bool m_won = false;

    void Awake()
    {
        m_characterMovement = GetComponent<CharacterMovement>();
        m_bodyBlockManager = GetComponentInChildren<BodyBlockManager>();
    }

    void Update()
    {
        if (Input.GetButtonDown("Crouch"))
        {
            m_shouldCrouch = !m_shouldCrouch;
        }

        // A BoxCast with distance 0 only tests overlap at its start. This is true when no "Ground"
        // collider overlaps the 31 by 14 box centred one unit below the pivot.
        bool shouldNotCheckCeiling = Physics2D.BoxCast((Vector2)transform.position + new Vector2(0, -1),
            new Vector2(31, 14), 0.0f, Vector2.one, 0.0f, LayerMask.GetMask("Ground")) == false;

        // An overlap of "Ground" with the box 11 units above the feet forces a crouch even without
        // the toggle.
        bool boxTooBig = Physics2D.BoxCast((Vector2)m_feet.transform.position + new Vector2(0, 11),
            new Vector2(15, 10), 0.0f, Vector2.one, 0.0f, LayerMask.GetMask("Ground"));

        if ((m_shouldCrouch || boxTooBig) && !m_crouching)
        {
            m_crouching = true;
            m_feetCrouch.SetActive(true);

            m_feetHeight = m_feetHeightCrouching;
            m_feet.transform.localPosition = m_feet.transform.localPosition.WithY(m_feetHeight);
        }
        else 
        {
            // Standing is refused while ground overlaps the test box, unless the BodyBlockManager
            // reports standing room.
            if (!m_shouldCrouch && m_crouching)
            {
                if (shouldNotCheckCeiling || m_bodyBlockManager.GetHasStandingRoom())
                {
                    m_crouching = false;
                    m_feetCrouch.SetActive(false);

                    // Reasserting the crouched height makes the ease below always start from the
                    // crouched position.
                    m_feetHeight = m_feetHeightCrouching;
                    m_feet.transform.localPosition = m_feet.transform.localPosition.WithY(m_feetHeight);
                }
            }
        }
        
        if (!m_crouching && m_feetHeight > 0)
        {
            m_feetHeight = Mathf.MoveTowards(m_feetHeight, 0.0f, Time.deltaTime * m_feetHeightCrouching / m_uncrouchTime);
            m_feet.transform.localPosition = m_feet.transform.localPosition.WithY(m_feetHeight);
        }

        // This is set before SetWalkDirection, so that call sees this frame's crouch state when it
        // zeroes movement.
        m_characterMovement.SetCrouching(m_crouching);
        
        if (m_dead || m_won)
        {
            m_characterMovement.SetWalkDirection(Vector3.zero);
        }
        else
        {
            m_characterMovement.SetWalkDirection(new Vector3(Input.GetAxis("Horizontal"), 0));

            if (Input.GetButtonDown("Jump"))
            {
                m_characterMovement.Jump();
            }
        }
        
        // The animator is fetched from the feet each frame; the feet object must carry one.
        Animator animator = m_feet.GetComponent<Animator>();

        animator.SetBool("Walking", m_characterMovement.GetWalking());
        animator.SetBool("Grounded", m_characterMovement.GetGrounded());

        if (m_characterMovement.GetWalking())
        {
            // Feet face right when the axis is 0 or above. This runs only while walking, so the
            // last facing stays when the player stops.
            m_feet.transform.localScale = m_feet.transform.localScale.WithX(Input.GetAxis("Horizontal") < 0 ? -1 : 1);
        }
    }

    /// <summary>
    /// The dead and won flags make repeat deaths, and a death after winning, do nothing.
    /// </summary>
    void MsgDie()
    {
        if (m_dead || m_won)
        {
            return;
        }

        m_dead = true;

        StartCoroutine(CoroutineDie());
    }

    void MsgGoal(string nextLevel)
    {
        if (m_dead || m_won)
        {
            return;
        }

        // The goal is accepted only when every CarryTarget is filled, which matches ExitSprite's
        // open rule. Otherwise the message is ignored and can be sent again later.
        CarryTarget[] carryTargets = GameObject.FindObjectsOfType<CarryTarget>();

        foreach (CarryTarget carryTarget in carryTargets)
        {
            if (!carryTarget.IsFilled())
            {
                return;
            }
        }

        m_won = true;

        StartCoroutine(CoroutineWin(nextLevel));
    }

    void MsgPowerup()
    {
        SystemAudio.Play(m_soundLotion);

        // Raising the block maximum also grows the HUD indicator, since HUD reads the manager
        // every frame.
        GetComponentInChildren<BodyBlockManager>().IncreaseMaxBlocks();
    }

    /// <summary>
    /// Timeline: wait 0.2 s, show the death popup, shake the main camera for 0.5 s at intensity 10,
    /// start the lose sound, wait 0.5 s, fade. It then waits until the sound ends and reloads the
    /// active scene by name.
    /// </summary>
    IEnumerator CoroutineDie()
    {
        m_dead = true;

        yield return new WaitForSeconds(0.2f);

        Singleton<HUD>.Get.ShowDeathPopup();

        Camera.main.GetComponent<FollowCamera>().Shake(0.5f, 10);

        AudioSource audio = SystemAudio.Play(m_soundLose);

        yield return new WaitForSeconds(0.5f);

        Singleton<HUD>.Get.SetFade(true);

        // A null source skips the wait, so the scene loads right after the fade starts.
        while (audio != null && audio.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Same timeline as death without the popup or shake. It loads nextLevel by name, which must be
    /// a scene in the build.
    /// </summary>
    IEnumerator CoroutineWin(string nextLevel)
    {
        m_won = true;

        yield return new WaitForSeconds(0.2f);

        AudioSource audio = SystemAudio.Play(m_soundWin);

        yield return new WaitForSeconds(0.5f);

        Singleton<HUD>.Get.SetFade(true);

        while (audio != null && audio.isPlaying)
        {
            yield return new WaitForEndOfFrame();
        }

        UnityEngine.SceneManagement.SceneManager.LoadScene(nextLevel);
    }
}
