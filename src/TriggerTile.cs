/*
 * Turns a 2D trigger contact into a message sent by name to the player. On entry by the player, or
 * by a diner when allowed, it calls the named method on the root of the scene's Player. It passes
 * a string argument if one is set, otherwise a float if nonzero, otherwise none. It may then spawn
 * an effect and destroy itself. A child ExitSprite that reports closed still lets the message
 * through, but it blocks the effect.
 */
using UnityEngine;

public class TriggerTile : MonoBehaviour 
{
    [SerializeField] private string m_triggerMessage = string.Empty;
    [SerializeField] private string m_messageString = string.Empty;
    [SerializeField] private float  m_messageFloat;
    [SerializeField] private bool m_destroyOnTrigger = false;
    [SerializeField] private bool m_hitFeet = false;
    [SerializeField] private bool m_dinerTriggers = false;
    [SerializeField] private bool m_triggerEffectAtTriggerer = false;
    
    [SerializeField] private GameObject m_triggerEffect;

	void Start () 
    {
	
	}
	
	void Update () 
    {
	
	}

    void OnTriggerEnter2D( Collider2D other )
    {
        // An empty message name turns the tile off; nothing else is checked.
        if (string.IsNullOrEmpty(m_triggerMessage))
        {
            return;
        }

        // Matching is by root object name, so any collider under a root whose name contains the
        // text counts.
        bool hitPlayer = other.transform != null && other.transform.root.name.Contains("Player");
        bool hitDiner = other.transform != null && other.transform.root.name.Contains("Diner");

        if (hitPlayer || (hitDiner && m_dinerTriggers))
        {
            // The object whose name is exactly "Feet" is skipped unless foot hits are allowed.
            if (!m_hitFeet && other.transform.name == "Feet")
            {
                return;
            }
            
            // The receiver is always the Player found in the scene, even when a diner set off the
            // trigger.
            Player player = FindObjectOfType<Player>();

            // Argument choice: a non-empty string wins, then a nonzero float. A float of 0 cannot
            // be sent, so it falls through to the call with no argument. For example, message
            // "MsgGoal" with string "Level2" calls Player.MsgGoal("Level2").
            if (!string.IsNullOrEmpty(m_messageString))
            { 
                player.transform.root.SendMessage(m_triggerMessage, m_messageString);
            }
            else if (m_messageFloat != 0)
            {
                player.transform.root.SendMessage(m_triggerMessage, m_messageFloat);
            }
            else
            {
                player.transform.root.SendMessage(m_triggerMessage);
            }

            bool effect = true;

            // If there is no ExitSprite child, the effect is allowed; if there is one, it must
            // report open.
            ExitSprite exitSprite = GetComponentInChildren<ExitSprite>();

            if (exitSprite)
            {
                if (!exitSprite.IsOpen())
                {
                    effect = false;
                }
            }

            if (effect && m_triggerEffect)
            {
                if (m_triggerEffectAtTriggerer)
                {
                    Instantiate(m_triggerEffect, other.transform.position, other.transform.rotation);
                }
                else
                {
                    Instantiate(m_triggerEffect, transform.position, transform.rotation);
                }
            }
        
            // Destruction does not depend on whether the effect spawned.
            if (m_destroyOnTrigger)
            {
                Destroy(gameObject);
            }
        }
    }
}
