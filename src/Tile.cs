/*
 * Inspector settings for a tile; selecting a child in the scene selects this object.
 */
using UnityEngine;

[SelectionBase]
public class Tile : MonoBehaviour
{
    [Header("Tile Paiting")]
    public bool m_tilePaintingEnabled = false;

    [Header("Other stuff"), Space]
    public float size;

    void Start()
    {
    }

    void Update()
    {
    }
}
