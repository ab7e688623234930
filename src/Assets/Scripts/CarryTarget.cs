/*
 * Accepts one carried object with a matching type id. When a body block that carries such an
 * object touches the trigger, the object is destroyed, its drop sound plays and the slot switches
 * to its filled visual. Once filled, it ignores any further contact.
 */
using UnityEngine;

public class CarryTarget : MonoBehaviour
{
    [SerializeField] private string m_typeId;
    [SerializeField] private GameObject m_filledVisual;
    [SerializeField] private GameObject m_emptyVisual;

    private bool m_filled = false;

    public bool IsFilled()
    {
        // Reports filled whenever its parent is named "Tile Palette", whatever its state.
        if (transform.parent && transform.parent.name == "Tile Palette")
        {
            return true;
        }
        return m_filled;
    }

    private void Awake()
    {
        SetFilled(false);
    }
    private void OnTriggerStay2D(Collider2D collider)
    {
        if (m_filled)
        {
            return;
        }

        BodyBlock body = collider.GetComponent<BodyBlock>();
        if (body && body.IsCarrying())
        {
            Carryable carryable = body.GetCarryable();
            if (carryable.GetTypeId() == m_typeId)
            {
                SystemAudio.Play(carryable.GetDropSound());
                Destroy(carryable.gameObject);
                SetFilled(true);
            }
        }
    }

    private void SetFilled(bool filled)
    {
        m_filled = filled;
        m_emptyVisual.SetActive(!filled);
        m_filledVisual.SetActive(filled);
    }
}
