/*
 * Runs side-to-side walking, jumping and ground detection for a Rigidbody2D character, with walk,
 * jump and land sounds. Ground state is found in FixedUpdate by a downward box cast against the
 * "Ground" layer. Two timers in Update soften jump timing. A jump pressed slightly before landing
 * is buffered and fires on touchdown. A jump pressed slightly after walking off a ledge is still
 * allowed. A controller calls SetCrouching before SetWalkDirection and Jump each frame, because
 * both read the crouch flag.
 */
using UnityEngine;

public class CharacterMovement : MonoBehaviour
{
    [SerializeField] private float m_speed = 20.0f;
    [SerializeField] private float m_jumpForce = 50.0f;
    [SerializeField] private bool m_faceWalkingDirection;
    [SerializeField] private float m_groundDetectDistance = 10.0f;
    [SerializeField] private Vector2 m_groundBoxDetectSize = new Vector2(10,10);

    /// <summary>
    /// Both tolerances are seconds. With 0.1, a jump pressed 0.05 s before landing still fires when
    /// landing is detected.
    /// </summary>
    [SerializeField] private float m_earlyJumpToleranceTime = 0.1f;
    [SerializeField] private float m_lateJumpToleranceTime = 0.1f;


    [SerializeField] private AudioCue m_soundJump;
    [SerializeField] private AudioCue m_soundLand;
    [SerializeField] private AudioCue m_soundWalk;

    private Rigidbody2D m_rigidBody;
    private bool m_grounded = true;

    private float m_earlyJumpTimer;
    private float m_lateJumpTimer;

    private AudioSource m_soundWalkSource;

    private bool m_walking;
    private bool m_crouching;

    public void SetWalkSpeed(float speed)
    {
        m_speed = speed;
    }

    public void SetCrouching(bool crouching)
    {
        m_crouching = crouching;
    }

    public bool GetWalking()
    {
        return m_walking;
    }

    public bool GetGrounded()
    {
        return m_grounded;
    }

    public bool GetShouldAnimateLegs()
    {
        return m_walking && m_grounded;
    }

    public void SetWalkDirection(Vector3 walkDirection)
    {
        // Crouching on the ground stops horizontal motion; crouching in the air does not.
        if (m_grounded && m_crouching)
        {
            walkDirection = Vector3.zero;
        }

        // Only the x velocity is set, so gravity and jump velocity in y are kept.
        m_rigidBody.velocity = new Vector2(walkDirection.x * m_speed, m_rigidBody.velocity.y);

        bool playSound = false;

        m_walking = walkDirection != Vector3.zero;

        if (m_walking)
        {
            if (m_faceWalkingDirection)
            {
                // X scale becomes the raw input x. An input of -1 mirrors the character, and a
                // partial analog value scales it by that fraction.
                transform.localScale = new Vector3(walkDirection.x, 1.0f, 1.0f);
            }

            playSound = m_grounded;
        }

        if (playSound)
        {
            // A new walk sound starts only when none is playing, so the loop restarts each time a
            // clip finishes.
            if (m_soundWalkSource == null || !m_soundWalkSource.isPlaying)
            {
                m_soundWalkSource = SystemAudio.Play(m_soundWalk);
            }
        }
        else
        {
            StopWalkSound();
        }
    }

    public void Jump()
    {
        // Crouching blocks jumping outright, even a buffered or late jump.
        if (m_crouching)
        {
            return;
        }

        // The late-jump timer is set only when the character walks off a ledge while falling. A
        // jump in that window still counts as grounded.
        if (m_grounded || m_lateJumpTimer > 0)
        {
            SystemAudio.Play(m_soundJump);
            m_rigidBody.velocity = new Vector2(m_rigidBody.velocity.x, m_jumpForce);
            m_grounded = false;
        }
        else
        {
            // A press in the air is remembered, and FixedUpdate fires it on landing if the timer
            // is still positive.
            m_earlyJumpTimer = m_earlyJumpToleranceTime;
        }
    }

    public bool IsGrounded()
    {
        return m_grounded;
    }

    void StopWalkSound()
    {
        if (m_soundWalkSource != null && m_soundWalkSource.isPlaying)
        {
            SystemAudio.Stop(m_soundWalkSource, 0.1f);
            m_soundWalkSource = null;
        }
    }

    void OnDisable()
    {
        StopWalkSound();
    }

    void OnDestroy()
    {
        StopWalkSound();
    }

    void Awake()
    {
        m_rigidBody = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        if (m_earlyJumpTimer > 0)
        {
            m_earlyJumpTimer -= Time.deltaTime;
        }
        
        if (m_lateJumpTimer > 0)
        {
            m_lateJumpTimer -= Time.deltaTime;
        }
    }

    void FixedUpdate()
    {
        // The box is cast from the character's pivot straight down; any "Ground" hit within the
        // distance counts as ground.
        RaycastHit2D hit = Physics2D.BoxCast(transform.position, m_groundBoxDetectSize, 0.0f, Vector3.down, m_groundDetectDistance, LayerMask.GetMask("Ground"));

        if (hit.collider != null)
        {
            // Landing requires velocity y of 0 or less, so passing upward through ground does not
            // count as landing.
            if (m_rigidBody.velocity.y <= 0)
            {
                if (!m_grounded)
                {
                    m_grounded = true;

                    // A buffered jump replaces the landing sound and launches the character on the
                    // same physics step.
                    if (m_earlyJumpTimer > 0)
                    {
                        m_earlyJumpTimer = 0.0f;
                        Jump();
                    }
                    else
                    {
                        SystemAudio.Play(m_soundLand);
                    }
                }
            }
        }
        else
        {
            // Only leaving the ground while falling starts the late-jump window. A jump sets
            // m_grounded false itself and has y velocity above 0.
            if (m_rigidBody.velocity.y < 0 && m_grounded)
            {
                m_lateJumpTimer = m_lateJumpToleranceTime;
                m_grounded = false;
            }
        }
    }
}
