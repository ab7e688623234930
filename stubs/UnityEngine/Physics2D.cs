// Plain stand-in for the Unity engine: 2D physics with axis-aligned boxes only. Bodies move by
// their velocity and gravity and stop at solid colliders; triggers get Enter, then Stay.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezeRotation = 4
    }

    public class Collider2D : Behaviour
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;
        public bool isTrigger;

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        internal Vector2 Min => (Vector2)transform.TransformPoint(offset) - HalfSize;
        internal Vector2 Max => (Vector2)transform.TransformPoint(offset) + HalfSize;

        private Vector2 HalfSize
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                return new Vector2(size.x * Math.Abs(scale.x), size.y * Math.Abs(scale.y)) * 0.5f;
            }
        }
    }

    public class BoxCollider2D : Collider2D
    {
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1.0f;
        public RigidbodyConstraints2D constraints;
    }

    // Holds its object at its connected body's position plus connectedAnchor.
    public class HingeJoint2D : Behaviour
    {
        public Rigidbody2D connectedBody;
        public Vector2 connectedAnchor;
        public bool autoConfigureConnectedAnchor = true;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public float distance;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName) => Engine.Layers.IndexOf(layerName);

        public static int GetMask(params string[] layerNames)
        {
            return layerNames.Select(NameToLayer).Where(layer => layer >= 0).Aggregate(0, (mask, layer) => mask | 1 << layer);
        }
    }

    public static class Physics2D
    {
        private const float SKIN = 0.01f;
        public static Vector2 gravity = new Vector2(0, -9.81f);
        private static readonly HashSet<(int, int)> s_ignoredLayers = new HashSet<(int, int)>();
        private static HashSet<(int, int)> s_touching = new HashSet<(int, int)>();

        internal static void Reset()
        {
            gravity = new Vector2(0, -9.81f);
            s_ignoredLayers.Clear();
            s_touching.Clear();
        }

        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            s_ignoredLayers.Add((Math.Min(layer1, layer2), Math.Max(layer1, layer2)));
        }

        private static bool Interact(Collider2D a, Collider2D b)
        {
            int layerA = a.gameObject.layer;
            int layerB = b.gameObject.layer;
            return !s_ignoredLayers.Contains((Math.Min(layerA, layerB), Math.Max(layerA, layerB)));
        }

        private static bool Overlap(Vector2 minA, Vector2 maxA, Vector2 minB, Vector2 maxB)
        {
            return minA.x < maxB.x - SKIN && minB.x < maxA.x - SKIN && minA.y < maxB.y - SKIN && minB.y < maxA.y - SKIN;
        }

        private static Collider2D[] Colliders() => Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();

        // A box swept along direction for distance (0: an overlap test), against the masked layers.
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance, int layerMask)
        {
            // A miss comes back with a null collider and a distance of float.MaxValue, unlike
            // Unity, whose miss has distance 0; the angle argument is ignored, so the box never
            // rotates as it would in Unity.
            RaycastHit2D best = new RaycastHit2D { distance = float.MaxValue };
            Vector2 step = direction.normalized;
            Vector2 half = size * 0.5f;
            foreach (Collider2D collider in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
            {
                float enter = 0.0f;
                float exit = distance;
                if (Slab(origin.x, half.x, step.x, collider.Min.x, collider.Max.x, ref enter, ref exit)
                    && Slab(origin.y, half.y, step.y, collider.Min.y, collider.Max.y, ref enter, ref exit)
                    && enter < best.distance)
                {
                    best = new RaycastHit2D { collider = collider, distance = enter };
                }
            }
            return best;
        }

        private static bool Slab(float origin, float half, float step, float min, float max, ref float enter, ref float exit)
        {
            float low = min + SKIN - origin - half;
            float high = max - SKIN - origin + half;
            if (Math.Abs(step) < 1e-6f)
            {
                return low < 0 && 0 < high;
            }
            float t0 = Math.Min(low / step, high / step);
            float t1 = Math.Max(low / step, high / step);
            enter = Math.Max(enter, t0);
            exit = Math.Min(exit, t1);
            return enter <= exit && enter < t1;
        }

        internal static void Step(float deltaTime)
        {
            Collider2D[] colliders = Colliders();
            foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>())
            {
                HingeJoint2D joint = body.GetComponent<HingeJoint2D>();
                // Unlike Unity's hinge, which lets the body swing about the anchor, this stub
                // snaps the body to the connected body's position plus connectedAnchor each step,
                // with no gravity or collision. With autoConfigureConnectedAnchor on, the offset
                // is retaken from the current positions first, so the body just keeps its place
                // relative to the connected body.
                if (joint && joint.enabled && joint.connectedBody)
                {
                    Vector3 anchor = joint.connectedBody.transform.position;
                    if (joint.autoConfigureConnectedAnchor)
                    {
                        joint.connectedAnchor = body.transform.position - anchor;
                    }
                    body.transform.position = anchor + (Vector3)joint.connectedAnchor;
                    continue;
                }
                body.velocity += gravity * body.gravityScale * deltaTime;
                // Only FreezePositionX has any effect here; FreezeRotation changes nothing, since
                // bodies in this stub never rotate.
                if ((body.constraints & RigidbodyConstraints2D.FreezePositionX) != 0)
                {
                    body.velocity.x = 0;
                }
                Collider2D[] own = colliders.Where(c => !c.isTrigger && c.attachedRigidbody == body).ToArray();
                var pairs = own.SelectMany(a => colliders.Where(b => !b.isTrigger && b.attachedRigidbody != body && Interact(a, b)), (a, b) => (a, b)).ToList();
                Depenetrate(body, pairs);
                float moveX = Sweep(pairs, 0, body.velocity.x * deltaTime);
                body.transform.position += new Vector3(moveX, 0);
                if (moveX != body.velocity.x * deltaTime)
                {
                    body.velocity.x = 0;
                }
                float moveY = Sweep(pairs, 1, body.velocity.y * deltaTime);
                body.transform.position += new Vector3(0, moveY);
                if (moveY != body.velocity.y * deltaTime)
                {
                    body.velocity.y = 0;
                }
            }
            SendTriggers(colliders);
        }

        // A body that a moved child collider left inside another is pushed out the shorter way up or down.
        private static void Depenetrate(Rigidbody2D body, List<(Collider2D a, Collider2D b)> pairs)
        {
            foreach ((Collider2D a, Collider2D b) in pairs)
            {
                if (Overlap(a.Min, a.Max, b.Min, b.Max))
                {
                    float up = b.Max.y - a.Min.y;
                    float down = a.Max.y - b.Min.y;
                    body.transform.position += new Vector3(0, up < down ? up : -down);
                }
            }
        }

        private static float Sweep(List<(Collider2D a, Collider2D b)> pairs, int axis, float move)
        {
            int other = 1 - axis;
            foreach ((Collider2D a, Collider2D b) in pairs)
            {
                Vector2 minA = a.Min, maxA = a.Max, minB = b.Min, maxB = b.Max;
                float[] aMin = { minA.x, minA.y }, aMax = { maxA.x, maxA.y }, bMin = { minB.x, minB.y }, bMax = { maxB.x, maxB.y };
                if (aMin[other] >= bMax[other] - SKIN || bMin[other] >= aMax[other] - SKIN)
                {
                    continue;
                }
                if (move > 0 && aMax[axis] <= bMin[axis] + SKIN)
                {
                    move = Math.Min(move, Math.Max(0, bMin[axis] - aMax[axis]));
                }
                else if (move < 0 && aMin[axis] >= bMax[axis] - SKIN)
                {
                    move = Math.Max(move, Math.Min(0, bMax[axis] - aMin[axis]));
                }
            }
            return move;
        }

        private static void SendTriggers(Collider2D[] colliders)
        {
            HashSet<(int, int)> touching = new HashSet<(int, int)>();
            List<(Collider2D, Collider2D, string)> messages = new List<(Collider2D, Collider2D, string)>();
            for (int i = 0; i < colliders.Length; i++)
            {
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    Rigidbody2D bodyA = a.attachedRigidbody;
                    Rigidbody2D bodyB = b.attachedRigidbody;
                    if ((a.isTrigger || b.isTrigger) && (bodyA || bodyB) && bodyA != bodyB && Interact(a, b)
                        && Overlap(a.Min, a.Max, b.Min, b.Max))
                    {
                        (int, int) key = (Math.Min(a.m_id, b.m_id), Math.Max(a.m_id, b.m_id));
                        touching.Add(key);
                        messages.Add((a, b, s_touching.Contains(key) ? "OnTriggerStay2D" : "OnTriggerEnter2D"));
                    }
                }
            }
            // Pairs that stop overlapping are just dropped from the set; Unity would send
            // OnTriggerExit2D for them, which this stub never sends.
            s_touching = touching;
            foreach ((Collider2D a, Collider2D b, string message) in messages)
            {
                a.gameObject.SendMessage(message, b);
                b.gameObject.SendMessage(message, a);
            }
        }
    }
}
