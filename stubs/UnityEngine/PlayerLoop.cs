// Stands in for the Unity engine's player loop. This is the stand-in's own API for the host and
// the tests: frames at a fixed step of 1/30 s with time advanced by the loop, never the wall clock.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public const float Step = 1f / 30;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static float fixedTime;
        static bool inFrame;
        static Action sceneLoad;

        // Runs a frame: posted actions, Start, fixed steps (FixedUpdate, physics, WaitForFixedUpdate),
        // Update, coroutines, WaitForEndOfFrame, then the destroys that are due.
        public static void Frame()
        {
            inFrame = true;
            Time.frameCount++;
            Time.unscaledDeltaTime = Step;
            Time.deltaTime = Step * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += Step;
            while (posted.TryDequeue(out Action a))
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            StartPending();
            while (Time.timeScale > 0 && fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
            {
                fixedTime += Time.fixedDeltaTime;
                float dt = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Resume(c => c.wait is WaitForFixedUpdate);
                Time.deltaTime = dt;
            }
            StartPending();
            Send("Update");
            Resume(c => c.Ready);
            Send("LateUpdate");
            Resume(c => c.wait is WaitForEndOfFrame);
            coroutines.RemoveAll(c => c.done);
            foreach (var d in destroys.ToList())
                if (d.at <= Time.time) { destroys.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
            inFrame = false;
            Action load = sceneLoad;
            sceneLoad = null;
            load?.Invoke();
        }

        // A scene load asked for during a frame happens at its end, as in Unity; outside a frame (the host) at once.
        internal static void LoadScene(Action load) { if (inFrame) sceneLoad = load; else load(); }

        // The app going to the background (true) and coming back (false).
        public static void ApplicationPause(bool paused) => Send("OnApplicationPause", paused);

        public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
        // As many frames as the seconds take at the fixed step (so a paused game, timeScale 0, still runs them).
        public static void Run(float seconds) => RunFrames((int)Math.Ceiling(seconds / Step - 1e-3));

        // Queues an action onto the loop from any thread; it runs at the start of the next frame.
        public static void Post(Action action) => posted.Enqueue(action);

        // Destroys every object (DontDestroyOnLoad ones and prefabs too) and clears time, input and registrations.
        public static void Reset()
        {
            foreach (GameObject g in objects.ToList()) if (g.transform.parent == null) DestroyNow(g);
            objects.Clear(); coroutines.Clear(); destroys.Clear(); prefabs.Clear(); scenes.Clear();
            while (posted.TryDequeue(out _)) { }
            sceneLoad = null; inFrame = false;
            Time.Reset(); fixedTime = 0;
            Input.Reset(); Screen.width = 720; Screen.height = 1280; Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            LayerMask.Reset(); Physics.Reset(); SceneManager.Reset(); PlayerPrefs.Reload();
        }

        // A prefab built in code: kept outside the scene, its components do not wake.
        public static GameObject NewPrefab(string name) => new GameObject(name) { asset = true };
        // Makes the prefab loadable as Resources.Load<GameObject>(path), and under LoadAll of its folder.
        public static void RegisterPrefab(string path, GameObject prefab) { prefab.asset = true; prefabs[path] = prefab; }
        // A scene: the build action creates its objects; build indices follow the order of registration.
        public static void RegisterScene(string name, Action build) => scenes.Add((name, build));

        static IEnumerable<MonoBehaviour> Live() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        static void StartPending()
        {
            foreach (MonoBehaviour b in Live())
                if (!b.started && b.enableCalled && !b.destroyed && b.isActiveAndEnabled) { b.started = true; b.Call("Start"); }
        }

        internal static void Send(string message, object arg = null)
        {
            foreach (MonoBehaviour b in Live()) if (b.started && !b.destroyed && b.isActiveAndEnabled) b.Call(message, arg);
        }

        static void Resume(Func<Coroutine, bool> due)
        {
            foreach (Coroutine c in coroutines.ToList()) if (!c.done && due(c)) c.Step();
        }

        internal static void QueueDestroy(Object o, float t) { if (o) destroys.Add((o, Time.time + t)); }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                foreach (Transform c in g.transform.children.ToList()) DestroyNow(c.gameObject);
                foreach (Component c in g.components.ToList()) DestroyNow(c);
                g.transform.parent?.children.Remove(g.transform);
                objects.Remove(g);
            }
            else if (o is Component c)
            {
                if (c is MonoBehaviour b)
                {
                    b.Disable(true);
                    if (b.awoken) b.Call("OnDestroy");
                }
                c.gameObject.components.Remove(c);
            }
            o.destroyed = true;
        }

        // Destroys every scene object not kept by DontDestroyOnLoad (prefabs stay).
        internal static void ClearScene()
        {
            foreach (GameObject g in objects.ToList())
                if (!g.destroyed && g.transform.parent == null && !g.keep && !g.asset) DestroyNow(g);
        }
    }
}
