// Stand-in for the Unity engine (UnityEngine.dll), for running the project without Unity:
// the host's part that Unity's player does. Not Unity API: PlayerLoopHost runs the frames (for the
// example and the tests), SceneBuilder stands in for the scene file's serialized references, and
// PlayerLoopContext queues Post/Send callbacks to the player loop as UnitySynchronizationContext does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoopHost
    {
        internal static readonly PlayerLoopContext context = new PlayerLoopContext();
        internal static int frameCount;

        // Set by Application.Quit(); Run() ends when it is set.
        public static bool QuitRequested { get; internal set; }

        // Installs the player loop's SynchronizationContext on the calling thread (the main thread).
        internal static void Install()
        {
            context.mainThread = Thread.CurrentThread.ManagedThreadId;
            if (SynchronizationContext.Current != context) SynchronizationContext.SetSynchronizationContext(context);
        }

        // One frame: Start for the components not started yet, Update, coroutines, the queued
        // context callbacks, the pending Destroy calls; then Time advances by 1/60 s.
        public static void RunFrame()
        {
            Install();
            frameCount++;
            foreach (var b in Scene.LiveBehaviours())
                if (b.awoken && b.enabled && !b.started && !b.destroyed && b.gameObject.Live)
                {
                    b.started = true;
                    Messages.Send(b, "Start");
                }
            foreach (var b in Scene.LiveBehaviours())
                if (b.started && b.enabled && !b.destroyed && b.gameObject.Live) Messages.Send(b, "Update");
            Coroutines.Step(frameCount);
            context.Drain();
            Scene.ProcessDestroys();
            Input.EndFrame();
            Time.now += Time.Step;
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) RunFrame();
        }

        // Runs frames until the condition holds (true) or the real-time timeout passes (false).
        // Sleeps about 1 ms a frame so that background threads get time.
        public static bool RunUntil(Func<bool> condition, float timeoutSeconds = 10)
        {
            Install();
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                if (clock.Elapsed.TotalSeconds > timeoutSeconds) return false;
                RunFrame();
                Thread.Sleep(1);
            }
            return true;
        }

        // For the example: frames in real time (~60 a second) until Application.Quit(), then Shutdown().
        public static void Run()
        {
            Install();
            var clock = new Stopwatch();
            while (!QuitRequested)
            {
                clock.Restart();
                RunFrame();
                int wait = 1000 / 60 - (int)clock.ElapsedMilliseconds;
                if (wait > 0) Thread.Sleep(wait);
            }
            Shutdown();
        }

        // Sends OnApplicationFocus(hasFocus) to every enabled behaviour of the active objects.
        public static void SetFocus(bool hasFocus)
        {
            Install();
            foreach (var b in Scene.LiveBehaviours())
                if (b.awoken && b.enabled && !b.destroyed && b.gameObject.Live) Messages.Send(b, "OnApplicationFocus", hasFocus);
        }

        // OnApplicationQuit to all, then every object is destroyed (OnDisable/OnDestroy) and the
        // stand-in's state is reset, so that the next run starts from an empty scene: Time, the quit
        // flag, the queued context callbacks, Input, the last OpenURL, the SFB answers; PlayerPrefs
        // are saved (as Unity does on quit) and read again from the file when next asked.
        public static void Shutdown()
        {
            Install();
            foreach (var b in Scene.LiveBehaviours())
                if (b.awoken && !b.destroyed) Messages.Send(b, "OnApplicationQuit");
            Coroutines.Clear();
            Scene.Clear();
            Coroutines.Clear();
            context.Clear();
            PlayerPrefs.Flush();
            Input.Reset();
            Application.LastOpenedUrl = null;
            SFB.StandaloneFileBrowser.ClearAnswers();
            Time.now = 0;
            frameCount = 0;
            QuitRequested = false;
        }
    }

    // Stands in for the scene file: gives a component's null serialized fields new objects.
    public static class SceneBuilder
    {
        // Each null serialized field of the component (public or [SerializeField], declared on its class
        // or its bases up to MonoBehaviour) gets a new value of its declared type: a component -> a new
        // child object named after the field, with that component added (abstract types stay null);
        // GameObject -> a new child; Transform/RectTransform -> a new child's transform; Sprite, Material,
        // Texture, Shader -> a blank one named after the field; string -> ""; array -> empty; List<T> ->
        // empty; [Serializable] class -> a new instance. The new children are not filled in turn.
        public static void FillSerializedFields(Component component)
        {
            foreach (var f in Serialization.Fields(component.GetType()))
            {
                if (!(f.GetValue(component) is null)) continue;
                var t = f.FieldType;
                object value = null;
                if (t == typeof(string)) value = "";
                else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                else if (Serialization.IsList(t)) value = Activator.CreateInstance(t);
                else if (t == typeof(GameObject)) value = NewChild(component, f.Name);
                else if (typeof(Transform).IsAssignableFrom(t)) value = NewChild(component, f.Name).transform;
                else if (typeof(Component).IsAssignableFrom(t))
                {
                    if (!t.IsAbstract && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component))
                        value = NewChild(component, f.Name).AddComponent(t);
                }
                else if (typeof(Object).IsAssignableFrom(t))
                {
                    if (!t.IsAbstract && t != typeof(Object))
                    {
                        var asset = (Object)Activator.CreateInstance(t, true);
                        asset.name = f.Name;
                        value = asset;
                    }
                }
                else if (!t.IsValueType) value = Serialization.New(t);
                if (value != null) f.SetValue(component, value);
            }
        }

        static GameObject NewChild(Component parent, string name)
        {
            var go = new GameObject(name);
            go._transform.SetParent(parent.transform, false);
            return go;
        }

        // Marks an object (and its children) as an asset, a prefab: it gets no messages and is not
        // found by GameObject.Find or FindObjectOfType; Instantiate of it gives a normal scene object.
        // Call it before adding components: an Awake already sent is not undone.
        public static void MakePrefab(GameObject go) => Scene.ChangeHierarchy(go, () => go.isAsset = true);
    }

    // Queues Post/Send callbacks to the player loop (run in RunFrame), as UnitySynchronizationContext.
    internal sealed class PlayerLoopContext : SynchronizationContext
    {
        readonly ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>> queue = new ConcurrentQueue<KeyValuePair<SendOrPostCallback, object>>();
        internal int mainThread;

        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread.ManagedThreadId == mainThread) { d(state); return; }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
                done.Wait();
                if (error != null) throw new System.Reflection.TargetInvocationException(error);
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        internal void Drain()
        {
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out var item); n--)
            {
                try { item.Key(item.Value); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal void Clear() { while (queue.TryDequeue(out _)) { } }
    }
}
