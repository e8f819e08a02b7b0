// Stand-in for Unity's player loop, clock, keyboard and console. EngineLoop is the one static
// driver: the start and the tests call Step to play a frame of 1/60 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameSeconds = 1f / 60f;
        private const double FixedStep = 0.02;
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Object> doomed = new List<Object>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        private static readonly string[] MessageNames = { "Awake", "Start", "Update", "LateUpdate", "FixedUpdate", "OnDestroy" };
        internal static double time, fixedTime;

        internal static IEnumerable<GameObject> Objects() => objects.ToArray();
        internal static void Register(GameObject go) => objects.Add(go);

        /// <summary>Runs one frame: Start for new behaviours, fixed steps, Update, coroutines,
        /// LateUpdate, then the destroys asked for during the frame.</summary>
        public static void Step()
        {
            Time.frameCount++;
            time += FrameSeconds;
            Time.clock = time;
            Time.deltaTime = FrameSeconds;
            RunStarts();
            while (fixedTime + FixedStep <= time + 1e-9)
            {
                fixedTime += FixedStep;
                Time.deltaTime = (float)FixedStep;
                Send("FixedUpdate", fixedTime);
            }
            Time.deltaTime = FrameSeconds;
            RunStarts();
            Send("Update", time);
            StepCoroutines();
            Send("LateUpdate", time);
            FlushDestroys();
        }

        /// <summary>Like a scene load: every object not kept by DontDestroyOnLoad goes.</summary>
        public static void LoadScene()
        {
            // Objects go at once here, with their OnDestroy calls made inside this call, while
            // Unity's LoadScene finishes the load in the next frame.
            foreach (var go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && !go.keep) DestroyNow(go);
        }

        private static void RunStarts()
        {
            foreach (var b in behaviours.ToArray())
                if (!b.started && Live(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
        }

        private static void Send(string message, double now)
        {
            Time.clock = now;
            foreach (var b in behaviours.ToArray())
                if (b.started && Live(b)) Call(b, message);
            Time.clock = time;
        }

        private static bool Live(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour b) || b.awoken) return;
            b.awoken = true;
            behaviours.Add(b);
            Call(b, "Awake");
        }

        internal static void WakeAll(GameObject go)
        {
            foreach (var c in go.components.ToArray()) Wake(c);
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) WakeAll(child.gameObject);
        }

        private static void Call(MonoBehaviour b, string message)
        {
            var type = b.GetType();
            if (!messageCache.TryGetValue(type, out var methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                foreach (var name in MessageNames)
                    for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    {
                        var m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                        if (m != null) { methods[name] = m; break; }
                    }
                messageCache[type] = methods;
            }
            if (!methods.TryGetValue(message, out var method)) return;
            if (b.messages == null) b.messages = new Dictionary<string, Action>();
            if (!b.messages.TryGetValue(message, out var call))
                b.messages[message] = call = (Action)Delegate.CreateDelegate(typeof(Action), b, method);
            try { call(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            if (Advance(co)) coroutines.Add(co);
            return co;
        }

        // Runs the routine to its next yield; false once it has ended.
        private static bool Advance(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return false;
            }
            if (co.routine.Current is WaitForSeconds wait) co.resumeAt = time + wait.seconds - 1e-6;
            else co.resumeAt = time;
            co.resumeFrame = Time.frameCount + 1;
            return true;
        }

        private static void StepCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { coroutines.Remove(co); continue; }
                if (time < co.resumeAt || Time.frameCount < co.resumeFrame) continue;
                if (!Advance(co)) coroutines.Remove(co);
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if ((object)obj != null && !obj.destroyed && !doomed.Contains(obj)) doomed.Add(obj);
        }

        private static void FlushDestroys()
        {
            while (doomed.Count > 0)
            {
                var obj = doomed[0];
                doomed.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray())
                    if (!(c is Transform)) DestroyNow(c);
                go.transform.parent?.children.Remove(go.transform);
                go.transform.destroyed = true;
                go.destroyed = true;
                objects.Remove(go);
                return;
            }
            if (obj is Transform) return;
            if (obj is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
            obj.destroyed = true;
            if (obj is Component comp) comp.gameObject.components.Remove(comp);
            if (obj is MonoBehaviour mb) behaviours.Remove(mb);
        }
    }

    public static class Time
    {
        internal static double clock;
        public static float time => (float)clock;
        public static float unscaledTime => (float)EngineLoop.time;
        public static float deltaTime { get; internal set; } = EngineLoop.FrameSeconds;
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete, UpArrow, DownArrow, RightArrow, LeftArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt,
        Mouse0, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
    }

    public static class Input
    {
        private static readonly Dictionary<KeyCode, int> pressedFrame = new Dictionary<KeyCode, int>();

        /// <summary>True in the one frame after the host pressed that key.</summary>
        public static bool GetKeyDown(KeyCode key) => pressedFrame.TryGetValue(key, out int f) && f == Time.frameCount;

        /// <summary>The host presses a key; the next frame sees it.</summary>
        public static void PressKey(KeyCode key) => pressedFrame[key] = Time.frameCount + 1;
    }

    public static class Debug
    {
        /// <summary>Where log lines go; standard output unless the host catches them.</summary>
        public static TextWriter Output = Console.Out;

        public static void Log(object message) => Output.WriteLine(message);
        /// <summary>
        /// Unity's LogWarning marks the line by its log type and leaves the message text as given,
        /// while here the type is only a text prefix.
        /// </summary>
        public static void LogWarning(object message) => Output.WriteLine("Warning: " + message);
        public static void LogException(Exception e) => Output.WriteLine("Exception: " + e);
    }
}
