/*
 * Moves the camera toward a followed transform plus an offset each frame, and adds an optional
 * shake. The offset is scaled by the target's world scale and then rotated, so a target flipped to
 * x scale -1 mirrors it. If the target has BodyBlock children, the aim point is the result of
 * Utils.FindCenter over their positions. Start snaps straight to the aim point; Update eases
 * toward it.
 */
using UnityEngine;

public class FollowCamera : MonoBehaviour
{
    [SerializeField] private Transform m_followTransform;
    [SerializeField] private Vector3 m_offset;
    [SerializeField] private float m_maxSpeed = 10.0f;
    
    /// <summary>
    /// Can be called at any time; the next update uses the new target.
    /// </summary>
    public void SetFollowTransform(Transform follow)
    {
        m_followTransform = follow;
    }

    float m_shakeDuration;
    float m_shakeIntensity;

    /// <summary>
    /// Replaces any shake in progress instead of adding to it.
    /// </summary>
    public void Shake(float duration, float intensity)
    {
        m_shakeDuration = duration;
        m_shakeIntensity = intensity;
    }

    void Awake()
    {
    }

    Vector3 m_lerpOffset;

    void Start()
    {
        UpdatePosition(true);
    }

    void Update()
    {
        UpdatePosition(false);
    }
    
    void UpdatePosition(bool snap)
    {
        Vector3 newPos = transform.position;

        if (m_followTransform)
        {
            Vector3 offset;

            Vector3 transformedOffset = m_offset;

            // Scale first, then rotate. Offset (10, 5) on a target with scale (-1, 1) becomes
            // (-10, 5) before rotation.
            transformedOffset.Scale(m_followTransform.lossyScale);

            offset = m_followTransform.rotation * transformedOffset;

            // The eased offset follows the true offset at rate 15 per second. About 25% of the gap
            // closes per frame at 60 fps, which softens flips.
            m_lerpOffset = Vector3.Lerp(m_lerpOffset, offset, 15.0f * Time.deltaTime);
            
            Vector3 followPos = m_followTransform.position;

            BodyBlock[] blocks = m_followTransform.GetComponentsInChildren<BodyBlock>();
            
            if (blocks.Length > 0)
            {
                Vector3[] blockPositions = new Vector3[blocks.Length];

                for (int i = 0; i < blockPositions.Length; i++)
                {
                    blockPositions[i] = blocks[i].transform.position;
                }

                followPos = Utils.FindCenter(blockPositions);
            }    
            
            if (snap)
            {
                // Snap uses the raw offset, because the eased offset starts at zero.
                newPos = followPos + offset;
            }
            else
            {
                // Vector3.Lerp clamps t to 1. With m_maxSpeed 10 at 60 fps, about a sixth of the
                // remaining distance closes each frame.
                newPos = Vector3.Lerp(newPos, followPos + m_lerpOffset, m_maxSpeed * Time.deltaTime);
            }
        }

        if (m_shakeDuration > 0)
        {
            m_shakeDuration -= Time.deltaTime;

            Vector3 shake = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));

            // Normalizing gives a random direction of length one, scaled next to exactly
            // m_shakeIntensity. Z stays 0.
            shake.Normalize();

            shake *= m_shakeIntensity;

            newPos += shake;
        }

        transform.position = newPos;
    }
}
