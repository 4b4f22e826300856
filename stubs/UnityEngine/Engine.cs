// A plain stand-in for the Unity engine, not the engine: the scene and the frame loop that the host
// (the start) drives, and the members of it that src/ calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Scene = new();

        /// <summary>The live objects of the scene; prefab templates are not in it.</summary>
        public static IReadOnlyList<GameObject> Objects => Scene;

        public static void NewScene()
        {
            Scene.ToList().ForEach(Object.Destroy);
            Time.timeSinceLevelLoad = 0f;
        }

        public static GameObject Prefab(string name)
        {
            var prefab = new GameObject(name) { _inScene = false };
            Scene.Remove(prefab);
            return prefab;
        }

        /// <summary>One frame: Start for behaviours not yet started, then Update on every live one.</summary>
        public static void Frame(float deltaTime, params KeyCode[] keys)
        {
            Time.deltaTime = deltaTime;
            Time.timeSinceLevelLoad += deltaTime;
            Input.Keys = keys;
            var behaviours = Scene.SelectMany(o => o.Components).OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours.Where(b => b && !b._started))
            {
                behaviour._started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in behaviours.Where(b => b))
                Call(behaviour, "Update");
        }

        internal static void Call(Component component, string method, params object[] args) =>
            component.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, args);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
    }

    public enum KeyCode
    {
        A,
        D,
        Space,
        LeftArrow,
        RightArrow
    }

    public static class Input
    {
        internal static KeyCode[] Keys = Array.Empty<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => Keys.Contains(key);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class SerializeField : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
