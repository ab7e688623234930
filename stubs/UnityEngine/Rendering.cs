// Plain stand-in for the Unity engine: sprites, renderers, camera and animator hold state and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // A blank placeholder with a name and a size.
    public class Sprite : Object
    {
        public Vector2 size;

        public Sprite(string name, Vector2 size)
        {
            this.name = name;
            this.size = size;
        }
    }

    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;

        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector2 spriteSize = sprite ? sprite.size : Vector2.zero;
                return new Bounds(transform.position, new Vector3(spriteSize.x * Math.Abs(scale.x), spriteSize.y * Math.Abs(scale.y)));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5.0f;
        public float aspect = 16.0f / 9.0f;

        public static Camera main => FindObjectOfType<Camera>();

        public Vector3 ViewportToWorldPoint(Vector3 viewport)
        {
            Vector3 position = transform.position;
            // The camera's rotation is ignored, and the z argument comes back unchanged as the
            // world z, whereas Unity places the point that distance in front of the camera.
            return new Vector3(position.x + (viewport.x - 0.5f) * 2 * orthographicSize * aspect,
                position.y + (viewport.y - 0.5f) * 2 * orthographicSize, viewport.z);
        }
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    // Plays no clips: it keeps the state last played and the bools set; stateLength is the clip's length.
    public class Animator : Behaviour
    {
        public float stateLength;
        private readonly Dictionary<string, bool> m_bools = new Dictionary<string, bool>();

        public string state { get; private set; } = "";

        /// <summary>
        /// The layer and normalizedTime arguments are ignored.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = 0.0f) => state = stateName;

        public void SetBool(string boolName, bool value) => m_bools[boolName] = value;

        public bool GetBool(string boolName) => m_bools.TryGetValue(boolName, out bool value) && value;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { length = stateLength };
    }
}
