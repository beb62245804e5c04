// Stand-in for UnityEngine's core object model, transforms, player loop, time, logging and application, for running the scripts without Unity.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object compares equal to null and converts to false, like in Unity.
        static bool IsNull(Object o) => o is null || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override string ToString() => name + " (" + GetType().FullName + ")";

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is GameObject go) return (T)(Object)Cloner.Clone(go, parent, out _);
            if (original is Component c)
            {
                Cloner.Clone(c.gameObject, parent, out var map);
                return (T)map[c];
            }
            return (T)original.MemberwiseClone();
        }

        // Destroyed at the end of the frame in which t seconds have passed.
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj) PlayerLoop.pendingDestroys.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            PlayerLoop.purge = true;
            if (obj is GameObject go)
            {
                go.transform.parent?.children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (obj is Component c)
            {
                // Destroy on a Transform is ignored without any message; Unity refuses it too, but
                // logs an error.
                if (c is Transform) return;
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
            foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
        }
    }

    public sealed class GameObject : Object
    {
        static readonly List<GameObject> live = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        readonly Transform transformValue;
        bool activeValue = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transformValue = new Transform();
            Attach(transformValue);
            live.Add(this);
        }

        public static IReadOnlyList<GameObject> AllLive { get { PlayerLoop.Purge(); return live; } }
        internal static void PurgeLive() => live.RemoveAll(g => g.destroyed);

        public Transform transform => transformValue;
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => activeValue;
        public bool activeInHierarchy => activeValue && (transformValue.parent is null || transformValue.parent.gameObject.activeInHierarchy);
        // Obsolete Unity property: reads as activeInHierarchy.
        public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            activeValue = value;
            if (value) AwakeTree();
        }

        internal void SetActiveRaw(bool value) => activeValue = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            Attach(c);
            if (c is MonoBehaviour mb && !PlayerLoop.cloning && activeInHierarchy) PlayerLoop.Awake(mb);
            return c;
        }

        internal void Attach(Component c)
        {
            c.owner = this;
            components.Add(c);
            PlayerLoop.Register(c);
        }

        // Awake for every not yet awoken behaviour now active in hierarchy, parents first.
        internal void AwakeTree()
        {
            if (!PlayerLoop.cloning && activeInHierarchy) AwakeAll(this);
        }

        static void AwakeAll(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.awoken && !mb.destroyed) PlayerLoop.Awake(mb);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeValue && !child.destroyed) AwakeAll(child.gameObject);
        }

        public T GetComponent<T>()
        {
            foreach (var c in components) if (c is T t) return t;
            return default;
        }

        // Self first, then children depth first; only active objects unless includeInactive.
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            foreach (var c in components) if (c is T t) return t;
            foreach (var child in transformValue.children)
            {
                var found = child.gameObject.GetComponentInChildren<T>(includeInactive);
                if (found != null) return found;
            }
            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in components) if (c is T t) found.Add(t);
            foreach (var child in transformValue.children) child.gameObject.CollectInChildren(found, includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var t = transformValue; t is not null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    foreach (var c in t.gameObject.components) if (c is T found) return found;
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject owner;

        public GameObject gameObject => owner;
        public Transform transform => owner.transform;
        public override string name { get => owner.name; set => owner.name = value; }
        public string tag { get => owner.tag; set => owner.tag = value; }

        public T GetComponent<T>() => owner.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>(bool includeInactive = false) => owner.GetComponentInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal Action awake, start, update, onGui;
        internal Action<Collider> triggerEnter, triggerExit;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return PlayerLoop.StartCoroutine(this, routine);
        }
    }

    // Local pose is stored; the world pose is computed from the parents and cached until something in the chain changes.
    public class Transform : Component, IEnumerable
    {
        static int changeCounter;
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentValue;
        Vector3 localPositionValue, localScaleValue = Vector3.one;
        Quaternion localRotationValue = Quaternion.identity;
        internal int version = ++changeCounter;
        int worldStamp = -1;
        Vector3 worldPosition, worldScale;
        Quaternion worldRotation;

        void Changed() => version = ++changeCounter;

        // Grows whenever this transform or one of its parents changes.
        internal int WorldStamp()
        {
            int stamp = version;
            for (var p = parentValue; p is not null; p = p.parentValue) if (p.version > stamp) stamp = p.version;
            return stamp;
        }

        void EnsureWorld()
        {
            int stamp = WorldStamp();
            if (stamp == worldStamp) return;
            if (parentValue is null)
            {
                worldPosition = localPositionValue; worldRotation = localRotationValue; worldScale = localScaleValue;
            }
            else
            {
                parentValue.EnsureWorld();
                worldRotation = parentValue.worldRotation * localRotationValue;
                worldScale = Vector3.Scale(parentValue.worldScale, localScaleValue);
                worldPosition = parentValue.worldPosition + parentValue.worldRotation * Vector3.Scale(parentValue.worldScale, localPositionValue);
            }
            worldStamp = stamp;
        }

        public Vector3 localPosition { get => localPositionValue; set { localPositionValue = value; Changed(); } }
        public Quaternion localRotation { get => localRotationValue; set { localRotationValue = value; Changed(); } }
        public Vector3 localScale { get => localScaleValue; set { localScaleValue = value; Changed(); } }
        public Vector3 localEulerAngles { get => localRotationValue.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        public Vector3 position
        {
            get { EnsureWorld(); return worldPosition; }
            set => localPosition = parentValue is null ? value : parentValue.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get { EnsureWorld(); return worldRotation; }
            set => localRotation = parentValue is null ? value : Quaternion.Inverse(parentValue.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale { get { EnsureWorld(); return worldScale; } }
        public Vector3 forward => rotation * Vector3.forward;

        public Transform parent { get => parentValue; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < children.Count; i++) yield return children[i];
        }

        public void SetParent(Transform p, bool worldPositionStays = true)
        {
            if (p == this || (p is not null && p.IsChildOf(this))) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            parentValue?.children.Remove(this);
            parentValue = p;
            p?.children.Add(this);
            Changed();
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                localScale = p is null ? ws : Divide(ws, p.lossyScale);
            }
            gameObject.AwakeTree();
        }

        static Vector3 Divide(Vector3 a, Vector3 b) =>
            new Vector3(b.x != 0 ? a.x / b.x : a.x, b.y != 0 ? a.y / b.y : a.y, b.z != 0 ? a.z / b.z : a.z);

        internal bool IsChildOf(Transform other)
        {
            for (var t = this; t is not null; t = t.parentValue) if (ReferenceEquals(t, other)) return true;
            return false;
        }

        // Path of direct-child names separated by '/'; inactive children are found too.
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (var part in path.Split('/'))
            {
                Transform next = null;
                foreach (var child in current.children) if (child.name == part) { next = child; break; }
                if (next is null) return null;
                current = next;
            }
            return current;
        }

        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;

        public Vector3 TransformPoint(Vector3 point)
        {
            EnsureWorld();
            return worldPosition + worldRotation * Vector3.Scale(worldScale, point);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            EnsureWorld();
            return Divide(Quaternion.Inverse(worldRotation) * (point - worldPosition), worldScale);
        }

        public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var direction = worldPosition - position;
            if (direction.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(direction, worldUp);
        }

        // Rotations and translations in the object's own space.
        public void Rotate(Vector3 eulers) => localRotation = localRotationValue * Quaternion.Euler(eulers);
        public void Rotate(Vector3 axis, float angle) => localRotation = localRotationValue * Quaternion.AngleAxis(angle, axis);
        public void Translate(Vector3 translation) => position += TransformDirection(translation);
    }

    // Deep copy of a GameObject hierarchy, as Unity's Instantiate does for scene objects and prefabs.
    static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static GameObject Clone(GameObject original, Transform parent, out Dictionary<Object, Object> map)
        {
            map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            bool wasCloning = PlayerLoop.cloning;
            PlayerLoop.cloning = true;
            GameObject root;
            try
            {
                root = CloneTree(original, map, pairs);
                root.name = original.name + "(Clone)";
                if (parent is not null) root.transform.SetParent(parent, false);
                foreach (var (from, to) in pairs)
                    foreach (var field in Fields(from.GetType())) field.SetValue(to, Remap(field.GetValue(from), map));
            }
            finally { PlayerLoop.cloning = wasCloning; }
            root.AwakeTree();
            return root;
        }

        static GameObject CloneTree(GameObject original, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(original.name) { tag = original.tag, layer = original.layer };
            go.SetActiveRaw(original.activeSelf);
            Transform from = original.transform, to = go.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            map[original] = go;
            map[from] = to;
            foreach (var c in original.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType());
                go.Attach(copy);
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (var child in from.children) CloneTree(child.gameObject, map, pairs).transform.SetParent(to, false);
            return go;
        }

        // Like Unity's serialization: public or [SerializeField] instance fields, not [NonSerialized] or readonly.
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var fields = new List<FieldInfo>();
            for (var t = type; t != typeof(Component) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly) fields.Add(f);
            return fieldCache[type] = fields.ToArray();
        }

        // References into the cloned hierarchy point to the clones; lists and arrays are copied.
        static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array array:
                    var arrayCopy = (Array)array.Clone();
                    if (!array.GetType().GetElementType().IsValueType)
                        for (int i = 0; i < arrayCopy.Length; i++) arrayCopy.SetValue(Remap(arrayCopy.GetValue(i), map), i);
                    return arrayCopy;
                case IList list when list.GetType().IsGenericType && list.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var listCopy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) listCopy.Add(Remap(item, map));
                    return listCopy;
                // Other reference values, such as instances of plain serializable classes, stay
                // shared between the original and the clone; Unity's Instantiate gives the clone
                // its own copy of such fields.
                default:
                    return value;
            }
        }
    }

    public class YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
    }

    public sealed class Coroutine : YieldInstruction { }

    public static class Time
    {
        static double now;
        /// <summary>
        /// A fixed 1/60 second, and time advances by exactly that step on each RunFrame call, so
        /// timing depends only on the frame count; Unity measures the real time between frames.
        /// </summary>
        public static float deltaTime => 1f / 60f;
        public static float time => (float)now;
        /// <summary>
        /// Same value as time; Unity's fixedTime advances in steps of the fixed timestep.
        /// </summary>
        public static float fixedTime => (float)now;
        public static double fixedTimeAsDouble => now;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            now = frameCount / 60.0;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + (message ?? "Null"));
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + (message ?? "Null"));
        public static void LogException(Exception exception) => Console.Out.WriteLine(exception);
        /// <summary>
        /// Draws nothing; Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0f) { }
    }

    public static class Application
    {
        public static string streamingAssetsPath { get; set; } = "";
        /// <summary>
        /// Stored only: RunFrame ignores it and always steps time by 1/60 second; Unity uses it to
        /// pace frames.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;

        // Every live object goes at once, then the host builds scene n.
        public static void LoadLevel(int index)
        {
            foreach (var go in new List<GameObject>(GameObject.AllLive)) Object.DestroyNow(go);
            PlayerLoop.Purge();
            PlayerLoop.LoadScene?.Invoke(index);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080 pixels; Unity reports the actual window or display size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    // The frame driver the host calls instead of Unity's engine loop.
    public static class PlayerLoop
    {
        public static Action<int> LoadScene;

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(Object obj, float due)> pendingDestroys = new List<(Object, float)>();
        internal static bool cloning, purge;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly Dictionary<Type, MethodInfo[]> messageCache = new Dictionary<Type, MethodInfo[]>();

        class Routine
        {
            public MonoBehaviour owner;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public AsyncOperation wait;
            public int lastFrame;
            public bool done;
        }

        public static void RunFrame()
        {
            Time.Advance();
            foreach (var mb in behaviours.ToArray())
                if (Runs(mb) && !mb.started) { mb.started = true; Send(mb.start); }
            foreach (var mb in behaviours.ToArray()) if (Runs(mb) && mb.started) Send(mb.update);
            // OnGUI is sent once per frame; Unity may call it several times per frame, once for
            // each GUI event such as layout and repaint.
            foreach (var mb in behaviours.ToArray()) if (Runs(mb) && mb.started) Send(mb.onGui);
            StepCoroutines();
            Physics.UpdateTriggers();
            var due = pendingDestroys.FindAll(p => p.due <= Time.time);
            pendingDestroys.RemoveAll(p => p.due <= Time.time);
            foreach (var p in due) Object.DestroyNow(p.obj);
            Purge();
            Input.EndFrame();
        }

        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy;

        internal static void Send(Action message)
        {
            if (message == null) return;
            try { message(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Send(Action<Collider> message, Collider other)
        {
            if (message == null) return;
            try { message(other); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Awake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Send(mb.awake);
        }

        internal static void Purge()
        {
            if (!purge) return;
            purge = false;
            GameObject.PurgeLive();
            behaviours.RemoveAll(b => b.destroyed);
            Physics.colliders.RemoveAll(c => c.destroyed);
            Camera.all.RemoveAll(c => c.destroyed);
        }

        internal static void Register(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                var m = Messages(mb.GetType());
                mb.awake = Bind<Action>(mb, m[0]);
                mb.start = Bind<Action>(mb, m[1]);
                mb.update = Bind<Action>(mb, m[2]);
                mb.onGui = Bind<Action>(mb, m[3]);
                mb.triggerEnter = Bind<Action<Collider>>(mb, m[4]);
                mb.triggerExit = Bind<Action<Collider>>(mb, m[5]);
            }
            else if (c is Collider col) Physics.colliders.Add(col);
            else if (c is Camera cam) Camera.all.Add(cam);
        }

        static T Bind<T>(object target, MethodInfo method) where T : Delegate =>
            method == null ? null : (T)Delegate.CreateDelegate(typeof(T), target, method);

        // Message methods by name, public or private, declared on the script type or its bases.
        static MethodInfo[] Messages(Type type)
        {
            if (messageCache.TryGetValue(type, out var cached)) return cached;
            var found = new MethodInfo[6];
            // Only these six messages are found and sent; OnEnable, OnDisable, OnDestroy,
            // FixedUpdate, LateUpdate and the collision messages, which Unity sends, are never
            // called, so deactivating or destroying an object runs no script code.
            string[] names = { "Awake", "Start", "Update", "OnGUI", "OnTriggerEnter", "OnTriggerExit" };
            for (int i = 0; i < names.Length; i++)
            {
                var parameters = i < 4 ? Type.EmptyTypes : new[] { typeof(Collider) };
                for (var t = type; t != typeof(MonoBehaviour) && found[i] == null; t = t.BaseType)
                {
                    var m = t.GetMethod(names[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                    if (m != null && m.ReturnType == typeof(void)) found[i] = m;
                }
            }
            return messageCache[type] = found;
        }

        // First step runs at once; later steps once per frame, or once the awaited operation is done.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var r = new Routine { owner = owner };
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            return new Coroutine();
        }

        static void Step(Routine r)
        {
            r.lastFrame = Time.frameCount;
            while (r.stack.Count > 0)
            {
                var top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); break; }
                if (!more) { r.stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { r.stack.Push(nested); continue; }
                // Anything else yielded, such as null or the Coroutine returned by StartCoroutine,
                // resumes on the next frame; in Unity, yielding a Coroutine waits until that
                // coroutine has finished.
                r.wait = top.Current as AsyncOperation;
                return;
            }
            r.done = true;
        }

        static void StepCoroutines()
        {
            foreach (var r in routines.ToArray())
            {
                if (r.done) continue;
                if (r.owner.destroyed || !r.owner.gameObject.activeInHierarchy) { r.done = true; continue; }
                if (r.lastFrame == Time.frameCount || (r.wait != null && !r.wait.isDone)) continue;
                r.wait = null;
                Step(r);
            }
            routines.RemoveAll(r => r.done);
        }
    }
}
