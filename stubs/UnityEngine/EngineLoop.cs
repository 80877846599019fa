// Stand-in for the Unity engine: the frame loop (messages, invokes, coroutines, destroy, cloning, scenes), the host's hook.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>
    /// The host's hook into the engine: runs frames, resets the world and knows the scenes and resources the host provides.
    /// </summary>
    public static class EngineLoop
    {
        private class InvokeCall
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float repeat;
        }

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static string pendingScene;
        internal static string activeScene = "";

        /// <summary>Runs one frame: time, Start, Update, invokes, coroutines, tweens, LateUpdate, destroys, scene load.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            // A load asked for between frames happens as the next frame begins, as in Unity.
            LoadPendingScene();
            Time.Advance(deltaTime);
            foreach (var c in LiveComponents())
            {
                if (c is MonoBehaviour mb && !mb.started && mb.awoken && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }
            // No FixedUpdate message is ever sent, and no physics step runs, unlike Unity, which
            // calls FixedUpdate on its fixed timestep. Only Start, Update and LateUpdate reach
            // scripts here, along with the coroutine and invoke steps.
            SendToStarted("Update");
            foreach (var c in LiveComponents())
            {
                if (!c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled))
                {
                    c.EngineTick(deltaTime);
                }
            }
            RunInvokes();
            RunCoroutines();
            DG.Tweening.DOTween.EngineUpdate(deltaTime);
            SendToStarted("LateUpdate");
            FlushDestroy();
            LoadPendingScene();
        }

        private static void LoadPendingScene()
        {
            if (pendingScene != null)
            {
                var name = pendingScene;
                pendingScene = null;
                LoadSceneNow(name);
            }
        }

        /// <summary>Runs frames of step seconds until seconds have passed.</summary>
        public static void Run(float seconds, float step = 1f / 60f)
        {
            int count = (int)Math.Ceiling(seconds / step - 1e-4);
            for (int i = 0; i < count; i++)
            {
                Frame(step);
            }
        }

        /// <summary>Clears everything: objects (without messages), time, invokes, coroutines, prefs, resources, scenes, tweens.</summary>
        public static void Reset()
        {
            foreach (var go in objects)
            {
                go.destroyed = true;
                foreach (var c in go.components)
                {
                    c.destroyed = true;
                }
            }
            objects.Clear();
            pendingDestroy.Clear();
            invokes.Clear();
            coroutines.Clear();
            scenes.Clear();
            Resources.assets.Clear();
            PlayerPrefs.DeleteAll();
            Time.Reset();
            pendingScene = null;
            activeScene = "";
            DG.Tweening.DOTween.EngineReset();
        }

        /// <summary>Makes a scene loadable by name: build creates its objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        /// <summary>Makes an asset available to Resources.Load under path.</summary>
        public static void RegisterResource(string path, Object asset)
        {
            Resources.assets[path] = asset;
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static List<GameObject> Objects()
        {
            return new List<GameObject>(objects);
        }

        private static List<Component> LiveComponents()
        {
            var all = new List<Component>();
            foreach (var go in objects)
            {
                all.AddRange(go.components);
            }
            return all;
        }

        private static void SendToStarted(string message)
        {
            foreach (var c in LiveComponents())
            {
                if (c is MonoBehaviour mb && mb.started && mb.isActiveAndEnabled)
                {
                    Send(mb, message);
                }
            }
        }

        // ---- messages ----

        private static MethodInfo FindMethod(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out var found))
            {
                for (var t = type; t != null && found == null; t = t.BaseType)
                {
                    found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                        null, Type.EmptyTypes, null);
                }
                methods[(type, name)] = found;
            }
            return found;
        }

        /// <summary>Calls a parameterless method by name (any access level, class or bases); an IEnumerator result runs as a coroutine.</summary>
        internal static bool Send(object target, string name)
        {
            var method = FindMethod(target.GetType(), name);
            if (method == null)
            {
                return false;
            }
            object result;
            try
            {
                result = method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                // An exception from a message is rethrown with its own stack trace, and nothing in
                // Frame catches it, so it ends the frame at once and the components after it get
                // no call. Unity instead logs an exception thrown by a script callback and goes on
                // with the other components.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            if (result is IEnumerator routine && target is MonoBehaviour mb)
            {
                StartCoroutine(mb, routine);
            }
            return true;
        }

        /// <summary>A component comes alive on an active object: Awake once, then OnEnable when enabled.</summary>
        internal static void Activate(Component c)
        {
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (c is Behaviour b && b.enabled && !c.destroyed && c.gameObject.activeInHierarchy)
            {
                SendEnable(b, true);
            }
        }

        internal static void SendEnable(Behaviour b, bool on)
        {
            if (on)
            {
                b.EngineEnable(true);
                Send(b, "OnEnable");
            }
            else
            {
                Send(b, "OnDisable");
                b.EngineEnable(false);
            }
        }

        /// <summary>Runs change (an activation or reparenting) and sends OnEnable/OnDisable where activeInHierarchy changed.</summary>
        internal static void ChangeActivation(GameObject root, Action change)
        {
            var tree = new List<GameObject>();
            Flatten(root.transform, tree);
            var before = tree.ConvertAll(go => go.activeInHierarchy);
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                var go = tree[i];
                if (go.destroyed || go.activeInHierarchy == before[i])
                {
                    continue;
                }
                foreach (var c in go.components.ToArray())
                {
                    if (!go.activeInHierarchy)
                    {
                        if (c.awoken && c is Behaviour b && b.enabled)
                        {
                            SendEnable(b, false);
                        }
                        if (c is MonoBehaviour mb)
                        {
                            StopCoroutines(mb);
                        }
                    }
                    else if (go.activeInHierarchy && !c.destroyed)
                    {
                        Activate(c);
                    }
                }
            }
        }

        private static void Flatten(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            foreach (var child in t.children)
            {
                Flatten(child, into);
            }
        }

        // ---- invokes ----

        internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat)
        {
            invokes.Add(new InvokeCall { target = target, method = method, due = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.target, target) && (method == null || i.method == method));
        }

        private static void RunInvokes()
        {
            foreach (var call in invokes.ToArray())
            {
                while (invokes.Contains(call) && call.due <= Time.time + 1e-5f)
                {
                    if (call.target == null)
                    {
                        invokes.Remove(call);
                        break;
                    }
                    if (call.repeat > 0f)
                    {
                        call.due += call.repeat;
                    }
                    else
                    {
                        invokes.Remove(call);
                    }
                    if (!Send(call.target, call.method))
                    {
                        Debug.LogError("Trying to Invoke method: " + call.target.GetType().Name + "." + call.method + " couldn't be called.");
                    }
                    if (call.repeat <= 0f)
                    {
                        break;
                    }
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, startFrame = Time.frameCount };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines)
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    co.done = true;
                }
            }
        }

        private static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done || co.startFrame == Time.frameCount)
                {
                    continue;
                }
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (co.waitFor != null && !co.waitFor.done)
                {
                    continue;
                }
                Step(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        /// <summary>Runs the coroutine to its next yield: null waits a frame, a Coroutine waits for it to end, an IEnumerator runs nested.</summary>
        private static void Step(Coroutine co)
        {
            co.waitFor = null;
            while (!co.done && co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                if (!top.MoveNext())
                {
                    co.stack.Pop();
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        co.stack.Push(nested);
                        continue;
                    case Coroutine other:
                        co.waitFor = other;
                        return;
                    // Anything yielded that is neither an IEnumerator nor a Coroutine resumes on
                    // the next frame, whatever its value. A YieldInstruction that Unity waits on
                    // by time, such as WaitForSeconds, therefore gets only a one-frame delay here,
                    // unless its type is itself an IEnumerator.
                    default:
                        return;
                }
            }
            co.done = true;
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj)
        {
            if (obj == null || pendingDestroy.Contains(obj))
            {
                return;
            }
            if (obj is Transform)
            {
                Debug.LogError("Destroying the Transform is not allowed: destroy the GameObject instead");
                return;
            }
            pendingDestroy.Add(obj);
        }

        private static void FlushDestroy()
        {
            while (pendingDestroy.Count > 0)
            {
                var obj = pendingDestroy[0];
                pendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        private static void DestroyNow(Object obj)
        {
            if (obj == null)
            {
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    ChangeActivation(go, () => go.SetActiveRaw(false));
                }
                var tree = new List<GameObject>();
                Flatten(go.transform, tree);
                foreach (var member in tree)
                {
                    foreach (var c in member.components.ToArray())
                    {
                        DestroyComponent(c, false);
                    }
                }
                foreach (var member in tree)
                {
                    member.destroyed = true;
                    objects.Remove(member);
                }
                var parent = go.transform.parentTransform;
                if ((object)parent != null)
                {
                    parent.children.Remove(go.transform);
                }
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, true);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void DestroyComponent(Component c, bool alone)
        {
            if (c.destroyed)
            {
                return;
            }
            if (alone && c.awoken && c is Behaviour b && b.enabled && c.gameObject.activeInHierarchy)
            {
                SendEnable(b, false);
            }
            if (c.awoken)
            {
                Send(c, "OnDestroy");
            }
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                CancelInvokes(mb, null);
            }
            if (alone)
            {
                c.gameObject.components.Remove(c);
            }
        }

        // ---- scenes ----

        internal static void RequestScene(string name)
        {
            pendingScene = name;
        }

        private static void LoadSceneNow(string name)
        {
            if (!scenes.TryGetValue(name, out var build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded: the host registered no such scene");
                return;
            }
            foreach (var go in Objects())
            {
                if (!go.destroyed && (object)go.transform.parentTransform == null && !go.keepOnLoad)
                {
                    DestroyNow(go);
                }
            }
            pendingDestroy.RemoveAll(o => o == null);
            activeScene = name;
            build();
        }

        // ---- Instantiate ----

        /// <summary>Copies an object; for a GameObject or component, the whole hierarchy under its GameObject.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                copy.name = original.name + "(Clone)";
                CopyFields(original, copy, map);
                return copy;
            }
            var srcRoot = original as GameObject ?? ((Component)original).gameObject;
            var root = CloneTree(srcRoot.transform, map);
            root.name = srcRoot.name + "(Clone)";
            foreach (var pair in map)
            {
                if (pair.Key is Component src && !(src is Transform))
                {
                    CopyFields(src, pair.Value, map);
                }
            }
            var t = root.transform;
            if (parent != null)
            {
                t.parentTransform = parent;
                parent.children.Add(t);
                t.localPosition = srcRoot.transform.localPosition;
                t.localRotation = srcRoot.transform.localRotation;
            }
            else
            {
                t.localPosition = srcRoot.transform.position;
                t.localRotation = srcRoot.transform.rotation;
            }
            var tree = new List<GameObject>();
            Flatten(t, tree);
            foreach (var go in tree)
            {
                foreach (var c in go.components.ToArray())
                {
                    if (go.activeInHierarchy && !c.destroyed)
                    {
                        Activate(c);
                    }
                }
            }
            return (Object)map[original];
        }

        private static GameObject CloneTree(Transform src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            go.SetActiveRaw(src.gameObject.activeSelf);
            go.layer = src.gameObject.layer;
            map[src.gameObject] = go;
            map[src] = go.transform;
            go.transform.localPosition = src.localPosition;
            go.transform.localRotation = src.localRotation;
            go.transform.localScale = src.localScale;
            foreach (var c in src.gameObject.components)
            {
                if (!(c is Transform))
                {
                    map[c] = go.AddRaw(c.GetType());
                }
            }
            foreach (var child in src.children)
            {
                var copy = CloneTree(child, map);
                copy.transform.parentTransform = go.transform;
                go.transform.children.Add(copy.transform);
            }
            return go;
        }

        /// <summary>
        /// Copies the serialized fields (public or [SerializeField]; every field of engine types) below Component/Object,
        /// repointing references into the copied hierarchy.
        /// </summary>
        private static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth = 0)
        {
            for (var type = src.GetType(); type != null && type != typeof(Component) && type != typeof(Object); type = type.BaseType)
            {
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    bool engineType = type.Assembly == typeof(Object).Assembly;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
                    {
                        continue;
                    }
                    if (TryCopyValue(f.GetValue(src), map, depth, out var value))
                    {
                        f.SetValue(dst, value);
                    }
                }
            }
        }

        private static bool TryCopyValue(object value, Dictionary<object, object> map, int depth, out object copy)
        {
            copy = value;
            if (value == null || value is string || value.GetType().IsValueType)
            {
                return true;
            }
            if (value is Object obj)
            {
                copy = map.TryGetValue(obj, out var mapped) ? mapped : obj;
                return true;
            }
            if (depth > 10)
            {
                return false;
            }
            var type = value.GetType();
            if (value is Array array)
            {
                var result = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (TryCopyValue(array.GetValue(i), map, depth + 1, out var item))
                    {
                        result.SetValue(item, i);
                    }
                }
                copy = result;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var element in (IList)value)
                {
                    list.Add(TryCopyValue(element, map, depth + 1, out var item) ? item : null);
                }
                copy = list;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(type) && (type.Namespace == null || !type.Namespace.StartsWith("System")))
            {
                var instance = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(type, true)
                    : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, instance, map, depth + 1);
                copy = instance;
                return true;
            }
            return false;
        }
    }
}
