// Stand-in for the Unity engine: objects, components, GameObjects, behaviours, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base of every engine object. A destroyed object compares equal to null and converts to false, as in Unity.
    /// </summary>
    public class Object
    {
        /// <summary>
        /// GetInstanceID numbers objects 1, 2, 3 and so on in creation order and never gives a
        /// negative value. Unity gives objects created at runtime negative IDs.
        /// </summary>
        private static int lastInstanceId;
        private readonly int instanceId = ++lastInstanceId;
        private string objectName = "";
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public int GetInstanceID()
        {
            return instanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().Name + ")";
        }

        private static bool IsNull(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return (other == null || other is Object) && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        /// <summary>Destroys the object at the end of the current frame (OnDestroy is sent then).</summary>
        public static void Destroy(Object obj)
        {
            EngineLoop.ScheduleDestroy(obj);
        }

        /// <summary>Keeps the object's root GameObject alive through scene loads.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
            {
                go.transform.root.gameObject.keepOnLoad = true;
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineLoop.Clone(original, null);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)EngineLoop.Clone(original, parent);
        }

        /// <summary>Every component (or GameObject) of type T on active objects, in creation order.</summary>
        public static T[] FindObjectsOfType<T>()
        {
            return FindObjectsOfType<T>(false);
        }

        /// <summary>The same, with includeInactive on inactive objects too.</summary>
        public static T[] FindObjectsOfType<T>(bool includeInactive)
        {
            var found = new List<T>();
            foreach (var go in EngineLoop.Objects())
            {
                if (!includeInactive && !go.activeInHierarchy)
                {
                    continue;
                }
                if (go is T self)
                {
                    found.Add(self);
                }
                foreach (var c in go.components)
                {
                    if (c is T t)
                    {
                        found.Add(t);
                    }
                }
            }
            return found.ToArray();
        }

        public static T FindObjectOfType<T>()
        {
            var all = FindObjectsOfType<T>();
            return all.Length > 0 ? all[0] : default(T);
        }
    }

    /// <summary>
    /// A part attached to a GameObject.
    /// </summary>
    public class Component : Object
    {
        internal GameObject owner;
        internal bool awoken;
        internal bool started;

        public GameObject gameObject { get { return owner; } }
        public Transform transform { get { return owner.transform; } }

        public override string name
        {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>()
        {
            return owner.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return owner.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return owner.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return owner.GetComponentInParent<T>();
        }

        /// <summary>Engine components advance here once per frame while active and enabled.</summary>
        internal virtual void EngineTick(float deltaTime)
        {
        }

        /// <summary>Engine components react here to becoming enabled (true) or disabled (false).</summary>
        internal virtual void EngineEnable(bool on)
        {
        }
    }

    /// <summary>
    /// A component that can be enabled and disabled.
    /// </summary>
    public class Behaviour : Component
    {
        private bool isEnabled = true;

        public bool enabled
        {
            get { return isEnabled; }
            set
            {
                if (isEnabled == value)
                {
                    return;
                }
                isEnabled = value;
                if (awoken && !destroyed && owner != null && owner.activeInHierarchy)
                {
                    EngineLoop.SendEnable(this, value);
                }
            }
        }

        public bool isActiveAndEnabled { get { return isEnabled && !destroyed && owner != null && owner.activeInHierarchy; } }
    }

    /// <summary>
    /// Base of scripts: gets its messages by name and can invoke methods and run coroutines.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            EngineLoop.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            EngineLoop.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            EngineLoop.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            EngineLoop.CancelInvokes(this, methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine);
        }
    }

    /// <summary>
    /// A data asset living outside the scene.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            EngineLoop.Send(asset, "Awake");
            EngineLoop.Send(asset, "OnEnable");
            return asset;
        }
    }

    /// <summary>
    /// An object of the scene: a Transform in the hierarchy plus components.
    /// </summary>
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool keepOnLoad;
        private bool selfActive = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            var t = new Transform();
            t.owner = this;
            t.awoken = true;
            components.Add(t);
            transform = t;
            EngineLoop.Register(this);
        }

        public Transform transform { get; private set; }

        public GameObject gameObject { get { return this; } }

        /// <summary>The physics layer (0-31), matched by layer masks.</summary>
        public int layer { get; set; }

        public bool activeSelf { get { return selfActive; } }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; (object)t != null; t = t.parentTransform)
                {
                    if (!t.owner.selfActive)
                    {
                        return false;
                    }
                }
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (selfActive == value)
            {
                return;
            }
            EngineLoop.ChangeActivation(this, () => selfActive = value);
        }

        internal void SetActiveRaw(bool value)
        {
            selfActive = value;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds a component (and any it requires); Awake and OnEnable come at once when the object is active.</summary>
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(req.m_Type0) == null)
                {
                    AddComponent(req.m_Type0);
                }
            }
            var c = AddRaw(type);
            if (activeInHierarchy)
            {
                EngineLoop.Activate(c);
            }
            return c;
        }

        internal Component AddRaw(Type type)
        {
            // Adding a Transform, a non-component type or an abstract type throws
            // ArgumentException in this stub. Unity logs an error and returns null instead.
            if (type == typeof(Transform) || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new ArgumentException("Cannot add a component of type " + type.Name);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.owner = this;
            components.Add(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (var c in components)
            {
                if (c is T t)
                {
                    return t;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var found = new List<T>();
            foreach (var c in components)
            {
                if (c is T t)
                {
                    found.Add(t);
                }
            }
            return found.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        /// <summary>Components of this object and its descendants, depth first; inactive objects only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (var c in t.gameObject.components)
            {
                if (c is T item)
                {
                    found.Add(item);
                }
            }
            foreach (var child in t.children)
            {
                Collect(child, includeInactive, found);
            }
        }

        /// <summary>The first T on this object or its parents (active objects only).</summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy)
                {
                    var c = t.gameObject.GetComponent<T>();
                    if (c != null)
                    {
                        return c;
                    }
                }
            }
            return default(T);
        }
    }

    /// <summary>
    /// Handle of a running coroutine: a stack of iterators stepped by the engine loop.
    /// </summary>
    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Coroutine waitFor;
        internal int startFrame;
        internal bool done;
    }
}
