// Host side of the Unity engine stand-in: the program or a test builds objects, then calls
// Engine.Frame to run a frame (Start, Update, coroutines, LateUpdate) and advance time.
// Engine.Reset starts again from a fresh engine state. Not part of Unity's API.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Action> nextFrame = new List<Action>();
        private static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        internal static int frameCount { get; private set; }

        /// <summary>Every line written through Debug, prefixed with its level ("Log: ", "Warning: ", "Error: ");
        /// safe to read while a thread-pool continuation writes.</summary>
        public static readonly ConcurrentQueue<string> log = new ConcurrentQueue<string>();
        /// <summary>Calls made through Application.ExternalCall, which a host may answer as the web page would.</summary>
        public static readonly List<KeyValuePair<string, object[]>> externalCalls = new List<KeyValuePair<string, object[]>>();
        public static readonly List<string> externalEvals = new List<string>();
        public static readonly List<string> openedUrls = new List<string>();

        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            nextFrame.Clear();
            frameCount = 0;
            log.Clear();
            externalCalls.Clear();
            externalEvals.Clear();
            openedUrls.Clear();
            Time.Reset();
            Application.Reset();
            Debug.isDebugBuild = false;
            Screen.width = 1080;
            Screen.height = 1920;
            Screen.dpi = 320;
            AudioListener.volume = 1;
            PlayerPrefs.DeleteAll();
            SceneManagement.SceneManager.Reset();
            Facebook.Unity.FB.Reset();
            AudienceNetwork.AdSettings.failLoads = false;
            Firebase.Analytics.FirebaseAnalytics.Reset();
        }

        /// <summary>Runs one frame of the given length in unscaled seconds.</summary>
        public static void Frame(float seconds = 1f / 60f)
        {
            frameCount++;
            Time.Advance(seconds);
            Action[] pending = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (Action action in pending)
                action();
            ForEachBehaviour(mb =>
            {
                if (!mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            });
            ForEachBehaviour(mb => { if (mb.started) Send(mb, "Update"); });
            ForEachBehaviour(mb => mb.ResumeCoroutines(), false);
            ForEachBehaviour(mb => { if (mb.started) Send(mb, "LateUpdate"); });
        }

        /// <summary>Runs frames of step seconds until the given unscaled time has passed.</summary>
        public static void Run(float seconds, float step = 0.1f)
        {
            for (double end = Time.unscaledTimeExact + seconds - 1e-6; Time.unscaledTimeExact < end;)
                Frame(step);
        }

        /// <summary>Queues an action for the start of the next frame.</summary>
        internal static void Later(Action action)
        {
            nextFrame.Add(action);
        }

        private static void ForEachBehaviour(Action<MonoBehaviour> action, bool enabledOnly = true)
        {
            foreach (GameObject go in objects.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy && (mb.on || !enabledOnly))
                        action(mb);
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            string key = type.FullName + ":" + name + ":" + parameters;
            lock (methods)
            {
                if (methods.TryGetValue(key, out MethodInfo found))
                    return found;
                for (Type t = type; t != null && found == null; t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetParameters().Length == parameters)
                        {
                            found = m;
                            break;
                        }
                methods[key] = found;
                return found;
            }
        }

        /// <summary>Calls a life-cycle message by name, as Unity does; an exception is logged, as Unity does.</summary>
        internal static void Send(Behaviour target, string message)
        {
            if (!(target is MonoBehaviour mb))
                return;
            MethodInfo m = FindMethod(target.GetType(), message, 0);
            if (m == null)
                return;
            object result = Invoke(target, m, null);
            if (result is System.Collections.IEnumerator routine)
                mb.StartCoroutine(routine);
        }

        internal static object Invoke(object target, MethodInfo method, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }
}
