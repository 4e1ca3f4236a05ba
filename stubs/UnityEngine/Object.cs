// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour and
// MonoBehaviour with coroutines. Messages (Awake, Start, Update, ...) are found by name and run
// by the frame loop in Engine.cs; Destroy takes effect at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId = 1;
        private readonly int instanceId = nextId++;
        private string objectName;
        internal bool destroyed;
        internal bool keepOnLoad;

        public string name
        {
            get => this is Component c && c.gameObject != null ? c.gameObject.name : objectName;
            set
            {
                if (this is Component c && c.gameObject != null) c.gameObject.name = value;
                else objectName = value;
            }
        }

        public int GetInstanceID() => instanceId;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || x.destroyed;
            bool yNull = ReferenceEquals(y, null) || y.destroyed;
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && this == null;

        public override int GetHashCode() => instanceId;

        public static void Destroy(Object obj)
        {
            if (obj != null) Engine.QueueDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null) go.transform.Root().gameObject.keepOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Engine.LiveObjects()
            .Where(go => go.activeInHierarchy)
            .SelectMany(go => go.components)
            .OfType<T>()
            .Where(c => c != null && (!(c is Behaviour b) || b.enabled))
            .ToArray();

        /// <summary>Copies an object with its children and components under a parent, as the game
        /// does when it shows a card's art.</summary>
        public static GameObject Instantiate(GameObject original, Transform parent) => GameObject.Clone(original, parent);

        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        private bool activeSelfValue = true;
        private Transform transformValue;

        public GameObject(string name) : this(name, new Type[0])
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t) || typeof(UI.Graphic).IsAssignableFrom(t) || t == typeof(Canvas));
            transformValue = rect ? new RectTransform() : new Transform();
            Attach(transformValue);
            Engine.Register(this);
            foreach (Type t in components)
                if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public Transform transform => transformValue;

        public int layer { get; set; }

        public bool activeSelf => activeSelfValue;

        internal bool activeInHierarchy => activeSelfValue && (transformValue.parent == null || transformValue.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (activeSelfValue == value) return;
            activeSelfValue = value;
            // Turning an object off sends no message from this method, whereas Unity calls
            // OnDisable on its behaviours.
            if (value)
            {
                foreach (Transform t in transformValue.SelfAndDescendants())
                    foreach (Component c in t.gameObject.components.ToArray())
                        if (c is MonoBehaviour mb) Engine.Awaken(mb);
            }
        }

        public static GameObject Find(string name) =>
            Engine.LiveObjects().FirstOrDefault(go => go.activeInHierarchy && go.name == name);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            if ((typeof(UI.Graphic).IsAssignableFrom(type) || type == typeof(Canvas)) && !(transformValue is RectTransform))
                ToRectTransform();
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is MonoBehaviour mb && activeInHierarchy) Engine.Awaken(mb);
            return c;
        }

        private void Attach(Component c)
        {
            c.gameObjectValue = this;
            components.Add(c);
        }

        private void ToRectTransform()
        {
            var rt = new RectTransform();
            rt.gameObjectValue = this;
            rt.CopyFrom(transformValue);
            components[components.IndexOf(transformValue)] = rt;
            transformValue = rt;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => (c as Object) != null);

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            transformValue.SelfAndDescendants()
                .Where(t => includeInactive || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.components.OfType<T>())
                .Where(c => (c as Object) != null)
                .ToArray();

        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            foreach (Object made in map.Values.ToArray())
                if (made is Component c && !(c is Transform)) c.RemapFields(map);
            copy.transform.SetParent(parent, false);
            foreach (Transform t in copy.transform.SelfAndDescendants().ToArray())
                foreach (Component c in t.gameObject.components.ToArray())
                    if (c is MonoBehaviour mb && t.gameObject.activeInHierarchy) Engine.Awaken(mb);
            return copy;
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.activeSelfValue = source.activeSelfValue;
            copy.layer = source.layer;
            copy.transform.CopyFrom(source.transform);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
            {
                if (c is Transform || c == null) continue;
                Component made = c.Copy();
                copy.Attach(made);
                map[c] = made;
            }
            foreach (Transform child in source.transform.Children())
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }
    }

    public class Component : Object
    {
        internal GameObject gameObjectValue;

        public GameObject gameObject => gameObjectValue;

        public Transform transform => gameObjectValue?.transform;

        public T GetComponent<T>() => gameObjectValue.GetComponent<T>();

        public T GetComponentInChildren<T>() => gameObjectValue.GetComponentsInChildren<T>(false).FirstOrDefault();

        public T[] GetComponentsInChildren<T>() => gameObjectValue.GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectValue.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T found = t.gameObject.GetComponent<T>();
                if ((found as Object) != null) return found;
            }
            return default(T);
        }

        /// <summary>A fresh component of the same type with this one's saved fields, as Unity's
        /// copy keeps public fields (and the engine's own) and starts the rest anew.</summary>
        internal Component Copy()
        {
            var copy = (Component)Activator.CreateInstance(GetType(), true);
            // Unlike Unity's copy, which keeps only serialized fields, this copies every public
            // instance field, including [NonSerialized] ones and ones of types Unity does not
            // serialize, such as a Dictionary, which the copy then shares with its source. A game
            // class's private fields are never copied here, even those marked [SerializeField],
            // which Unity would copy.
            for (Type t = GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && (f.IsPublic || t.Assembly == typeof(Object).Assembly)) f.SetValue(copy, f.GetValue(this));
            if (this is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
            return copy;
        }

        /// <summary>Points a copy's references to objects of the copied tree at their copies.</summary>
        internal void RemapFields(Dictionary<Object, Object> map)
        {
            for (Type t = GetType(); t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                    | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    // Only public fields that hold an object or a list are remapped. Arrays, and
                    // objects nested inside other fields, keep pointing at the source tree,
                    // whereas Unity's Instantiate points them at the copies.
                    if (f.GetValue(this) is Object o && map.TryGetValue(o, out Object mapped)) f.SetValue(this, mapped);
                    else if (f.GetValue(this) is IList list && !f.FieldType.IsArray && !f.IsInitOnly)
                    {
                        var fresh = (IList)Activator.CreateInstance(f.FieldType);
                        foreach (object item in list)
                            fresh.Add(item is Object io && map.TryGetValue(io, out Object m) ? m : item);
                        f.SetValue(this, fresh);
                    }
                }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;

        public bool isActiveAndEnabled => enabled && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var co = new Coroutine(routine);
            coroutines.Add(co);
            // Unity runs a coroutine up to its first yield at once.
            co.Advance();
            return co;
        }
    }

    public sealed class Coroutine
    {
        private readonly IEnumerator routine;
        private float resumeAt = -1f;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        internal bool Done { get; private set; }

        /// <summary>Runs the routine to its next yield, unless it is still waiting.</summary>
        internal void Advance()
        {
            if (Done || (resumeAt >= 0f && Time.unscaledTime < resumeAt)) return;
            resumeAt = -1f;
            // Only WaitForSecondsRealtime makes the routine wait. Any other yielded value,
            // including a nested IEnumerator or Coroutine, lets it resume at the next Advance,
            // unlike Unity, which waits for a nested routine to finish.
            if (!routine.MoveNext()) Done = true;
            else if (routine.Current is WaitForSecondsRealtime wait) resumeAt = Time.unscaledTime + wait.seconds;
        }
    }

    public class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }
}
