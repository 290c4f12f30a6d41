// Stand-in for the Unity engine, written from the game's calls: the frame loop (a host part), messages,
// coroutines, time, scenes, the application and the console.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>The engine's frame loop, which the host (the example or a test) runs.</summary>
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(MonoBehaviour owner, IEnumerator routine, object wait)> coroutines = new List<(MonoBehaviour, IEnumerator, object)>();
        static float fixedTime;
        internal static int? sceneToLoad;

        internal static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<GameObject>(roots.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                var g = stack.Pop();
                yield return g;
                for (int i = g.transform.children.Count - 1; i >= 0; i--) stack.Push(g.transform.children[i].gameObject);
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var root in roots.ToList()) if (root.activeInHierarchy) root.ForEachBehaviour(list.Add);
            return list;
        }

        /// <summary>Calls a message on the most derived class that declares it, public or not, as the engine does.</summary>
        internal static void Send(Component target, string message, params object[] args)
        {
            for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                if (m == null) continue;
                try
                {
                    var result = m.Invoke(target, args);
                    if (result is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
                }
                catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
                return;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Step(owner, routine);
            return new Coroutine();
        }

        static void Step(MonoBehaviour owner, IEnumerator routine)
        {
            bool more;
            try { more = routine.MoveNext(); }
            catch (Exception ex) { Debug.LogException(ex); return; }
            if (!more) return;
            object wait = routine.Current;
            if (wait is WaitForSeconds w) wait = new WaitForSeconds(w.seconds);
            coroutines.Add((owner, routine, wait));
        }

        /// <summary>Runs one frame: Start, FixedUpdate for each 1/60 s of scaled time, Update, coroutines, end of frame, destroys, a scene load.</summary>
        public static void RunFrame()
        {
            // deltaTime is always timeScale / 60 here, so each frame is 1/60 s of scaled time;
            // Unity measures real frame time instead.
            Time.deltaTime = Time.timeScale / 60f;
            RunStarts();
            fixedTime += Time.deltaTime;
            // Fixed steps here are 1/60 s, not Unity's default of 0.02 s, so at timeScale 1 each
            // frame runs one FixedUpdate.
            while (fixedTime >= 1f / 60f - 1e-6f && Time.timeScale > 0)
            {
                fixedTime -= 1f / 60f;
                RunStarts(); // objects made this frame get Start before their first FixedUpdate, as in the engine
                foreach (var b in Behaviours()) if (b.gameObject.activeInHierarchy && b.enabled) Send(b, "FixedUpdate");
            }
            RunStarts();
            foreach (var b in Behaviours()) if (b.started && b.gameObject.activeInHierarchy && b.enabled) Send(b, "Update");
            ResumeCoroutines(false);
            ResumeCoroutines(true);
            RunDestroys();
            if (sceneToLoad != null) SceneManager.Load();
        }

        /// <summary>Runs frames until the condition holds, at most maxFrames; returns whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 6000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
            }
            return condition();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) RunFrame();
        }

        static void RunStarts()
        {
            foreach (var b in Behaviours())
                if (!b.started && b.gameObject.activeInHierarchy && b.enabled) { b.started = true; Send(b, "Start"); }
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); continue; }
                if ((c.wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (c.wait is WaitForSeconds w && (w.seconds -= Time.deltaTime) > 1e-5f) continue;
                coroutines.Remove(c);
                Step(c.owner, c.routine);
            }
        }

        static void RunDestroys()
        {
            // Destroys here send no OnDestroy, and a component destroyed alone gets no OnDisable;
            // Unity sends OnDestroy to destroyed scripts and OnDisable to enabled ones.
            while (destroyQueue.Count > 0)
            {
                var obj = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (obj.destroyed) continue;
                if (obj is GameObject go)
                {
                    // A shown renderer stops being seen when its object goes, so its scripts hear OnBecameInvisible.
                    if (go.activeInHierarchy) go.ForEachBehaviour(b => { Send(b, "OnDisable"); if (b.GetComponent<Renderer>() != null) Send(b, "OnBecameInvisible"); });
                    if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                    roots.Remove(go);
                    foreach (var g in new[] { go }.Concat(Descendants(go))) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
                }
                else if (obj is Component c)
                {
                    c.destroyed = true;
                    c.gameObject.components.Remove(c);
                }
            }
        }

        static IEnumerable<GameObject> Descendants(GameObject go) =>
            go.transform.children.SelectMany(t => new[] { t.gameObject }.Concat(Descendants(t.gameObject)));

        /// <summary>Empties the scene and the engine's state, for a new program start.</summary>
        public static void Reset()
        {
            roots.Clear(); destroyQueue.Clear(); coroutines.Clear();
            fixedTime = 0; sceneToLoad = null;
            Time.timeScale = 1; Time.deltaTime = 1f / 60f;
            SceneManager.Reset();
            Application.Reset();
            EventSystems.EventSystem.current = null;
        }

        internal static void UnloadScene()
        {
            foreach (var root in roots.ToList())
                if (!root.dontDestroyOnLoad) Object.Destroy(root);
            RunDestroys();
            coroutines.RemoveAll(c => c.owner.destroyed);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; } = 1f / 60f;
        public static float timeScale { get; set; } = 1;
    }

    public class YieldInstruction { }

    public class Coroutine : YieldInstruction { }

    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForEndOfFrame : YieldInstruction { }

    public static class Debug
    {
        public static void Log(object message) => Application.Write(LogType.Log, message?.ToString() ?? "Null", "");

        public static void LogException(Exception exception) => Application.Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static event LogCallback logMessageReceived;

        /// <summary>What Quit and OpenURL were asked for: nothing quits and nothing opens.</summary>
        public static bool quitRequested { get; private set; }
        public static readonly List<string> openedURLs = new List<string>();

        public static void Quit() => quitRequested = true;
        public static void OpenURL(string url) => openedURLs.Add(url);

        internal static void Write(LogType type, string condition, string stackTrace)
        {
            Console.WriteLine(type == LogType.Log ? condition : type + ": " + condition + "\n" + stackTrace);
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void Reset()
        {
            quitRequested = false;
            openedURLs.Clear();
            logMessageReceived = null;
        }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// This is always 1920 by 1080 here; Unity reports the real screen or window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static int buildIndex;

        /// <summary>Raised after a load, so that the host can put in the objects the scene holds.</summary>
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        internal static void Reset()
        {
            buildIndex = 0;
            sceneLoaded = null;
        }

        public static Scene GetActiveScene() => new Scene { buildIndex = buildIndex };

        public static void LoadScene(int sceneBuildIndex) => PlayerLoop.sceneToLoad = sceneBuildIndex;

        internal static void Load()
        {
            buildIndex = PlayerLoop.sceneToLoad.Value;
            PlayerLoop.sceneToLoad = null;
            PlayerLoop.UnloadScene();
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }
    }
}

namespace UnityEditor
{
    using UnityEngine;

    public static class PrefabUtility
    {
        /// <summary>Takes the object out of the scene, so that it stands as a prefab asset that Instantiate copies.</summary>
        public static GameObject SaveAsPrefabAsset(GameObject instanceRoot, string assetPath)
        {
            // assetPath is ignored and no file is written; Unity saves a prefab file at that path
            // and leaves the given instance in the scene.
            instanceRoot.transform.SetParent(null);
            PlayerLoop.roots.Remove(instanceRoot);
            instanceRoot.isAsset = true;
            return instanceRoot;
        }
    }
}
