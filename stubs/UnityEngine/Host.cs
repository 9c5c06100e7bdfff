// Stand-in for the Unity engine (plain: state, frames, messages; nothing drawn).
// Host: not part of Unity's API. It does the engine player's part for the player/ program and the
// tests: scenes, frames, messages, coroutines, input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal class Invocation
        {
            public MonoBehaviour owner;
            public string methodName;
            public float due;
        }

        private const float Epsilon = 1e-4f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static int building;
        internal static AsyncOperation pendingLoad;
        private static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly HashSet<KeyCode> PendingKeys = new HashSet<KeyCode>();
        private static Touch[] _pendingTouches;
        private static Vector3? _pendingMouse;
        private static string _dataPath = Path.Combine(AppContext.BaseDirectory, "SaveData");
        private static double _time, _unscaledTime;
        private static int _frameCount;

        // Raised by Reset, so stand-ins with their own state (DOTween) can clear it.
        public static event Action ResetHooks;

        // Exceptions thrown by messages, coroutines and invokes; each is also written to standard error.
        public static readonly List<Exception> Errors = new List<Exception>();

        // What Physics.Raycast hits and what gets OnMouseUp on a MouseDown frame; null is nothing.
        public static GameObject PointerTarget;

        public static string ActiveScene { get; private set; }

        public static string PendingScene
        {
            get { return pendingLoad == null ? null : pendingLoad.sceneName; }
        }

        // Folder of Application.persistentDataPath; setting it reads PlayerPrefs back from there.
        public static string DataPath
        {
            get { return _dataPath; }
            set
            {
                _dataPath = value;
                PlayerPrefs.Clear(true);
            }
        }

        public static void RegisterScene(string name, Action build)
        {
            Scenes[name] = build;
        }

        public static void LoadScene(string name)
        {
            pendingLoad = new AsyncOperation { sceneName = name };
        }

        public static void MarkAsset(GameObject prefab)
        {
            prefab.asset = true;
        }

        // Runs build as a scene file would be loaded: its objects wake only after it returns.
        public static void Build(Action build)
        {
            building++;
            try
            {
                build();
            }
            finally
            {
                building--;
            }
            if (building > 0) return;
            foreach (var c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.destroyed && !mb.go.IsAsset) Wake(mb);
            }
        }

        public static void PressKey(KeyCode key)
        {
            PendingKeys.Add(key);
        }

        public static void SetTouches(params Touch[] touches)
        {
            _pendingTouches = touches;
        }

        public static void MouseDown(Vector3 position)
        {
            _pendingMouse = position;
        }

        // The application going to the background (true) or coming back (false).
        public static void Pause(bool paused)
        {
            Broadcast("OnApplicationPause", paused);
        }

        // The application quitting: OnApplicationQuit, then PlayerPrefs are saved.
        public static void Quit()
        {
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
        }

        public static void Run(float seconds)
        {
            // Frames run at a fixed 60 per second, so Run(0.5) gives ceil(30 - 0.0001) = 30
            // frames. The small tolerance keeps float error in seconds * 60 from adding a 31st
            // frame. In the real player, the number of frames in a span depends on its frame rate.
            var frames = (int)Math.Ceiling(seconds * 60 - Epsilon);
            for (int i = 0; i < frames; i++) Frame();
        }

        public static void Frame()
        {
            _frameCount++;
            // Every frame lasts exactly Time.FrameLength, and realtimeSinceStartup advances by
            // that same simulated amount. In Unity, deltaTime and realtimeSinceStartup both come
            // from the measured clock.
            Time.unscaledDeltaTime = Time.FrameLength;
            Time.deltaTime = Time.FrameLength * Time.timeScale;
            _unscaledTime += Time.unscaledDeltaTime;
            _time += Time.deltaTime;
            Time.realtimeSinceStartup = (float)_unscaledTime;
            Time.time = (float)_time;

            Input.keysDown.UnionWith(PendingKeys);
            PendingKeys.Clear();
            Input.touchList = _pendingTouches ?? new Touch[0];
            _pendingTouches = null;
            Input.mouseDown = _pendingMouse.HasValue;
            if (_pendingMouse.HasValue) Input.mousePosition = _pendingMouse.Value;
            _pendingMouse = null;
            // The first touch is also the mouse: pressed as it begins, the pointer where it is.
            if (Input.touchList.Length > 0)
            {
                Input.mouseDown |= Input.touchList[0].phase == TouchPhase.Began;
                Input.mousePosition = Input.touchList[0].position;
            }
            // A press on PointerTarget sends OnMouseUp in that same frame, before Start and
            // Update, with no OnMouseDown and no separate release. In Unity, OnMouseUp comes only
            // when the button is released after a press over the collider.
            if (Input.mouseDown && PointerTarget != null && PointerTarget.activeInHierarchy)
            {
                foreach (var c in PointerTarget.components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && Live(mb)) Send(mb, "OnMouseUp");
                }
            }

            RunStarts();
            Each("Update");
            RunCoroutines(false);
            foreach (var invocation in invokes.ToArray())
            {
                if (invocation.owner.destroyed) invokes.Remove(invocation);
                else if (Time.time >= invocation.due - Epsilon)
                {
                    invokes.Remove(invocation);
                    Send(invocation.owner, invocation.methodName);
                }
            }
            Each("OnGUI");
            RunCoroutines(true);
            ProcessDestroys();
            if (pendingLoad != null) Load();

            Input.keysDown.Clear();
            Input.touchList = new Touch[0];
            Input.mouseDown = false;
        }

        public static void Reset()
        {
            pendingLoad = null;
            foreach (var go in objects.ToArray())
            {
                if (go.transform.parent == null) Object.Destroy(go);
            }
            ProcessDestroys();
            objects.Clear();
            components.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            Resources.loaded.Clear();
            building = 0;
            PendingKeys.Clear();
            _pendingTouches = null;
            _pendingMouse = null;
            Input.keysDown.Clear();
            Input.touchList = new Touch[0];
            Input.mouseDown = false;
            Input.mousePosition = Vector3.zero;
            PointerTarget = null;
            _frameCount = 0;
            _time = _unscaledTime = 0;
            Time.time = Time.realtimeSinceStartup = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            ActiveScene = null;
            AudioListener.pause = false;
            Application.systemLanguage = Application.MachineLanguage();
            // The platform is set back to Android whatever machine runs this, whereas Unity
            // reports the platform the player actually runs on.
            Application.platform = RuntimePlatform.Android;
            PlayerPrefs.Clear(false);
            Errors.Clear();
            if (ResetHooks != null) ResetHooks();
        }

        private static bool Live(MonoBehaviour mb)
        {
            return mb.awoken && !mb.destroyed && mb.go.activeInHierarchy && !mb.go.IsAsset;
        }

        private static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var c in components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb == null || mb.started || !Live(mb)) continue;
                    any = true;
                    mb.started = true;
                    var routine = Send(mb, "Start") as IEnumerator;
                    if (routine != null) StartCoroutine(mb, routine, null);
                }
            }
        }

        private static void Each(string message)
        {
            foreach (var c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && mb.started && Live(mb)) Send(mb, message);
            }
        }

        private static void Broadcast(string message, params object[] args)
        {
            foreach (var c in components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && mb.awoken && !mb.destroyed && mb.go.activeInHierarchy) Send(mb, message, args);
            }
        }

        // Calls a message method at any visibility, declared on the type or a base class.
        internal static object Send(Component target, string message, params object[] args)
        {
            var key = (target.GetType(), message, args.Length);
            MethodInfo method;
            if (!Methods.TryGetValue(key, out method))
            {
                for (var t = target.GetType(); t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == message && m.GetParameters().Length == args.Length) method = m;
                    }
                }
                Methods[key] = method;
            }
            if (method == null) return null;
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        private static void Report(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed || !mb.go.activeInHierarchy) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (!mb.enabledState && !mb.destroyed && mb.go.activeInHierarchy)
            {
                mb.enabledState = true;
                Send(mb, "OnEnable");
            }
        }

        private static IEnumerable<MonoBehaviour> Tree(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null) yield return mb;
            }
            foreach (var child in go.transform.children.ToArray())
            {
                foreach (var mb in Tree(child.gameObject)) yield return mb;
            }
        }

        internal static void WakeTree(GameObject go)
        {
            foreach (var mb in Tree(go)) Wake(mb);
        }

        // go or a parent was deactivated: its behaviours get OnDisable and their coroutines stop.
        internal static void Disable(GameObject go)
        {
            foreach (var mb in Tree(go))
            {
                StopCoroutines(mb);
                if (!mb.enabledState) continue;
                mb.enabledState = false;
                Send(mb, "OnDisable");
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Console.Error.WriteLine("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var coroutine = new Coroutine { owner = owner, methodName = methodName };
            coroutine.stack.Push(routine);
            coroutines.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines)
            {
                if (c.owner == (object)owner) c.done = true;
            }
        }

        // Runs a coroutine up to its next wait; a yielded enumerator runs to its end first.
        private static void Step(Coroutine c)
        {
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    c.done = true;
                    return;
                }
                if (c.done) return;
                if (!moved)
                {
                    c.stack.Pop();
                    c.done = c.stack.Count == 0;
                    continue;
                }
                var nested = top.Current as IEnumerator;
                if (nested != null)
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitFor = top.Current;
                c.yieldFrame = _frameCount;
                var wait = c.waitFor as WaitForSeconds;
                if (wait != null) c.resumeAt = Time.time + wait.seconds;
                return;
            }
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.owner.destroyed || (c.waitFor is WaitForEndOfFrame) != endOfFrame) continue;
                bool due = endOfFrame
                    || (c.waitFor is WaitForSeconds ? Time.time >= c.resumeAt - Epsilon : c.yieldFrame < _frameCount);
                if (due) Step(c);
            }
            coroutines.RemoveAll(c => c.done || c.owner.destroyed);
        }

        private static void ProcessDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
                objects.RemoveAll(go => go.destroyed);
                components.RemoveAll(c => c.destroyed);
            }
        }

        private static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            var go = o as GameObject;
            var component = o as Component;
            var behaviours = go != null ? new List<MonoBehaviour>(Tree(go))
                : component is MonoBehaviour ? new List<MonoBehaviour> { (MonoBehaviour)component }
                : new List<MonoBehaviour>();
            foreach (var mb in behaviours)
            {
                if (!mb.enabledState) continue;
                mb.enabledState = false;
                Send(mb, "OnDisable");
            }
            foreach (var mb in behaviours)
            {
                if (mb.awoken) Send(mb, "OnDestroy");
                StopCoroutines(mb);
            }
            if (go != null)
            {
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
                MarkDestroyed(go);
            }
            else if (component != null)
            {
                component.go.components.Remove(component);
            }
            o.destroyed = true;
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (var c in go.components) c.destroyed = true;
            foreach (var child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        private static void Load()
        {
            var operation = pendingLoad;
            pendingLoad = null;
            Action build;
            if (!Scenes.TryGetValue(operation.sceneName, out build))
            {
                Console.Error.WriteLine("Scene '" + operation.sceneName + "' couldn't be loaded: no builder is registered.");
                return;
            }
            foreach (var go in objects.ToArray())
            {
                if (go.transform.parent == null && !go.keep && !go.asset) Object.Destroy(go);
            }
            ProcessDestroys();
            ActiveScene = operation.sceneName;
            Build(build);
        }
    }
}
