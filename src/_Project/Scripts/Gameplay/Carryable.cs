/*
 * A pickup object that a BodyBlock grabs on trigger contact. OnPickup and OnDrop swap its physics.
 * While carried it has no Rigidbody2D and its trigger is off, so it cannot start another pickup.
 * Dropping unparents it and adds a fresh body that can only fall straight down.
 */
using UnityEngine;

public class Carryable : MonoBehaviour
{
    [SerializeField] private string m_typeId;
    [SerializeField] private Collider2D m_triggerCollision;

    [SerializeField] private AudioCue m_soundPickUp;
    [SerializeField] private AudioCue m_soundDrop;

    private Animator m_animator;
    private Rigidbody2D m_rigidBody;

    private bool m_carrying;
    private bool m_everPickedUp;
    private float m_blockPickupTimer;

    public string GetTypeId()
    {
        return m_typeId;
    }

    public Vector2 GetSize()
    {
        // Size is taken from the world bounds of the first child SpriteRenderer, so it includes
        // scale.
        return GetComponentInChildren<SpriteRenderer>().bounds.size;
    }

    public bool IsCarrying()
    {
        return m_carrying;
    }

    public void OnDrop()
    {
        transform.SetParent(null);

        m_carrying = false;
        m_triggerCollision.enabled = true;

        m_rigidBody = gameObject.AddComponent<Rigidbody2D>();
        // Freezing X and rotation makes the dropped item fall vertically without sliding or
        // tipping.
        m_rigidBody.constraints |= RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation;
    }

    public void OnPickup()
    {
        // The pickup sound plays only on the first pickup of this item's life.
        if (!m_carrying && !m_everPickedUp)
        {
            SystemAudio.Play(m_soundPickUp);
        }

        if (m_animator)
        {
            m_animator.Play("Pickup");
        }

        m_everPickedUp = true;
        m_carrying = true;

        // The body is removed so the carrier drives its position. OnDrop re-adds one.
        Destroy(m_rigidBody);
        m_triggerCollision.enabled = false;

    }

    public AudioCue GetDropSound()
    {
        return m_soundDrop;
    }

    void Awake()
    {
        m_animator = GetComponent<Animator>();
        m_rigidBody = GetComponent<Rigidbody2D>();
    }

    void Update()
    {
        // Counts down while positive. Pickup below is refused until it reaches zero or less.
        if (m_blockPickupTimer > 0)
        {
            m_blockPickupTimer -= Time.deltaTime;
        }
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if (!m_carrying && m_blockPickupTimer <= 0)
        {
            BodyBlock block = collider.gameObject.GetComponent<BodyBlock>();
            // Only a BodyBlock that is not already carrying takes the item, which lets one block
            // hold one item.
            if (block && !block.IsCarrying())
            {
                block.StartCarrying(this);
            }
        }
    }
}
