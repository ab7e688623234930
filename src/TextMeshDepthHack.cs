/*
 * Draws this object's mesh at sorting order -9, behind renderers ordered higher.
 */
using UnityEngine;

public class TextMeshDepthHack : MonoBehaviour
{
    void Awake()
    {
        gameObject.GetComponent<MeshRenderer>().sortingOrder = -9;
    }
}
