// Stand-in for the Unity engine (UnityEngine.dll), for running the project without Unity:
// the scene's bookkeeping behind GameObject and MonoBehaviour: activation, messages, coroutines,
// Instantiate, Destroy, and the serialized-field rule shared by Instantiate, JsonUtility and SceneBuilder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace UnityEngine
{
    internal static class Scene
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();

        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject> { root };
            for (int i = 0; i < list.Count; i++) list.AddRange(list[i]._transform.children.Select(t => t.gameObject));
            return list;
        }

        // Runs a change (SetActive, SetParent, ...) and sends Awake/OnEnable or OnDisable to the
        // objects of the subtree whose "live" state it changed.
        internal static void ChangeHierarchy(GameObject root, Action change)
        {
            var tree = Subtree(root);
            var was = tree.Select(g => g.Live).ToArray();
            change();
            for (int i = 0; i < tree.Count; i++)
            {
                bool now = tree[i].Live;
                if (now && !was[i]) Activate(tree[i]);
                else if (!now && was[i]) Deactivate(tree[i]);
            }
        }

        static void Activate(GameObject go)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!go.Live) return;
                if (b.destroyed) continue;
                if (!b.awoken) Awaken(b);
                else if (b.enabled) Messages.Send(b, "OnEnable");
            }
        }

        internal static void Awaken(MonoBehaviour b)
        {
            b.awoken = true;
            Messages.Send(b, "Awake");
            if (b.enabled && !b.destroyed && b.gameObject.Live) Messages.Send(b, "OnEnable");
        }

        static void Deactivate(GameObject go)
        {
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (b.awoken && b.enabled && !b.destroyed) Messages.Send(b, "OnDisable");
                Coroutines.StopAll(b);
            }
        }

        internal static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            foreach (var go in objects.ToArray())
                foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
                    if (!b.destroyed && go.Live) yield return b;
        }

        internal static Object FindObjectOfType(Type type)
        {
            foreach (var go in objects)
            {
                if (!go.Live) continue;
                if (type.IsInstanceOfType(go)) return go;
                foreach (var c in go.components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        // As in Unity, destruction waits for the end of the current frame.
        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed || pendingDestroy.Contains(obj)) return;
            pendingDestroy.Add(obj);
        }

        internal static void ProcessDestroys()
        {
            while (pendingDestroy.Count > 0)
            {
                var list = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in list) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    var tree = Subtree(go);
                    foreach (var g in tree) if (g.Live) Deactivate(g);
                    foreach (var g in tree)
                    {
                        foreach (var c in g.components.ToArray())
                        {
                            if (c is MonoBehaviour b && b.awoken && !b.destroyed) Messages.Send(b, "OnDestroy");
                            c.destroyed = true;
                        }
                        g.destroyed = true;
                        objects.Remove(g);
                    }
                    go._transform._parent?.children.Remove(go._transform);
                    break;
                case Transform _:
                    Debug.LogError("Can't destroy Transform component. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    if (comp is MonoBehaviour mb)
                    {
                        if (mb.awoken && mb.enabled && comp.gameObject.Live) Messages.Send(mb, "OnDisable");
                        Coroutines.StopAll(mb);
                        if (mb.awoken) Messages.Send(mb, "OnDestroy");
                    }
                    comp.destroyed = true;
                    comp.gameObject.components.Remove(comp);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        internal static void Clear()
        {
            pendingDestroy.Clear();
            foreach (var go in objects.ToArray()) if (go._transform._parent is null) DestroyNow(go);
            foreach (var go in objects.ToArray()) DestroyNow(go);
            objects.Clear();
        }

        // Clones the hierarchy; serialized fields are copied as Unity's serializer does, references
        // into the original hierarchy are pointed at the clone; the clone gets Awake/OnEnable.
        internal static Object Instantiate(Object original, Transform parent)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                var copy = original.CloneAsset();
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            var root = new GameObject(source.name + "(Clone)") { building = true };
            CloneInto(source, root, map);
            foreach (var pair in map.ToArray())
            {
                if (!(pair.Key is Component from) || from is Transform) continue;
                var to = (Component)pair.Value;
                if (from is Behaviour fb) ((Behaviour)to)._enabled = fb._enabled;
                foreach (var f in Serialization.Fields(from.GetType()))
                    f.SetValue(to, Serialization.Copy(f.GetValue(from), map, 0));
            }
            if (parent is null)
            {
                root._transform.position = source._transform.position;
                root._transform.rotation = source._transform.rotation;
            }
            ChangeHierarchy(root, () =>
            {
                root.building = false;
                if (parent is null) return;
                root._transform._parent = parent;
                parent.children.Add(root._transform);
            });
            return map[original];
        }

        static void CloneInto(GameObject from, GameObject to, Dictionary<Object, Object> map)
        {
            map[from] = to;
            map[from._transform] = to._transform;
            to._activeSelf = from._activeSelf;
            to._transform.CopyFrom(from._transform);
            foreach (var c in from.components)
            {
                if (c is Transform || c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                to.Attach(copy);
                map[c] = copy;
            }
            foreach (var child in from._transform.children)
            {
                var go = new GameObject(child.gameObject.name);
                go._transform._parent = to._transform;
                to._transform.children.Add(go._transform);
                CloneInto(child.gameObject, go, map);
            }
        }
    }

    // Unity messages, found by name on the class or its bases, public or not; cached per type.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        static readonly Type[] boolArg = { typeof(bool) };

        internal static MethodInfo Find(Type type, string name, Type[] args)
        {
            lock (cache)
            {
                if (cache.TryGetValue((type, name), out var m)) return m;
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, args, null);
                return cache[(type, name)] = m;
            }
        }

        internal static void Send(MonoBehaviour b, string name) => Invoke(b, name, Type.EmptyTypes, null);
        internal static void Send(MonoBehaviour b, string name, bool arg) => Invoke(b, name, boolArg, new object[] { arg });

        static void Invoke(MonoBehaviour b, string name, Type[] argTypes, object[] args)
        {
            var m = Find(b.GetType(), name, argTypes);
            if (m == null) return;
            // Only an IEnumerator returned by Start is run as a coroutine; any other message that
            // returns one has its routine dropped. Unity also runs messages such as
            // OnCollisionEnter as coroutines.
            try
            {
                // Start may be a coroutine, as in Unity.
                if (m.Invoke(b, args) is IEnumerator routine && name == "Start") b.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }
    }

    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine is null) { Debug.LogError("Coroutine couldn't be started: the routine is null."); return null; }
            if (owner.destroyed || !owner.gameObject.Live)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, methodName = methodName };
            c.stack.Push(routine);
            running.Add(c);
            Advance(c); // the first step runs at once, as in Unity
            return c;
        }

        internal static void Stop(MonoBehaviour owner, string methodName)
        {
            foreach (var c in running.ToArray()) if (ReferenceEquals(c.owner, owner) && c.methodName == methodName) Finish(c);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in running.ToArray()) if (ReferenceEquals(c.owner, owner)) Finish(c);
        }

        internal static void Clear() { foreach (var c in running.ToArray()) Finish(c); }

        static void Finish(Coroutine c)
        {
            c.done = true;
            running.Remove(c);
        }

        // Called once a frame, after Update.
        internal static void Step(int frame)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done || c.steppedInFrame == frame) continue;
                if (c.owner.destroyed || !c.owner.gameObject.Live) { Finish(c); continue; }
                bool ready = c.waitFor switch
                {
                    WaitForSeconds _ => Time.now >= c.resumeAt - 1e-6,
                    Coroutine nested => nested.done,
                    AsyncOperation op => op.isDone,
                    _ => true, // null and anything else: one frame
                };
                if (ready) Advance(c);
            }
        }

        static void Advance(Coroutine c)
        {
            c.steppedInFrame = PlayerLoopHost.frameCount;
            while (!c.done)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) Finish(c);
                    continue;
                }
                var yielded = top.Current;
                if (yielded is IEnumerator nested) { c.stack.Push(nested); continue; } // runs to its end first
                c.waitFor = yielded;
                if (yielded is WaitForSeconds w) c.resumeAt = Time.now + w.seconds;
                return;
            }
        }
    }

    // Unity's serialization rule: instance fields, public or [SerializeField], not [NonSerialized],
    // not readonly, of a serializable type, declared on the class or its bases (below MonoBehaviour).
    internal static class Serialization
    {
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();
        static readonly Type[] stops = { typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object), typeof(object), typeof(ValueType) };

        internal static FieldInfo[] Fields(Type type)
        {
            lock (cache)
            {
                if (cache.TryGetValue(type, out var fields)) return fields;
                var list = new List<FieldInfo>();
                for (var t = type; t != null && !stops.Contains(t); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType, false))
                            list.Add(f);
                return cache[type] = list.ToArray();
            }
        }

        static bool IsSerializable(Type t, bool element)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (!element && t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), true);
            if (!element && IsList(t)) return IsSerializable(t.GetGenericArguments()[0], true);
            return t.IsSerializable && !t.IsAbstract && !t.IsInterface && !t.IsArray && !typeof(Delegate).IsAssignableFrom(t)
                && !(t.Namespace ?? "").StartsWith("System", StringComparison.Ordinal);
        }

        internal static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        internal static object New(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : FormatterServices.GetUninitializedObject(t);

        // A copy of a serialized value for a clone: objects are mapped, everything else copied by value.
        internal static object Copy(object value, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // A null field whose type is a serializable class stays null in the clone here.
                // Unity's serializer does not keep null for such fields and gives the clone a new
                // default instance instead.
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    var array = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) array.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                    return array;
                case IList l when IsList(value.GetType()):
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in l) list.Add(Copy(item, map, depth + 1));
                    return list;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || depth > 10) return value;
            var copy = New(type);
            foreach (var f in Fields(type)) f.SetValue(copy, Copy(f.GetValue(value), map, depth + 1));
            return copy;
        }
    }
}
