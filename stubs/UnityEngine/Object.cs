// Stand-in for Unity's engine (UnityEngine.dll): objects, the scene, components and the frame loop.
// A plain stand-in that lets the plug-in's code run; Unity itself can't be had here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [Flags] public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Object
    {
        internal bool destroyed;
        internal bool persistent;
        private string _name = "";
        public string name
        {
            get => this is Component c && c.gameObject is GameObject g ? g._name : _name;
            // Setting a component's name here changes only its own field, which the getter never
            // reads; Unity renames the GameObject.
            set => _name = value;
        }
        public HideFlags hideFlags { get; set; }

        // A destroyed object compares equal to null, as Unity's do.
        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        /// <summary>
        /// Destroys at once, unlike Unity, which delays destruction until after the current Update
        /// loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (IsNull(obj)) return;
            if (obj is GameObject go) go.DestroyTree();
            else if (obj is Component c) c.DestroyComponent(true);
            else obj.destroyed = true;
        }

        /// <summary>
        /// A GameObject argument does nothing here, unlike Unity, which keeps it across scene
        /// loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) => (obj as Component)?.gameObject.SetPersistent();

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            GameObject copy = source.CopyTree(null);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.AwakeTree();
            return original is GameObject ? copy as T : copy.GetComponent(original.GetType()) as T;
        }

        public static T[] FindObjectsOfType<T>() where T : Object =>
            GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.Cast<Object>().Prepend(g)).OfType<T>().ToArray();

        internal Object MemberwiseCopy() => (Object)MemberwiseClone();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        private readonly bool inScene;
        private bool awoken;
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name) : this(name, true) { }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            if (inScene) scene.Add(this);
            transform = new Transform();
            Attach(transform);
        }

        // Awake runs when the component joins a live, active scene object, or once the object
        // becomes active.
        public void SetActive(bool value)
        {
            activeSelf = value;
            if (value) AwakeTree();
        }

        internal void AwakeTree()
        {
            if (!inScene || !activeInHierarchy) return;
            if (!awoken)
            {
                awoken = true;
                foreach (Component c in components.ToArray()) c.Send("Awake");
            }
            foreach (Transform child in transform.children.ToArray()) child.gameObject.AwakeTree();
        }

        private void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is ParticleSystem) Attach(new ParticleSystemRenderer());
            if (awoken) c.Send("Awake");
            else AwakeTree();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Tree()
            .Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToArray();

        internal IEnumerable<GameObject> Tree() => transform.children.SelectMany(c => c.gameObject.Tree()).Prepend(this);

        internal void SetPersistent()
        {
            foreach (GameObject g in Tree()) g.persistent = true;
        }

        internal void DestroyTree()
        {
            transform.SetParent(null);
            foreach (GameObject g in Tree().ToArray())
            {
                foreach (Component c in g.components.ToArray()) c.DestroyComponent(false);
                g.destroyed = true;
                scene.Remove(g);
            }
        }

        // Copies the object tree and its components: the copy's fields hold what the original's
        // held, and it lives in the scene.
        internal GameObject CopyTree(Transform parent)
        {
            var copy = new GameObject(parent == null ? name + "(Clone)" : name, true);
            copy.activeSelf = activeSelf || parent == null;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = transform.localPosition;
            foreach (Component c in components.Where(c => !(c is Transform)))
            {
                Component clone = (Component)c.MemberwiseCopy();
                clone.coroutines = new List<IEnumerator>();
                copy.Attach(clone);
            }
            foreach (Transform child in transform.children) child.gameObject.CopyTree(copy.transform);
            return copy;
        }
    }

    public class Component : Object
    {
        internal List<IEnumerator> coroutines = new List<IEnumerator>();
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal void DestroyComponent(bool detach)
        {
            if (destroyed) return;
            Send("OnDestroy");
            destroyed = true;
            if (detach) gameObject.components.Remove(this);
        }

        // Unity calls its messages by name, whatever their access.
        internal void Send(string message)
        {
            for (Type t = GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m == null) continue;
                m.Invoke(this, null);
                return;
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class Coroutine { }

    public class WaitForSeconds
    {
        internal readonly float until;
        public WaitForSeconds(float seconds) => until = Time.time + seconds;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) coroutines.Add(routine);
            return new Coroutine();
        }

        internal void StepCoroutines()
        {
            foreach (IEnumerator routine in coroutines.ToArray())
            {
                if (routine.Current is WaitForSeconds wait && Time.time < wait.until) continue;
                if (!routine.MoveNext()) coroutines.Remove(routine);
            }
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }
        public Quaternion rotation { get; set; } = Quaternion.identity;
        /// <summary>
        /// Always (0, 0, 1) here; Unity's forward follows the transform's rotation.
        /// </summary>
        public Vector3 forward => Vector3.forward;

        public Vector3 position
        {
            // Adds the parents' offsets only; Unity also applies the parents' rotation and scale.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }
    }

    // The engine's own part: one call runs one frame of the player loop.
    public static class EngineLoop
    {
        public const float Step = 0.02f;

        /// <summary>
        /// Unlike Unity's loop, no Start, LateUpdate or OnEnable message is ever sent, and
        /// FixedUpdate runs exactly once per frame.
        /// </summary>
        public static void RunFrame()
        {
            Time.deltaTime = Step;
            Time.time += Step;
            Time.unscaledTime += Step;
            Send("FixedUpdate");
            Send("Update");
            // Coroutines on inactive objects pause here and resume on reactivation; Unity stops
            // them when the object is deactivated.
            foreach (MonoBehaviour b in Live()) b.StepCoroutines();
            GUI.drawnLabels.Clear();
            // Unity calls OnGUI at least twice a frame, with Layout and Repaint events; this stub
            // sends only Repaint.
            Event.current = new Event { type = EventType.Repaint };
            Send("OnGUI");
            Event.current = null;
        }

        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds; t += Step) RunFrame();
        }

        private static MonoBehaviour[] Live() =>
            GameObject.scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();

        private static void Send(string message)
        {
            foreach (MonoBehaviour b in Live())
                if (b && b.enabled) b.Send(message);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Loading a scene destroys every object that was not kept with DontDestroyOnLoad.
        public static void LoadScene(string sceneName)
        {
            // The scene name is ignored and nothing is loaded; Unity finishes a load in the next
            // frame, while this destroys at once.
            foreach (GameObject g in GameObject.scene.Where(g => !g.persistent && g.transform.parent == null).ToArray())
                Object.Destroy(g);
        }
    }
}
