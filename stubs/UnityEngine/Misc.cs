// Plain stand-in for the Unity engine: time, input, logging, quitting, scenes, coroutine waits, attributes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        Escape
    }

    // The host holds names: the virtual buttons, Left/Right for the Horizontal axis, Esc for the Escape key.
    public static class Input
    {
        private static HashSet<string> s_held = new HashSet<string>();
        private static HashSet<string> s_previous = new HashSet<string>();

        internal static void Hold(IEnumerable<string> names)
        {
            s_previous = s_held;
            s_held = new HashSet<string>(names);
        }

        public static bool GetButton(string buttonName) => s_held.Contains(buttonName);

        public static bool GetButtonDown(string buttonName) => s_held.Contains(buttonName) && !s_previous.Contains(buttonName);

        public static bool GetKey(KeyCode key) => key == KeyCode.Escape && s_held.Contains("Esc");

        /// <summary>
        /// Returns -1, 0 or 1 at once with no smoothing, whereas Unity's default Horizontal axis
        /// eases toward its target over several frames for keys.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return axisName == "Horizontal" ? (GetButton("Right") ? 1 : 0) - (GetButton("Left") ? 1 : 0) : 0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log("[log] " + message);
    }

    public static class Application
    {
        public static void Quit()
        {
            Engine.QuitRequested = true;
            Engine.Log("[quit]");
        }
    }

    public class YieldInstruction
    {
    }

    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds) => m_seconds = seconds;
    }

    public class WaitForEndOfFrame : YieldInstruction
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SelectionBase : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.s_pendingScene = sceneName;

        public static Scene GetActiveScene() => new Scene { name = Engine.s_activeScene };
    }
}
