// Stand-in for the Unity engine: time, logging, resources, the small components (camera, collider, canvas, animator) and attributes.
using System;
using StandIn;

namespace UnityEngine
{
    /// <summary>Simulated time: every frame lasts 0.02 unscaled seconds.</summary>
    public static class Time
    {
        public static float timeScale { get; set; } = 1;

        public static float unscaledDeltaTime => Engine.StepSeconds;

        public static float unscaledTime => (float)Engine.Now;
    }

    /// <summary>Log lines go to Engine.Out, warnings and errors to Engine.Err.</summary>
    public static class Debug
    {
        public static void Log(object message) => Engine.Out.WriteLine(message);

        public static void LogWarning(object message) => Engine.Err.WriteLine(message);

        public static void LogError(object message) => Engine.Err.WriteLine(message);
    }

    public static class Resources
    {
        /// <summary>Loaded assets stay with their handles, so there is nothing more to unload; the operation is done at once.</summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { progress = 1, isDone = true };
    }

    public class Camera : Behaviour
    {
        /// <summary>The camera tagged MainCamera; the stand-in has no tags, so there is none.</summary>
        public static Camera main => null;
    }

    public class Collider : Component
    {
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public bool pixelPerfect;
        public float planeDistance = 100;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    /// <summary>Draws nothing; remembers the last trigger it was given.</summary>
    public class Animator : Behaviour
    {
        internal string lastTrigger;

        public void SetTrigger(string name) => lastTrigger = name;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max)
        {
            this.min = min;
            this.max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class MinAttribute : Attribute
    {
        public readonly float min;

        public MinAttribute(float min) => this.min = min;
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
        public readonly float height;

        public SpaceAttribute(float height = 8) => this.height = height;
    }

    /// <summary>AddComponent adds these component types first when they are missing.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public Type m_Type1;
        public Type m_Type2;

        public RequireComponent(Type requiredComponent, Type requiredComponent2 = null, Type requiredComponent3 = null)
        {
            m_Type0 = requiredComponent;
            m_Type1 = requiredComponent2;
            m_Type2 = requiredComponent3;
        }
    }
}
