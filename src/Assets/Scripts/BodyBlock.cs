/*
 * Models one square cell of a stretchable body. Cells link to their neighbours through a four-slot
 * array indexed by eBlockDirection, plus two direction markers that record which neighbour comes
 * next along the chain and which came before. A carried object rides on the top of a vertical
 * column: StartCarrying climbs Up links until it reaches a block with no Up neighbour, and Remove
 * and SetNextSibling pass the object on when the block holding it changes. The sprite, its
 * rotation, the four corner pieces and an optional face animation are all set from outside, one
 * block at a time.
 */
using UnityEngine;

/// <summary>
/// Values 0 to 3 double as indices into m_siblings and into the manager's direction tables, so
/// their order must match those tables; None lies past them and is not a valid index.
/// </summary>
public enum eBlockDirection
{
    Up = 0,
    Down = 1,
    Left = 2,
    Right = 3,
    None
}

public class BodyBlock : MonoBehaviour
{
    public Vector2 m_size = Vector2.one;
    /// <summary>
    /// One slot per direction, indexed by (int)eBlockDirection. A slot holds the adjacent block on
    /// that side, whether it is the next link or the previous one. The manager also writes these
    /// slots directly, not only through the setters.
    /// </summary>
    [HideInInspector] public BodyBlock[] m_siblings = new BodyBlock[4] { null, null, null, null };
    [SerializeField] private GameObject m_cornerTopLeft;
    [SerializeField] private GameObject m_cornerTopRight;
    [SerializeField] private GameObject m_cornerBottomLeft;
    [SerializeField] private GameObject m_cornerBottomRight;
    [SerializeField] private Sprite m_defaultSprite;
    [SerializeField] private Sprite m_leafSprite;
    [SerializeField] private Animator m_animator;
    /// <summary>
    /// Directions of the previous and next block along the chain, or None at an end. These are
    /// directions, not blocks, so the next block is m_siblings[(int)m_next].
    /// </summary>
    private eBlockDirection m_prev = eBlockDirection.None;
    private eBlockDirection m_next = eBlockDirection.None;
    private bool m_selected = false;
    private SpriteRenderer m_sprite;
    private Carryable m_carrying;

    public eBlockDirection  GetNextSibling()
    {
        return m_next;
    }

    public eBlockDirection GetPrevSibling()
    {
        return m_prev;
    }

    public BodyBlock GetSibling(eBlockDirection direction)
    {
        int index = (int)direction;
        // The bounds check rejects None (value 4), so asking for the sibling past the end of the
        // chain returns null instead of throwing.
        if (index < 0 || index >= 4)
        {
            return null;
        }
        return m_siblings[index];
    }

    public bool IsCarrying()
    {
        return m_carrying != null;
    }
    public Carryable GetCarryable()
    {
        return m_carrying;
    }
    /// <summary>
    /// Hands the object up the column. If an Up neighbour exists, the call recurses into it, and
    /// the object is silently refused when that neighbour already carries something. Only a block
    /// with no Up neighbour takes the object, parents it to itself and sets it on its top edge.
    /// </summary>
    public void StartCarrying(Carryable carryable)
    {
        if (m_siblings[(int)eBlockDirection.Up] != null)
        {
            if (m_siblings[(int)eBlockDirection.Up].IsCarrying())
            {
                return;
            }
            m_siblings[(int)eBlockDirection.Up].StartCarrying(carryable);
        }
        else
        {
            carryable.OnPickup();
            m_carrying = carryable;
            m_carrying.transform.SetParent(transform, false);
            // Example: a block of height 1 and an object of height 0.5 put the object's centre 0.5
            // + 0.25 = 0.75 above this block's centre.
            m_carrying.transform.localPosition = new Vector2(0.0f, m_size.y * 0.5f + carryable.GetSize().y * 0.5f);
        }
    }
    /// <summary>
    /// Unparents the carried object into the scene root before calling OnDrop. Expects m_carrying
    /// to be set.
    /// </summary>
    public void DropCarrying()
    {
        m_carrying.transform.SetParent(null);
        m_carrying.OnDrop();
        m_carrying = null;
    }

    public void Deselect()
    {
        m_selected = false;
        UpdateSprite();
    }

    public void Select()
    {
        m_selected = true;
        UpdateSprite();
    }
    public bool GetSelected()
    {
        return m_selected;
    }
    
    public Vector2 GetBlockSize()
    {
        return m_size;
    }
    /// <summary>
    /// Returns the block's extent along an axis: its width for Left or Right, and its height for
    /// Up, Down or None.
    /// </summary>
    public float GetBlockSize(eBlockDirection dir)
    {
        return (dir == eBlockDirection.Left || dir == eBlockDirection.Right) ? m_size.x : m_size.y;
    }

    public int GetSiblingCount()
    {
        int result = 0;
        for(int i = 0; i < 4; i++)
        {
            if (m_siblings[i] != null)
            {
                result++;
            }
        }
        return result;
    }

    /// <summary>
    /// The parent is simply the first filled slot, taken in Up, Down, Left, Right order. It is
    /// therefore the chain's previous block only when that block is the sole neighbour, as at a
    /// chain end.
    /// </summary>
    public BodyBlock GetParentBlock()
    {
        return GetFirstSibling();
    }

    public BodyBlock GetFirstSibling()
    {
        for (int i = 0; i < 4; i++)
        {
            if (m_siblings[i] != null)
            {
                return m_siblings[i];
            }
        }
        return null;
    }
    /// <summary>
    /// Returns Left when no slot is filled. The manager checks GetFirstSibling for null before
    /// calling this.
    /// </summary>
    public eBlockDirection GetFirstSiblingDirection()
    {
        for (int i = 0; i < 4; i++)
            {
                if (m_siblings[i] != null)
                {
                    return (eBlockDirection)i;
                }
            }
        return eBlockDirection.Left;
    }

    /// <summary>
    /// Before destroying itself, a carrying block passes its object to the block below. It first
    /// clears that block's Up link, so StartCarrying stops there instead of recursing back into
    /// this block. With nothing below, the object is dropped into the world.
    /// </summary>
    public void Remove()
    {
        if (m_carrying)
        {
            int passDir = (int)eBlockDirection.Down;
            if (m_siblings[passDir] != null)
            {
                m_siblings[passDir].m_siblings[(int)eBlockDirection.Up] = null;
                m_siblings[passDir].StartCarrying(m_carrying);
            }
            else
            {
                DropCarrying();
            }
        }

        Destroy(this.gameObject);
    }

    public void ClearNextSibling()
    {
        m_next = eBlockDirection.None;
    }
    public void ClearPrevSibling()
    {
        m_prev = eBlockDirection.None;
    }
    /// <summary>
    /// Links block on side dir and marks it as next. When growing upward from a block that carries
    /// something, the object moves onto the new block so it stays on top of the column.
    /// </summary>
    public void SetNextSibling(eBlockDirection dir, BodyBlock block)
    {
        m_siblings[(int)dir] = block;
        m_next = dir;

        if (dir == eBlockDirection.Up && IsCarrying())
        {
            m_siblings[(int)dir].StartCarrying(m_carrying);
            m_carrying = null;
        }
    }

    public void SetPrevSibling(eBlockDirection dir, BodyBlock block)
    {
        m_siblings[(int)dir] = block;
        m_prev = dir;
    }
    /// <summary>
    /// Empties all four slots and both markers. The blocks on the other side keep their own links
    /// to this one.
    /// </summary>
    public void ClearSiblings()
    {
        for (int i = 0; i < 4; i++)
        {
            m_siblings[i] = null;
        }
        m_next = eBlockDirection.None;
        m_prev = eBlockDirection.None;
    }

    /// <summary>
    /// A non-face sprite turns the animator off so it cannot override the sprite; a face sprite
    /// turns it back on further down. The renderer is looked up here lazily because this may run
    /// before Start.
    /// </summary>
    public void SetSprite(Sprite sprite, eBlockDirection direction = eBlockDirection.None, bool isFace = false, float faceIdleTimer = 0.0f)
    {
        if (!isFace && m_animator)
        {
            m_animator.enabled = false;
        }
        if (m_sprite == null)
        {
            m_sprite = this.GetComponentInChildren<SpriteRenderer>();
        }
        if(m_sprite == null)
        {
            return;
        }
        m_sprite.sprite = sprite;
        // Turns the sprite so its top points along direction: Left rotates +90° about Z, Right
        // -90°, Down 180°, and anything else leaves it upright.
        if (direction == eBlockDirection.Left)
        {
            m_sprite.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
        }
        else if(direction == eBlockDirection.Right)
        {
            m_sprite.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, -90.0f);
        }
        else if (direction == eBlockDirection.Down)
        {
            m_sprite.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 180.0f);
        }
        else
        {
            m_sprite.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
        }

        if (isFace && m_animator)
        {
            m_animator.enabled = true;
        
            // Starts the idle clip at the phase the shared timer has reached, so a head that is
            // re-styled continues its loop. Example: a timer of 2.5 s and a clip of 1 s give (2.5
            // % 1) / 1 = 0.5, which is halfway through.
            float length = m_animator.GetCurrentAnimatorStateInfo(0).length;
            
            if (length > 0)
            {
                Debug.Log(string.Format("playing with length {0}, timer {1}, normalised {2}", length, faceIdleTimer, (faceIdleTimer % length) / length));
                m_animator.Play("HeadIdle", 0, (faceIdleTimer % length) / length);
            }
        }
    }

    /// <summary>
    /// Shows corner pieces on the sides where the chain joins this block. fromDir is the direction
    /// of travel into the block and toDir the direction out of it. Example: coming in Down and
    /// leaving Right lights top-left, top-right and bottom-right. None on both sides hides all
    /// four.
    /// </summary>
    public void SetCorners(eBlockDirection fromDir, eBlockDirection toDir)
    {
        bool topleft = false;
        bool topright = false;
        bool bottomleft = false;
        bool bottomright = false;
        switch(fromDir)
        {
            case eBlockDirection.Down:
                topleft = true;
                topright = true;
                break;
            case eBlockDirection.Up:
                bottomleft = true;
                bottomright = true;
                break;
            case eBlockDirection.Right:
                topleft = true;
                bottomleft = true;
                break;
            case eBlockDirection.Left:
                topright = true;
                bottomright = true;
                break;
        }
        switch(toDir)
        {
            case eBlockDirection.Down:
                bottomleft = true;
                bottomright = true;
                break;
            case eBlockDirection.Up:
                topleft = true;
                topright = true;
                break;
            case eBlockDirection.Right:
                topright = true;
                bottomright = true;
                break;
            case eBlockDirection.Left:
                topleft = true;
                bottomleft = true;
                break;
        }
        m_cornerTopLeft.SetActive(topleft);
        m_cornerTopRight.SetActive(topright);
        m_cornerBottomLeft.SetActive(bottomleft);
        m_cornerBottomRight.SetActive(bottomright);
    }
    /// <summary>
    /// Caches the renderer unless SetSprite already did.
    /// </summary>
    private void Start()
    {
        if (m_sprite == null)
        {
            m_sprite = this.GetComponentInChildren<SpriteRenderer>();
        }
        UpdateSprite();
    }

    private void Update ()
    {
	}

    void UpdateSprite()
    {
    }
}
