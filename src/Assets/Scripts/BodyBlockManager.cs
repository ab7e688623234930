/*
 * Controls the player's stretchable body as a chain of BodyBlocks grown outward from a root block.
 * Each frame, Update reads four expand buttons and one contract button. A held button repeats at
 * an interval that shrinks the longer it is held. Expanding spawns a block beside the selected one
 * and selects it. Contracting removes blocks, either from the selected end or, in single-limb
 * mode, next to the root, which then moves into the removed block's place. After each change,
 * UpdateSprites walks the chain from the root to choose sprites, corners and where the two arms
 * attach. m_currBlocks counts the blocks and m_maxBlocks caps it.
 */
using UnityEngine;

public class BodyBlockManager : MonoBehaviour
{
    /// <summary>
    /// Indexed by (int)eBlockDirection, so the entries follow Up, Down, Left, Right.
    /// </summary>
    public static readonly Vector2[] UNIT_DIRECTIONS = { Vector2.up, -Vector2.up, -Vector2.right, Vector2.right, };
    /// <summary>
    /// Gives the opposite of each direction, in the same order. Used to link a new block back to
    /// the block it grew from.
    /// </summary>
    public static readonly eBlockDirection[] DIRECTION_OPPOSITE = { eBlockDirection.Down, eBlockDirection.Up, eBlockDirection.Right, eBlockDirection.Left };
    public static readonly int GRID_WIDTH = 64;
    public static readonly int GRID_HEIGHT = 64;
    /// <summary>
    /// Rotations that turn an offset drawn for an upright body so it faces each direction, in enum
    /// order.
    /// </summary>
    private static readonly Quaternion[] BLOCK_DIRECTION_ROTATIONS = { Quaternion.Euler(0, 0, 0), Quaternion.Euler(0, 0, 180), Quaternion.Euler(0, 0, 90), Quaternion.Euler(0, 0, -90) };
    /// <summary>
    /// Sorting orders for the arm sprites, one per direction. Both arms sit behind the body at -2,
    /// except that the left arm is drawn in front (2) when facing Right and the right arm when
    /// facing Left.
    /// </summary>
    private static readonly int[] ARM_L_SORTORDER = { -2, -2, -2, 2 };
    private static readonly int[] ARM_R_SORTORDER = { -2, -2, 2, -2 };
    /// <summary>
    /// Shoulder positions for an upright block, rotated by BLOCK_DIRECTION_ROTATIONS before use.
    /// </summary>
    private static readonly Vector3 ARM_R_OFFSET = new Vector3(15.5f, 9.5f, 0.0f);
    private static readonly Vector3 ARM_L_OFFSET = new Vector3(-15.5f, 9.5f, 0.0f);
    [SerializeField] private int m_maxBlocks = 4;
    [SerializeField] private bool m_multilimb;
    [SerializeField] private BodyBlock m_blockPrefab;
    [SerializeField] private BodyBlock m_rootBlock;
    
    /// <summary>
    /// While a button is held, the repeat interval falls from the max time to the min time over
    /// m_expandLerpTime seconds. Contraction reuses the same three settings.
    /// </summary>
    [SerializeField] private float m_expandRepeatMinTime = 0.05f;
    [SerializeField] private float m_expandRepeatMaxTime = 0.1f;
    [SerializeField] private float m_expandLerpTime = 0.5f;

    [SerializeField] private Sprite m_spriteBody;
    [SerializeField] private Sprite m_spriteBodySmallL;
    [SerializeField] private Sprite m_spriteBodySmallR;
    [SerializeField] private Sprite m_spriteBodySmallU;
    [SerializeField] private Sprite m_spriteFeet;
    [SerializeField] private Sprite m_spriteHead;
    [SerializeField] private Sprite m_spriteHeadSmall;
    [SerializeField] private Sprite m_spriteNeck;
    [SerializeField] private Sprite m_spritePantsLR;
    [SerializeField] private Sprite m_spritePantsU;
    [SerializeField] private AudioCue m_soundExpand;
    [SerializeField] private AudioCue m_soundContract;
    [SerializeField] private AudioCue m_soundOverstretch;
    [SerializeField] private Rigidbody2D m_armRight;
    [SerializeField] private Rigidbody2D m_armLeft;
    [SerializeField] private Rigidbody2D m_armRightShort;
    [SerializeField] private Rigidbody2D m_armLeftShort;

    private BodyBlock m_selectedBlock;
    private bool m_playedOverstretch = false;
    /// <summary>
    /// Counts up while the body is longer than one block and is passed to the head, so its idle
    /// animation keeps its phase when the sprites are rebuilt.
    /// </summary>
    private float m_faceIdleTimer = 0.0f;
    /// <summary>
    /// Starts at 1 to count the root block.
    /// </summary>
    private int m_currBlocks = 1;
    private float m_contractButtonHeldTime = 0.0f;
    private float m_contractRepeatTimer = 0.0f;
    private float m_expandRepeatTimer = 0.0f;
    /// <summary>
    /// The direction currently held. A change of direction restarts the hold timing.
    /// </summary>
    private eBlockDirection m_expandButtonDir = eBlockDirection.None;
    private float m_expandButtonHeldTime = 0.0f;
    private Vector3 m_rightArmPos = Vector3.zero;
    private Vector3 m_leftArmPos = Vector3.zero;

	void Start ()
    {
        // Selecting the root first gives Expand a block to grow from.
        SelectBlock(m_rootBlock);
        UpdateSprites();
        m_leftArmPos = m_armLeft.transform.position;
        m_rightArmPos = m_armRight.transform.position;
    }
    /// <summary>
    /// Fires Expand on the first frame of a hold, then again whenever the repeat timer runs out.
    /// Example with the defaults (max 0.1, min 0.05, lerp 0.5): after 0.25 s held, the next
    /// interval is Lerp(0.1, 0.05, 0.5) = 0.075 s. From 0.5 s on it stays at 0.05 s, because Lerp
    /// clamps.
    /// </summary>
    private void OnExpandButtonHeld(eBlockDirection direction)
    {
        // Switching direction resets both timers, so the new direction fires at once.
        if (m_expandButtonDir != direction)
        {
            m_expandButtonHeldTime = 0.0f;
            m_expandRepeatTimer = 0.0f;
        }
        float previousTime = m_expandButtonHeldTime;
        m_expandButtonHeldTime += Time.deltaTime;

        m_expandRepeatTimer -= Time.deltaTime;

        if (previousTime <= 0.0f || m_expandRepeatTimer <= 0.0f)
        {
            m_expandRepeatTimer = Mathf.Lerp(m_expandRepeatMaxTime, m_expandRepeatMinTime, m_expandButtonHeldTime / m_expandLerpTime);
            m_expandButtonDir = direction;
            Expand(direction);
        }

        // This flag is set on every held frame, so the overstretch sound in Expand plays only when
        // the first expansion of a hold already hits the limit. It resets once no expand button is
        // down.
        m_playedOverstretch = true;
    }
    private void Update()
    {
        // Only one expand direction is handled per frame, checked in the order Left, Right, Up,
        // Down. held records whether any expand button was down.
        bool held = true;

        if (Input.GetButton("ExpandLeft"))
        {
            OnExpandButtonHeld(eBlockDirection.Left);
        }
        else if (Input.GetButton("ExpandRight"))
        {
            OnExpandButtonHeld(eBlockDirection.Right);
       }
        else if (Input.GetButton("ExpandUp"))
        {
            OnExpandButtonHeld(eBlockDirection.Up);
        }
        else if (Input.GetButton("ExpandDown"))
        {
            OnExpandButtonHeld(eBlockDirection.Down);
        }
        else
        {
            m_expandButtonDir = eBlockDirection.None;
            m_playedOverstretch = false;
            held = false;
        }
        
        // A held Contract button repeats only while no expand button is held, but a fresh press
        // always counts.
        if (Input.GetButton("Contract") && !held || Input.GetButtonDown("Contract"))
        {
            float previousTime = m_contractButtonHeldTime;
            m_contractButtonHeldTime += Time.deltaTime;

            m_contractRepeatTimer -= Time.deltaTime;

            // Uses the same first-frame-then-repeat scheme as OnExpandButtonHeld.
            if (previousTime <= 0.0f || m_contractRepeatTimer <= 0.0f)
            {
                m_contractRepeatTimer = Mathf.Lerp(m_expandRepeatMaxTime, m_expandRepeatMinTime, m_contractButtonHeldTime / m_expandLerpTime);

                // Multi-limb mode removes the selected block. Otherwise the block next to the root
                // is removed and the whole body shifts so the root takes its place.
                if (m_multilimb)
                {
                    Contract(m_selectedBlock);
                }
                else
                {
                    BodyBlock moveParentCenter = m_rootBlock.GetFirstSibling();
                    if (moveParentCenter != null)
                    {
                        eBlockDirection dir = m_rootBlock.GetFirstSiblingDirection();
                        // delta is one block step from the root toward that neighbour. For
                        // example, Up with a block height of 1 gives (0, 1).
                        Vector3 delta = UNIT_DIRECTIONS[(int)dir] * m_rootBlock.GetBlockSize(dir);
                        // The root drops its own object and then takes over the neighbour's, so
                        // whatever sat on the removed block ends up on the root, which is about to
                        // occupy that position.
                        if (m_rootBlock.IsCarrying())
                        {
                            m_rootBlock.DropCarrying();
                        }
                        if (moveParentCenter.IsCarrying())
                        {
                            Carryable carryable = moveParentCenter.GetCarryable();
                            moveParentCenter.DropCarrying();
                            m_rootBlock.StartCarrying(carryable);
                        }
                        // Moving the parent moves the root and every block parented beneath it one
                        // step toward the removed block.
                        transform.parent.position += delta;
                        if (moveParentCenter != null)
                        {
                            m_rootBlock.ClearSiblings();
                        }

                        // More than one neighbour means the removed block had a successor, which
                        // becomes the root's next block and links back to the root. The successor
                        // is shifted back by delta to cancel the parent move and keep its world
                        // position. It is then reparented to the root so it is not destroyed along
                        // with its old parent.
                        if (moveParentCenter.GetSiblingCount() > 1)
                        {
                            BodyBlock newMoveParentCenter = moveParentCenter.m_siblings[(int)moveParentCenter.GetNextSibling()];

                            m_rootBlock.SetNextSibling(moveParentCenter.GetNextSibling(), newMoveParentCenter);
                            newMoveParentCenter.m_siblings[(int)DIRECTION_OPPOSITE[(int)moveParentCenter.GetNextSibling()]] = m_rootBlock;
                            newMoveParentCenter.transform.position -= delta;
                            newMoveParentCenter.transform.SetParent(m_rootBlock.transform);
                        }
                        else
                        {
                            // With nothing beyond the removed block, the root is the only block
                            // left and becomes selected.
                            SelectBlock(m_rootBlock);
                        }
                        m_soundContract.Play();
                        // Clamped so the count never drops below 1.
                        m_currBlocks = Mathf.Max(m_currBlocks - 1, 1);
                        moveParentCenter.Remove();
                        UpdateSprites();
                        UpdateSprites();
                    }
                }
            }
        }
        else
        {
            m_contractButtonHeldTime = 0.0f;
        }
        // The face timer runs only while there is a separate head block, and resets once the body
        // is back to a single block.
        if (m_currBlocks > 1)
        {
            m_faceIdleTimer += Time.deltaTime;
        }
        else
        {
            m_faceIdleTimer = 0.0f;
        }
    }

    public int GetCurrentBlocks()
    {
        return m_currBlocks;
    }
    public int GetMaxBlocks()
    {
        return m_maxBlocks;
    }

    public void IncreaseMaxBlocks()
    {
        ++m_maxBlocks;
    }

    /// <summary>
    /// Walks the chain from the root along next links and box-casts, with zero distance, one block
    /// height above each block against the Ground layer. Any overlap means there is no room. The
    /// box is 90% of the block size.
    /// </summary>
    public bool GetHasStandingRoom()
    {
        int groundMask = LayerMask.GetMask("Ground");
        Vector2 checkSize = m_blockPrefab.m_size * 0.9f;
        Vector2 offset = new Vector2(0.0f, m_blockPrefab.m_size.y);
        for (BodyBlock body = m_rootBlock; body != null; body = body.GetSibling(body.GetNextSibling()))
        {
            if (Physics2D.BoxCast(
                body.transform.position + (Vector3)(offset),
                checkSize,
                0.0f,
                Vector2.one,
                0.0f,
                groundMask))
            {
                return false;
            }
            // Stops once the current block has no next direction, which ends the chain.
            if (body.GetNextSibling() == eBlockDirection.None)
            {
                break;
            }
        }
        return true;
    }


    /// <summary>
    /// Returns true when a block was added, and true whenever the direction was already occupied,
    /// whatever the selection or contraction then did. Returns false when the new cell was blocked
    /// or the count is at the limit.
    /// </summary>
    private bool Expand(eBlockDirection direction)
    {
        bool expanded = false;

        // An empty slot means grow. An occupied slot means the player pressed back toward an
        // existing neighbour.
        if (m_selectedBlock.m_siblings[(int)direction] == null)
        {
            if (m_currBlocks < m_maxBlocks)
            {
                //Perform box cast in direction to check if we're expanding into geometry
                Vector3 newPos = m_selectedBlock.transform.position + (Vector3)(m_selectedBlock.GetBlockSize(direction) * UNIT_DIRECTIONS[(int)direction]);
                // With zero distance, the cast works as an overlap test at the new cell against
                // the ground and against the player's own blocks.
                bool blocked = Physics2D.BoxCast(
                    newPos,
                    m_blockPrefab.m_size * 0.9f,
                    0.0f,
                    Vector2.one,
                    0.0f,
                    LayerMask.GetMask("Ground", "Player"));


                //Perform box cast to check for carryables already being carried
                bool disallowedCarrying = false;
                // Sideways and downward growth refuses to enter a cell that overlaps a Carryable
                // already being carried. Upward growth skips this test.
                if (direction != eBlockDirection.Up)
                {
                    RaycastHit2D hitInfo = Physics2D.BoxCast(
                        newPos,
                        m_blockPrefab.m_size * 0.9f,
                        0.0f,
                        Vector2.one,
                        0.0f,
                        LayerMask.GetMask("Carryable"));
                    if (hitInfo)
                    {
                        Carryable carryable = hitInfo.collider.gameObject.GetComponentInParent<Carryable>();
                        if(carryable && carryable.IsCarrying())
                        {
                            disallowedCarrying = true;
                        }
                    }
                }
                if (!blocked && !disallowedCarrying)
                {
                    // Parenting to the selected block means moving or destroying that block takes
                    // the new one with it. Both directions of the link are set before the new
                    // block is selected.
                    BodyBlock newBlock = Instantiate(m_blockPrefab, newPos, Quaternion.identity);
                    newBlock.transform.SetParent(m_selectedBlock.transform);
                    m_selectedBlock.SetNextSibling(direction, newBlock);
                    newBlock.SetPrevSibling(DIRECTION_OPPOSITE[(int)direction], m_selectedBlock);
                    SelectBlock(newBlock);
                    m_soundExpand.Play();
                    m_currBlocks++;
                    expanded = true;

                    UpdateSprites();
                }
            }
            else
            {
                // Plays the limit sound at most once until the expand buttons are released.
                if (!m_playedOverstretch)
                {
                    SystemAudio.Play(m_soundOverstretch);
                    m_playedOverstretch = true;
                }
            }
        }
        else
        {
            // Multi-limb mode moves the selection onto the existing neighbour. Otherwise Contract
            // removes the selected block, which succeeds only when it is an end of the chain other
            // than the root.
            if (m_multilimb)
            {
                SelectBlock(m_selectedBlock.m_siblings[(int)direction]);
            }
            else
            {
                Contract(m_selectedBlock);
            }
            expanded = true;
        }

        return expanded;
    }
    /// <summary>
    /// A null block is ignored and the current selection stays.
    /// </summary>
    void SelectBlock(BodyBlock block)
    {
        if (block == null)
        {
            return;
        }
        if (m_selectedBlock != null)
        {
            m_selectedBlock.Deselect();
        }
        m_selectedBlock = block;
        m_selectedBlock.Select();
    }
    
    /// <summary>
    /// Removes block only when it is not the root and has at most one neighbour. GetParentBlock
    /// returns that neighbour, whose next marker is cleared and which becomes selected before the
    /// removal. Returns false and changes nothing otherwise.
    /// </summary>
    bool Contract(BodyBlock block)
    {
        bool contracted = false;

        if (m_rootBlock != block && block.GetSiblingCount() <= 1)
        {
            block.GetParentBlock().ClearNextSibling();
            SelectBlock(block.GetParentBlock());

            block.Remove();
            m_soundContract.Play();
            m_currBlocks--;
            contracted = true;


            UpdateSprites();
        }

        return contracted;
    }
    /// <summary>
    /// Restyles the whole chain from the root. With one block, it shows the small head and short
    /// arms. With two blocks, the root gets a small body sprite chosen by the direction to the
    /// second block, the long arms attach to the root, and the second block gets the animated head.
    /// With three or more, a loop walks the chain block by block.
    /// </summary>
    void UpdateSprites()
    {
        BodyBlock prev = null;
        BodyBlock head = m_rootBlock;
        // Both start as the root's next direction. In the loop, currDir becomes the direction into
        // the current block and nextDir the direction out of it.
        eBlockDirection currDir = head.GetNextSibling();
        eBlockDirection nextDir = head.GetNextSibling();
        BodyBlock next = head.GetSibling(nextDir);

        if (m_currBlocks == 1)
        {
            m_rootBlock.SetSprite(m_spriteHeadSmall);
            head.SetCorners(eBlockDirection.None, eBlockDirection.None);
            m_armRight.gameObject.SetActive(false);
            m_armLeft.gameObject.SetActive(false);

            m_armRightShort.gameObject.SetActive(true);
            m_armLeftShort.gameObject.SetActive(true);
        }
        else if (m_currBlocks == 2)
        {
            if (currDir == eBlockDirection.Down) //upside down
            {
                head.SetSprite(m_spriteBodySmallU, currDir);
            }
            else if (currDir == eBlockDirection.Right) //pointing right
            {
                head.SetSprite(m_spriteBodySmallR);
            }
            else if (currDir == eBlockDirection.Left) //pointing left
            {
                head.SetSprite(m_spriteBodySmallL);
            }
            else //pointing normal
            {
                head.SetSprite(m_spriteBodySmallU);
            }

            m_armRightShort.gameObject.SetActive(false);
            m_armLeftShort.gameObject.SetActive(false);

            m_armRight.gameObject.SetActive(true);
            m_armLeft.gameObject.SetActive(true);

            // The shoulder offset is rotated to the body's direction. Example: facing Right (-90°)
            // turns (15.5, 9.5) into (9.5, -15.5).
            m_armRight.transform.position = head.transform.position + BLOCK_DIRECTION_ROTATIONS[(int)currDir] * ARM_R_OFFSET;
            m_armLeft.transform.position = head.transform.position + BLOCK_DIRECTION_ROTATIONS[(int)currDir] * ARM_L_OFFSET;

            // The joint anchor is the same shoulder point, expressed as an offset from
            // transform.parent's position.
            m_armRight.GetComponent<HingeJoint2D>().connectedAnchor = head.transform.position + BLOCK_DIRECTION_ROTATIONS[(int)currDir] * ARM_R_OFFSET - transform.parent.position;
            m_armLeft.GetComponent<HingeJoint2D>().connectedAnchor = head.transform.position + BLOCK_DIRECTION_ROTATIONS[(int)currDir] * ARM_L_OFFSET - transform.parent.position;
            foreach (SpriteRenderer sprite in m_armLeft.GetComponentsInChildren<SpriteRenderer>())
            {
                sprite.sortingOrder = ARM_L_SORTORDER[(int)currDir];
            }
            foreach (SpriteRenderer sprite in m_armRight.GetComponentsInChildren<SpriteRenderer>())
            {
                sprite.sortingOrder = ARM_R_SORTORDER[(int)currDir];
            }
            // Steps to the second block, which becomes the head facing away from the root.
            prev = head;
            head = next;
            next = head.GetSibling(nextDir);

            head.SetSprite(m_spriteHead, nextDir, true, m_faceIdleTimer);
            head.SetCorners(eBlockDirection.None, eBlockDirection.None);
        }
        else
        {
            while (head != null)
            {
                //testing head
                if (next == null)
                {
                    head.SetSprite(m_spriteHead, currDir, true, m_faceIdleTimer);
                    head.SetCorners(eBlockDirection.None, eBlockDirection.None);
                    break;
                }

                //testing body (root)
                if (head == m_rootBlock)
                {
                    // The root gets trousers. When the chain leaves sideways, a corner is shown on
                    // that side.
                    if (nextDir != eBlockDirection.Up)
                    {
                        head.SetSprite(m_spritePantsLR);
                        head.SetCorners(eBlockDirection.None, nextDir);
                    }
                    else
                    {
                        head.SetSprite(m_spritePantsU);
                        head.SetCorners(eBlockDirection.None, eBlockDirection.None);
                    }
                }
                else if (next.GetNextSibling() == eBlockDirection.None) //testing leaf
                {
                    head.SetSprite(m_spriteNeck, nextDir);
                    head.SetCorners(currDir, eBlockDirection.None);

                    m_armRightShort.gameObject.SetActive(false);
                    m_armLeftShort.gameObject.SetActive(false);

                    m_armRight.gameObject.SetActive(true);
                    m_armLeft.gameObject.SetActive(true);

                    m_armRight.transform.position = head.transform.position + BLOCK_DIRECTION_ROTATIONS[(int)nextDir] * ARM_R_OFFSET;
                    m_armLeft.transform.position = head.transform.position + BLOCK_DIRECTION_ROTATIONS[(int)nextDir] * ARM_L_OFFSET;

                    m_armRight.GetComponent<HingeJoint2D>().connectedAnchor = head.transform.position + BLOCK_DIRECTION_ROTATIONS[(int)nextDir] * ARM_R_OFFSET - transform.parent.position;
                    m_armLeft.GetComponent<HingeJoint2D>().connectedAnchor = head.transform.position + BLOCK_DIRECTION_ROTATIONS[(int)nextDir] * ARM_L_OFFSET - transform.parent.position;
                    foreach (SpriteRenderer sprite in m_armLeft.GetComponentsInChildren<SpriteRenderer>())
                    {
                        sprite.sortingOrder = ARM_L_SORTORDER[(int)nextDir];
                    }
                    foreach (SpriteRenderer sprite in m_armRight.GetComponentsInChildren<SpriteRenderer>())
                    {
                        sprite.sortingOrder = ARM_R_SORTORDER[(int)nextDir];
                    }
                }
                else
                {
                    // Middle blocks use the plain body with corners on both joints.
                    head.SetSprite(m_spriteBody);
                    head.SetCorners(currDir, nextDir);
                }

                prev = head;
                head = next;
                currDir = nextDir;
                if (head != null)
                {
                    nextDir = head.GetNextSibling();
                    next = head.GetSibling(nextDir);
                }
            }
        }
    }
}
