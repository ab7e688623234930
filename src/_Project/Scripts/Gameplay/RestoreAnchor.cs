/*
 * Turns off automatic connected-anchor setup on this object's HingeJoint2D.
 */
using UnityEngine;

public class RestoreAnchor : MonoBehaviour
{
    Vector2 m_originalAnchorConstraint;

    void Start()
    {
        // With this off, the joint keeps its set connected anchor.
        GetComponent<HingeJoint2D>().autoConfigureConnectedAnchor = false;
    }

    void Update()
    {

    }
}
