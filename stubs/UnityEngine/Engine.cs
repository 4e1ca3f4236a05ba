// Stand-in for Unity's player loop (UnityEngine): the frame loop that the host drives, with
// Time, Input and Screen. Engine.Step runs one frame: Start, FixedUpdate, Update, coroutines,
// LateUpdate, OnGUI, then the frame's Destroy calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The host's part: runs frames, presses keys, moves the mouse, resets the scene.</summary>
    public static class Engine
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> pendingDestroy = new List<Object>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Exceptions thrown by messages and coroutines, as Unity would log them.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static void Register(GameObject go) => objects.Add(go);

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(o => !o.destroyed).ToArray();

        internal static void QueueDestroy(Object obj)
        {
            if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (mb.awoken) return;
            mb.awoken = true;
            Send(mb, "Awake");
        }

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Step(float dt)
        {
            // Destroy calls made between frames (by the host's hooks) are carried out before any Update.
            FlushDestroyed();
            Time.deltaTime = dt;
            // Unity keeps fixedDeltaTime as its own setting, 0.02 seconds by default. This stub
            // sets it to the frame's dt and runs FixedUpdate exactly once per frame, where Unity
            // runs it zero or more times per frame.
            Time.fixedDeltaTime = dt;
            Time.unscaledDeltaTime = dt;
            Time.time += dt;
            Time.unscaledTime += dt;
            foreach (MonoBehaviour mb in Running())
                if (!mb.started && mb.isActiveAndEnabled)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            // Bodies are simulated before FixedUpdate here. Unity calls FixedUpdate first and then
            // runs its physics step, so a velocity set in FixedUpdate moves a body one step later
            // in this stub.
            foreach (Rigidbody2D rb in All<Rigidbody2D>()) rb.Simulate(dt);
            foreach (MonoBehaviour mb in Running()) if (mb.started) Send(mb, "FixedUpdate");
            foreach (MonoBehaviour mb in Running()) if (mb.started) Send(mb, "Update");
            foreach (MonoBehaviour mb in Running())
                foreach (Coroutine co in mb.coroutines.ToArray())
                {
                    try
                    {
                        co.Advance();
                    }
                    catch (Exception e)
                    {
                        Report(mb, "coroutine", e);
                        mb.coroutines.Remove(co);
                    }
                    if (co.Done) mb.coroutines.Remove(co);
                }
            foreach (MonoBehaviour mb in Running()) if (mb.started) Send(mb, "LateUpdate");
            GUI.BeginFrame();
            // OnGUI gets one call per frame here. Unity calls it several times per frame, at least
            // once for layout and once for repaint.
            foreach (MonoBehaviour mb in Running()) if (mb.started) Send(mb, "OnGUI");
            FlushDestroyed();
            Input.EndFrame();
        }

        /// <summary>Runs frames of dt seconds for the given time.</summary>
        public static void Run(float seconds, float dt = 0.02f)
        {
            for (float t = 0f; t < seconds - 1e-4f; t += dt) Step(dt);
        }

        /// <summary>A key pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) => Input.pressed.Add(key);

        /// <summary>Moves the mouse to a screen position (pixels).</summary>
        public static void MoveMouse(Vector3 screenPosition) => Input.mouse = screenPosition;

        /// <summary>Loads an empty scene: every object not kept by DontDestroyOnLoad goes at once.</summary>
        public static void ResetScene()
        {
            foreach (GameObject go in LiveObjects())
                if (go.transform.parent == null && !go.keepOnLoad) QueueDestroy(go);
            FlushDestroyed();
            Errors.Clear();
        }

        /// <summary>Every live component of a type, active or not (the host's own look-up).</summary>
        public static T[] All<T>() => LiveObjects().SelectMany(go => go.components).OfType<T>().ToArray();

        private static MonoBehaviour[] Running() => LiveObjects()
            .Where(go => go.activeInHierarchy)
            .SelectMany(go => go.components.OfType<MonoBehaviour>())
            .Where(mb => mb != null && mb.enabled)
            .ToArray();

        private static void FlushDestroyed()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object obj in batch)
                {
                    if (obj.destroyed) continue;
                    if (obj is GameObject go) DestroyTree(go);
                    else if (obj is Component c && !(c is Transform)) DestroyComponent(c);
                    else if (!(obj is Component)) obj.destroyed = true;
                }
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToArray())
            {
                foreach (Component c in t.gameObject.components.ToArray())
                    if (!(c is Transform)) DestroyComponent(c);
                t.gameObject.destroyed = true;
                t.destroyed = true;
            }
            go.transform.parent?.Detach(go.transform);
            objects.RemoveAll(o => o.destroyed);
        }

        private static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        private static void Send(MonoBehaviour mb, string message)
        {
            MethodInfo m = Find(mb.GetType(), message);
            if (m == null) return;
            try
            {
                m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Report(mb, message, e.InnerException);
            }
        }

        private static void Report(MonoBehaviour mb, string where, Exception e)
        {
            Errors.Add(e);
            Console.WriteLine($"[Error  : Unity] {mb.GetType().Name}.{where}: {e.GetType().Name}: {e.Message}");
        }

        private static MethodInfo Find(Type type, string name)
        {
            if (messages.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (found != null) break;
            }
            messages[(type, name)] = found;
            return found;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; internal set; } = 0.02f;
        public static float unscaledTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
    }

    public enum KeyCode
    {
        F6 = 287
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static Vector3 mouse;

        public static Vector3 mousePosition => mouse;

        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        internal static void EndFrame() => pressed.Clear();
    }

    public static class Screen
    {
        /// <summary>
        /// This size is fixed in the stub. In Unity these report the real size of the game window
        /// or screen.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }
}
