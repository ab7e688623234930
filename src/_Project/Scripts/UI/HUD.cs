/*
 * Draws the block indicator, fade, death popup and hold-Escape-to-quit prompt. Each frame it reads
 * the player's BodyBlockManager. It then resizes the row of indicator pieces to the maximum minus
 * one and marks pieces according to the current count. A Player with a BodyBlockManager child must
 * exist in every scene that uses this HUD. Holding Escape for more than 1.5 s quits.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUD : Singleton<HUD>
{
    [SerializeField] private GameObject m_blockIndicator;
    [SerializeField] private GameObject m_blockPiecePrefab;
    [SerializeField] private bool m_startFadeIn;
    [SerializeField] private Animator m_fadeAnimator;
    [SerializeField] private GameObject m_deathPopup;
    [SerializeField] private GameObject m_holdEscToQuit;

    List<GameObject> m_blocks = new List<GameObject>();

    private int m_displayingCurrentBlocks;

    private float m_escHeldTime;

    public void ShowDeathPopup()
    {
        m_deathPopup.gameObject.SetActive(true);
    }

    public void SetFade(bool fade)
    {
        if (fade)
        {
            // "ToIn" fades the screen to cover; "ToOut" reveals it.
            m_fadeAnimator.Play("ToIn");
        }
        else
        {
            m_fadeAnimator.Play("ToOut");
        }
    }

    void Awake()
    {
        m_deathPopup.gameObject.SetActive(false);
        // The fade object is activated so its animator can run; with m_startFadeIn off it stays as
        // the scene left it.
        m_fadeAnimator.gameObject.SetActive(true);

        if (m_startFadeIn)
        {
            m_fadeAnimator.Play("ToOut");
        }
    }

    void Update()
    {
        Player player = FindObjectOfType<Player>();
        BodyBlockManager manager = player.GetComponentInChildren<BodyBlockManager>();

        SetMaxBlocks(manager.GetMaxBlocks());
        SetCurrentBlocks(manager.GetCurrentBlocks(), manager.GetMaxBlocks());

        if (Input.GetKey(KeyCode.Escape))
        {
            m_holdEscToQuit.SetActive(true);
            m_escHeldTime += Time.deltaTime;

            // The timer resets when Escape is released, so the 1.5 s must be one continuous hold.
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

    void SetCurrentBlocks(int blocks, int maxBlocks)
    {
        // With a single block maximum, the one piece is shown with both states hidden.
        if (m_blocks.Count == 1 && maxBlocks == 1)
        {
            var block = m_blocks[0].transform;
            block.FindChild("Full").gameObject.SetActive(false);
            block.FindChild("Empty").gameObject.SetActive(false);
        }
        else
        {
            // Pieces with index below max minus current show "Full". With max 4, current 1 gives 3
            // such pieces of the 3 shown; current 4 gives none.
            int emptyBlocks = maxBlocks - blocks;

            for (int i = 0; i < m_blocks.Count; i++)
            {
                if (i < emptyBlocks)
                {
                    m_blocks[i].transform.FindChild("Full").gameObject.SetActive(true);
                }
                else
                {
                    m_blocks[i].transform.FindChild("Full").gameObject.SetActive(false);
                }

                m_blocks[i].transform.FindChild("Empty").gameObject.SetActive(true);
            }
        }        
    }

    void SetMaxBlocks(int blockCount)
    {
        // One fewer piece than the maximum is shown: a maximum of 3 gives 2 pieces. Maximums of 0
        // and 1 are left as they are.
        if (blockCount > 1)
        {
            blockCount--;
        }

        // Runs until the count matches. It adds at the end and removes from the front.
        while (m_blocks.Count != blockCount)
        {
            if (blockCount > m_blocks.Count)
            {
                GameObject blockPiece = GameObject.Instantiate(m_blockPiecePrefab);
                blockPiece.transform.SetParent(m_blockIndicator.transform, false);

                m_blocks.Add(blockPiece);
            }
            else
            {
                if (blockCount < m_blocks.Count)
                {
                    Destroy(m_blocks[0]);
                    m_blocks.RemoveAt(0);
                }
            }
        }
    }
}
