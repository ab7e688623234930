// Plain stand-in for the Unity engine: the player loop that the host drives (scenes, frames,
// messages, coroutines, Instantiate's copy of serialized fields, end-of-frame destroys).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        private const BindingFlags MEMBERS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private class Routine
        {
            public MonoBehaviour m_owner;
            public IEnumerator m_body;
            public int m_frame;
            public float m_resumeAt;
        }

        public static TextWriter Output = Console.Out;
        public static bool QuitRequested;
        public static readonly List<string> Layers = new List<string>();

        internal static readonly List<GameObject> s_live = new List<GameObject>();
        internal static readonly List<Object> s_toDestroy = new List<Object>();
        internal static List<Component> s_loading;
        internal static string s_activeScene = "";
        internal static string s_pendingScene;
        private static readonly List<Routine> s_routines = new List<Routine>();
        private static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        private static int s_frame;

        // Forgets every object, scene, layer and setting, as a new run of the player.
        public static void Reset()
        {
            foreach (GameObject go in s_live)
            {
                go.m_destroyed = true;
                go.m_components.ForEach(component => component.m_destroyed = true);
            }
            s_live.Clear();
            s_toDestroy.Clear();
            s_routines.Clear();
            s_scenes.Clear();
            Layers.Clear();
            Layers.Add("Default");
            s_activeScene = "";
            s_pendingScene = null;
            QuitRequested = false;
            Time.time = 0.0f;
            Time.deltaTime = 0.0f;
            Input.Hold(new string[0]);
            Physics2D.Reset();
            // Reseeding with a fixed 1 makes every run draw the same numbers, whereas Unity seeds
            // its random state differently at each launch.
            Random.InitState(1);
        }

        public static void RegisterScene(string name, Action build) => s_scenes[name] = build;

        // Keeps a built hierarchy out of the scene, as an asset: not updated, not found, not unloaded.
        public static GameObject Prefab(GameObject root)
        {
            foreach (GameObject go in Tree(root))
            {
                go.m_prefab = true;
                s_live.Remove(go);
            }
            return root;
        }

        public static void RunFrame(float deltaTime, IEnumerable<string> held)
        {
            s_frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Input.Hold(held);
            // FixedUpdate and the physics step run exactly once a frame with the frame's delta
            // here, whereas Unity runs them at its fixed timestep, zero or more times a frame.
            CallAll("FixedUpdate");
            Physics2D.Step(deltaTime);
            CallAll("Update");
            foreach (Routine routine in s_routines.ToArray())
            {
                if (!routine.m_owner || !routine.m_owner.gameObject.activeInHierarchy)
                {
                    s_routines.Remove(routine);
                }
                else if (routine.m_frame < s_frame && Time.time >= routine.m_resumeAt - 0.0001f && !Advance(routine))
                {
                    s_routines.Remove(routine);
                }
            }
            // No LateUpdate pass is made in this stub, unlike Unity, which calls LateUpdate every
            // frame after Update and coroutines.
            FlushDestroys();
            if (s_pendingScene != null)
            {
                LoadScene(s_pendingScene);
                FlushDestroys();
            }
        }

        public static void LoadScene(string name)
        {
            s_pendingScene = null;
            foreach (GameObject go in s_live.ToArray())
            {
                if (!go.m_destroyed && !go.transform.root.gameObject.m_dontDestroy)
                {
                    DestroyTree(go);
                }
            }
            s_activeScene = name;
            Log("[scene] " + name);
            s_loading = new List<Component>();
            s_scenes[name]();
            List<Component> loaded = s_loading;
            s_loading = null;
            foreach (Component component in loaded.Where(c => !c.m_awoken && !c.gameObject.m_prefab && c.gameObject.activeInHierarchy))
            {
                Awake(component);
            }
            int index = s_scenes.Keys.ToList().IndexOf(name);
            foreach (Component component in LiveComponents())
            {
                // OnLevelWasLoaded gets the scene's position in registration order here, whereas
                // Unity passes the scene's build index.
                Send(component, "OnLevelWasLoaded", index);
            }
        }

        internal static void Log(string line) => Output.WriteLine(line);

        internal static IEnumerable<GameObject> Tree(GameObject root)
        {
            yield return root;
            foreach (Transform child in root.transform.m_children.ToArray())
            {
                foreach (GameObject go in Tree(child.gameObject))
                {
                    yield return go;
                }
            }
        }

        private static List<Component> LiveComponents()
        {
            return s_live.Where(go => go.activeInHierarchy).SelectMany(go => go.m_components).Where(c => c.m_awoken).ToList();
        }

        // Start comes before a behaviour's first FixedUpdate or Update; objects made meanwhile wait a frame.
        private static void CallAll(string message)
        {
            List<Behaviour> behaviours = LiveComponents().OfType<Behaviour>().Where(b => b.enabled).ToList();
            foreach (MonoBehaviour mono in behaviours.OfType<MonoBehaviour>().Where(m => !m.m_started))
            {
                mono.m_started = true;
                Send(mono, "Start");
            }
            foreach (Behaviour behaviour in behaviours.Where(b => !b.m_destroyed && b.enabled && b.gameObject.activeInHierarchy))
            {
                Send(behaviour, message);
            }
        }

        internal static void Send(Component component, string message, object value = null)
        {
            Type type = component.GetType();
            if (!s_methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethod(message, MEMBERS);
                }
                s_methods[(type, message)] = method;
            }
            try
            {
                method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
            }
            catch (TargetInvocationException e)
            {
                // Exceptions from messages reach the host here, whereas Unity logs them and
                // carries on with the frame.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void Awake(Component component)
        {
            component.m_awoken = true;
            // No OnEnable follows Awake in this stub, unlike Unity, which sends OnEnable to each
            // enabled behaviour right after its Awake.
            Send(component, "Awake");
        }

        internal static void AwakeTree(GameObject root)
        {
            if (s_loading != null || root.m_prefab || !root.activeInHierarchy)
            {
                return;
            }
            foreach (Component component in Tree(root).Where(go => go.activeInHierarchy).SelectMany(go => go.m_components.ToList()))
            {
                if (!component.m_awoken)
                {
                    Awake(component);
                }
            }
        }

        internal static void SendTree(GameObject root, string message)
        {
            foreach (Component component in Tree(root).SelectMany(go => go.m_components.ToList()))
            {
                if (component.m_awoken)
                {
                    Send(component, message);
                }
            }
        }

        internal static void StartRoutine(MonoBehaviour owner, IEnumerator body)
        {
            Routine routine = new Routine { m_owner = owner, m_body = body };
            if (Advance(routine))
            {
                s_routines.Add(routine);
            }
        }

        private static bool Advance(Routine routine)
        {
            if (!routine.m_body.MoveNext())
            {
                return false;
            }
            routine.m_frame = s_frame;
            // WaitForEndOfFrame is treated as a plain one-frame wait here and resumes next frame,
            // whereas Unity resumes it at the end of the same frame.
            routine.m_resumeAt = routine.m_body.Current is WaitForSeconds wait ? Time.time + wait.m_seconds : 0.0f;
            return true;
        }

        private static void FlushDestroys()
        {
            Object[] doomed = s_toDestroy.ToArray();
            s_toDestroy.Clear();
            foreach (Object obj in doomed.Where(o => o))
            {
                if (obj is GameObject go)
                {
                    DestroyTree(go);
                }
                else if (obj is Component component)
                {
                    Send(component, "OnDestroy");
                    component.m_destroyed = true;
                    component.gameObject.m_components.Remove(component);
                }
            }
        }

        private static void DestroyTree(GameObject root)
        {
            if (root.activeInHierarchy)
            {
                SendTree(root, "OnDisable");
            }
            SendTree(root, "OnDestroy");
            root.transform.SetParent(null, false);
            foreach (GameObject go in Tree(root).ToList())
            {
                go.m_destroyed = true;
                go.m_components.ForEach(component => component.m_destroyed = true);
                s_live.Remove(go);
            }
        }

        // Fields of [System.Serializable] classes (and lists) are never null on a new component.
        internal static T InitSerializable<T>(T target)
        {
            foreach (FieldInfo field in SerializedFields(target.GetType()))
            {
                Type type = field.FieldType;
                if (field.GetValue(target) == null && type.IsClass && type != typeof(string) && !type.IsArray
                    && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false))
                {
                    field.SetValue(target, InitSerializable(Activator.CreateInstance(type, true)));
                }
            }
            return target;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(MEMBERS))
                {
                    if (field.IsPublic && !field.IsInitOnly || field.IsDefined(typeof(SerializeField)))
                    {
                        yield return field;
                    }
                }
            }
        }

        // Instantiate: the whole hierarchy, serialized fields copied, references into it pointing at the copies.
        internal static T Clone<T>(T original, Action<GameObject> place = null) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
            GameObject root = CloneTree(source, copies);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in copies.Where(p => p.Key is Component).ToList())
            {
                foreach (FieldInfo field in SerializedFields(pair.Key.GetType()))
                {
                    field.SetValue(pair.Value, Copy(field.GetValue(pair.Key), copies));
                }
            }
            place?.Invoke(root);
            AwakeTree(root);
            return (T)copies[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> copies)
        {
            GameObject clone = new GameObject(source.name) { layer = source.layer, m_active = source.m_active };
            copies[source] = clone;
            copies[source.transform] = clone.transform;
            foreach (Component component in source.m_components.Where(c => !(c is Transform)))
            {
                Component copy = (Component)Activator.CreateInstance(component.GetType());
                clone.Attach(copy);
                copies[component] = copy;
            }
            foreach (Transform child in source.transform.m_children)
            {
                CloneTree(child.gameObject, copies).transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        private static object Copy(object value, Dictionary<Object, Object> copies)
        {
            if (value is Object obj)
            {
                return copies.TryGetValue(obj, out Object copy) ? copy : obj;
            }
            if (value is Array array)
            {
                Array result = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(Copy(array.GetValue(i), copies), i);
                }
                return result;
            }
            if (value is IList list)
            {
                IList result = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list)
                {
                    result.Add(Copy(item, copies));
                }
                return result;
            }
            if (value != null && value.GetType().IsClass && !(value is string))
            {
                object result = Activator.CreateInstance(value.GetType(), true);
                foreach (FieldInfo field in SerializedFields(value.GetType()))
                {
                    field.SetValue(result, Copy(field.GetValue(value), copies));
                }
                return result;
            }
            return value;
        }
    }
}
