// Stand-in for the Unity engine: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    /// <summary>The base of everything the engine owns; compares equal to null once destroyed.</summary>
    public class Object
    {
        private string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get => objectName;
            set => objectName = value;
        }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static bool operator ==(Object a, Object b) => a is null ? b is null || b.destroyed : b is null ? a.destroyed : ReferenceEquals(a, b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;

        public override int GetHashCode() => base.GetHashCode();

        /// <summary>Clones the whole hierarchy of a GameObject or of a component's GameObject.</summary>
        public static T Instantiate<T>(T original) where T : Object => (T)Engine.Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Engine.Clone(original, parent);

        /// <summary>Destroys at once: OnDisable and OnDestroy go to the whole hierarchy first.</summary>
        public static void Destroy(Object obj) => Engine.Destroy(obj);

        /// <summary>Moves a root GameObject (or a component's root GameObject) into the scene that survives loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.go;
            if (go is null || go.isAsset)
            {
                return;
            }
            if (go.transform.parentT is not null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.scene = Engine.Persistent;
        }
    }

    /// <summary>A node of the scene: a name, an active flag, a RectTransform and components.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly bool isAsset = Engine.AssetMode;
        internal SceneData scene;
        internal bool active = true;
        internal bool destroying;
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            if (!isAsset)
            {
                scene = Engine.ActiveScene;
                Engine.Objects.Add(this);
            }
            Attach(new RectTransform());
        }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => active;

        public bool activeInHierarchy => active && (transform.parentT is null || transform.parentT.go.activeInHierarchy);

        /// <summary>The scene of the root of this object's hierarchy.</summary>
        internal SceneData Scene
        {
            get
            {
                var t = transform;
                while (t.parentT is not null)
                {
                    t = t.parentT;
                }
                return t.go.scene;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
            {
                return;
            }
            var was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
            {
                Engine.ActiveChanged(this);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the components named by [RequireComponent] first; Awake and OnEnable follow at once on an active object.</summary>
        public Component AddComponent(Type type)
        {
            foreach (var required in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (var t in new[] { required.m_Type0, required.m_Type1, required.m_Type2 })
                {
                    if (t != null && GetComponent(t) is null)
                    {
                        AddComponent(t);
                    }
                }
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (component is Behaviour b)
            {
                Engine.Wake(b);
            }
            return component;
        }

        internal void Attach(Component component)
        {
            component.go = this;
            components.Add(component);
            if (!isAsset && component is Behaviour b)
            {
                Engine.Behaviours.Add(b);
            }
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Engine.Hierarchy(this).Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transform; t is not null; t = t.parentT)
            {
                if (includeInactive || t.go.activeInHierarchy)
                {
                    foreach (var c in t.go.components.OfType<T>())
                    {
                        return c;
                    }
                }
            }
            return default;
        }
    }

    /// <summary>A part of a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;

        public Transform transform => go.transform;

        public override string name
        {
            get => go.name;
            set => go.name = value;
        }

        public T GetComponent<T>() => go.GetComponent<T>();

        public Component GetComponent(Type type) => go.GetComponent(type);

        public T[] GetComponents<T>() => go.GetComponents<T>();

        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>(bool includeInactive = false) => go.GetComponentInParent<T>(includeInactive);
    }

    /// <summary>A component that can be enabled; it receives the engine's messages.</summary>
    public class Behaviour : Component
    {
        [SerializeField] private bool isEnabled = true;
        internal bool awoken;
        internal bool live;
        internal bool started;

        /// <summary>Changing it sends OnEnable or OnDisable when the object is active.</summary>
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (value)
                {
                    Engine.Wake(this);
                }
                else
                {
                    Engine.Disable(this);
                }
            }
        }

        /// <summary>True between OnEnable and OnDisable.</summary>
        public bool isActiveAndEnabled => live;
    }

    /// <summary>The base of the game's scripts: adds coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine to its first yield at once; fails on an inactive object.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (destroyed || go.isAsset || !go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            var coroutine = new Coroutine(this, routine);
            Engine.Coroutines.Add(coroutine);
            Engine.Step(coroutine);
            return coroutine;
        }

        /// <summary>Stops the coroutine; a running one stops at its next yield.</summary>
        public void StopCoroutine(Coroutine routine)
        {
            if (routine is not null)
            {
                routine.done = true;
            }
        }

    }

    /// <summary>The place of a GameObject in its hierarchy.</summary>
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get => parentT;
            set => SetParent(value);
        }

        public int childCount => children.Count;

        public Transform GetChild(int index) => children[index];

        /// <summary>Moves this object under parent (null: to the root of its scene); activation changes send their messages.</summary>
        public void SetParent(Transform parent) => Engine.Reparent(this, parent);
    }

    /// <summary>Every transform of the stand-in: a rectangle centred on its pivot.</summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;

        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }
}
