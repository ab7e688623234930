// Plain stand-in for the Unity engine: objects, game objects, components and transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int s_nextId;
        internal readonly int m_id = ++s_nextId;
        internal bool m_destroyed;
        private string m_name = "";

        public virtual string name { get { return m_name; } set { m_name = value; } }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => m_id;
        public override string ToString() => name;

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T clone = Engine.Clone(original, root =>
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            });
            return clone;
        }

        public static void Destroy(Object obj)
        {
            if (obj)
            {
                Engine.s_toDestroy.Add(obj);
            }
        }

        public static void DontDestroyOnLoad(Object obj)
        {
            GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
            go.transform.root.gameObject.m_dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.s_live.Where(go => !go.m_destroyed && go.activeInHierarchy)
                .SelectMany(go => go.m_components.OfType<T>()).ToArray();
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_components = new List<Component>();
        internal bool m_active = true;
        internal bool m_prefab;
        internal bool m_dontDestroy;
        public int layer;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.s_live.Add(this);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public bool activeSelf => m_active;
        public bool activeInHierarchy => m_active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool active)
        {
            if (m_active == active)
            {
                return;
            }
            m_active = active;
            // Activation here only awakes components not yet awoken, whereas Unity also sends
            // OnEnable to enabled behaviours each time the object turns active.
            if (active)
            {
                Engine.AwakeTree(this);
            }
            else
            {
                Engine.SendTree(this, "OnDisable");
            }
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = Engine.InitSerializable(new T());
            Attach(component);
            if (Engine.s_loading != null)
            {
                Engine.s_loading.Add(component);
            }
            else if (!m_prefab && activeInHierarchy)
            {
                Engine.Awake(component);
            }
            return component;
        }

        internal void Attach(Component component)
        {
            component.m_gameObject = this;
            m_components.Add(component);
        }

        public T GetComponent<T>() => m_components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>()
        {
            List<T> result = new List<T>(m_components.OfType<T>());
            foreach (Transform child in transform.m_children)
            {
                if (child.gameObject.activeSelf)
                {
                    result.AddRange(child.gameObject.GetComponentsInChildren<T>());
                }
            }
            return result.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>
        /// A message with no receiver is ignored silently here, whereas Unity's default SendMessage
        /// logs an error when nothing handles it.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component component in m_components.ToArray())
            {
                Engine.Send(component, methodName, value);
            }
        }
    }

    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool m_awoken;

        public GameObject gameObject => m_gameObject;
        public Transform transform => m_gameObject.transform;
        public override string name { get { return m_gameObject.name; } set { m_gameObject.name = value; } }

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => m_gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// This is a plain field, so switching it sends no OnEnable or OnDisable, as Unity's
        /// enabled property does.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_started;

        /// <summary>
        /// The returned Coroutine is an empty object not tied to the routine here, unlike Unity's
        /// handle, which StopCoroutine accepts.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Engine.StartRoutine(this, routine);
            return new Coroutine();
        }
    }

    // Rotations are about the z axis only, as a 2D game's are.
    public class Transform : Component
    {
        internal Transform m_parent;
        internal readonly List<Transform> m_children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
        public Transform root => m_parent == null ? this : m_parent.root;
        public int childCount => m_children.Count;
        public Transform GetChild(int index) => m_children[index];

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.TransformPoint(localPosition); }
            set { localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return m_parent == null ? localRotation : m_parent.rotation * localRotation; }
            set { localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
        }

        public Vector3 lossyScale => m_parent == null ? localScale : Vector3.Scale(m_parent.lossyScale, localScale);

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 local = Quaternion.Inverse(rotation) * (point - position);
            Vector3 scale = lossyScale;
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            m_parent?.m_children.Remove(this);
            m_parent = newParent;
            m_parent?.m_children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = m_parent == null ? Vector3.one : m_parent.lossyScale;
                localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            }
        }

        /// <summary>
        /// Only a direct child with exactly that name matches here, whereas Unity's Find also
        /// follows paths such as "a/b".
        /// </summary>
        public Transform FindChild(string childName) => m_children.FirstOrDefault(child => child.name == childName);
    }
}
