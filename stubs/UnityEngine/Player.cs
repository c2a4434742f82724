// Stand-in for Unity's player loop: the host's entry point (Player) that builds scenes and runs frames,
// with the life cycle, coroutines, invokes, destruction, cloning and scene loads behind it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public static class Player
{
    internal const float FrameTime = 1f / 60f;
    private const double Epsilon = 1e-6;
    private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    internal static int frame;
    internal static double now;
    internal static readonly Dictionary<string, GameObject> prefabs = new();
    internal static readonly HashSet<KeyCode> keysDown = new();
    internal static readonly bool[] buttonsDown = new bool[3], buttonsUp = new bool[3];
    internal static readonly List<Touch> touches = new();
    internal static Vector3 mousePosition;

    private static readonly List<GameObject> objects = new();
    private static readonly List<Component> components = new();
    private static readonly List<Coroutine> coroutines = new();
    private static readonly List<Invocation> invokes = new();
    private static readonly List<(Object target, double due)> doomed = new();
    private static readonly Dictionary<string, Action> scenes = new();
    private static readonly List<AsyncOperation> loads = new();
    private static readonly Dictionary<(Type, string), MethodInfo> hooks = new();
    private static string pendingLoad;
    private static int deferDepth, assetDepth, eofPass;

    public static string CurrentScene { get; private set; }
    public static List<GameObject> Roots => objects.Where(g => g.transform.parentTf is null).ToList();

    internal static List<GameObject> Objects => objects.ToList();
    internal static List<T> Live<T>() => components.OfType<T>().ToList();

    public static void RegisterScene(string name, Action build) => scenes[name] = build;

    // Objects made inside are assets: outside the scene, no life cycle; Resources.Load(path) returns it.
    public static void RegisterPrefab(string path, Func<GameObject> build)
    {
        assetDepth++;
        try
        {
            prefabs[path] = build();
        }
        finally
        {
            assetDepth--;
        }
    }

    // Awake and OnEnable wait until the whole scene exists, then run in creation order.
    public static void Build(Action build)
    {
        deferDepth++;
        try
        {
            build();
        }
        finally
        {
            deferDepth--;
        }
        if (deferDepth == 0)
        {
            objects.ToList().ForEach(go => go.components.ToList().ForEach(Wake));
        }
    }

    public static void LoadScene(string name)
    {
        if (name == null || !scenes.TryGetValue(name, out Action build))
        {
            SceneMissing(name);
            return;
        }
        pendingLoad = null;
        loads.Clear();
        Roots.Where(root => !root.kept).ToList().ForEach(DestroyNow);
        CurrentScene = name;
        Build(build);
    }

    public static void Step()
    {
        frame++;
        now = frame / 60.0;
        foreach (Component c in components.ToList())
        {
            if (!c.started && c.awoken && Running(c))
            {
                c.started = true;
                if (Call(Hook(c, "Start"), c) is IEnumerator routine && c is MonoBehaviour mb)
                {
                    StartCoroutine(mb, routine);
                }
            }
        }
        // Only Update is called each frame; Unity's FixedUpdate and LateUpdate never run in this
        // stub.
        foreach (Component c in components.ToList())
        {
            MethodInfo update = Hook(c, "Update");
            if (update != null && c.started && Running(c))
            {
                Call(update, c);
            }
        }
        ResumeCoroutines();
        FireInvokes();
        eofPass++;
        foreach (Coroutine co in coroutines.Where(co => co.wait is WaitForEndOfFrame && co.waitPass < eofPass).ToList())
        {
            Advance(co);
        }
        DestroyDue();
        LoadDue();
        ClearInput();
    }

    public static void Run(float seconds)
    {
        for (int i = (int)Math.Round(seconds * 60); i > 0; i--)
        {
            Step();
        }
    }

    public static void Reset()
    {
        Roots.ForEach(DestroyNow);
        objects.Clear();
        components.Clear();
        coroutines.Clear();
        invokes.Clear();
        doomed.Clear();
        scenes.Clear();
        prefabs.Clear();
        loads.Clear();
        pendingLoad = CurrentScene = null;
        deferDepth = assetDepth = eofPass = frame = 0;
        now = 0;
        ClearInput();
        mousePosition = Vector3.zero;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Resources.Forget();
        Random.Seed(0);
    }

    public static void KeyDown(KeyCode key) => keysDown.Add(key);
    public static void AddTouch(Touch touch) => touches.Add(touch);

    public static void Mouse(int button, bool down, Vector3 position)
    {
        (down ? buttonsDown : buttonsUp)[button] = true;
        mousePosition = position;
    }

    public static void Pause(bool paused)
    {
        foreach (Component c in components.ToList())
        {
            Call(Hook(c, "OnApplicationPause", typeof(bool)), c, paused);
        }
    }

    private static void ClearInput()
    {
        keysDown.Clear();
        touches.Clear();
        Array.Clear(buttonsDown);
        Array.Clear(buttonsUp);
    }

    private static bool Running(Component c) => !c.destroyed && c.IsEnabled && c.owner.activeInHierarchy;

    // Life-cycle methods are found by name on the runtime type or its bases, whatever their access.
    private static MethodInfo Hook(Component c, string name, params Type[] parameters)
    {
        if (!hooks.TryGetValue((c.GetType(), name), out MethodInfo method))
        {
            hooks[(c.GetType(), name)] = method = FindMethod(c.GetType(), name, parameters);
        }
        return method;
    }

    internal static MethodInfo FindMethod(Type type, string name, params Type[] parameters)
    {
        for (; type != null && type != typeof(Object); type = type.BaseType)
        {
            MethodInfo method = type.GetMethod(name, Declared, null, parameters, null);
            if (method != null)
            {
                return method;
            }
        }
        return null;
    }

    // Exceptions from the app's code are printed and the frame goes on, as in Unity.
    internal static object Call(MethodInfo method, object target, params object[] args)
    {
        try
        {
            return method?.Invoke(target, args);
        }
        catch (Exception e) when (e is TargetInvocationException || e is ArgumentException || e is TargetParameterCountException)
        {
            Report(e);
            return null;
        }
    }

    internal static void Report(Exception e)
    {
        while (e is TargetInvocationException && e.InnerException != null)
        {
            e = e.InnerException;
        }
        // Only the exception's type and message are printed, while Unity also logs the stack
        // trace.
        Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message);
    }

    internal static void Register(GameObject go)
    {
        go.isAsset = assetDepth > 0;
        if (!go.isAsset)
        {
            objects.Add(go);
        }
    }

    internal static void Attach(GameObject go, Component c)
    {
        c.owner = go;
        go.components.Add(c);
        if (!go.isAsset)
        {
            components.Add(c);
        }
    }

    internal static Component AddComponent(GameObject go, Type type)
    {
        foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
        {
            foreach (Type needed in require.types.Where(t => t != null && go.GetComponent(t) is null))
            {
                AddComponent(go, needed);
            }
        }
        var c = (Component)Activator.CreateInstance(type, true);
        Attach(go, c);
        Wake(c);
        return c;
    }

    // Awake once (unless a scene build defers it), then OnEnable when enabled on an active object.
    private static void Wake(Component c)
    {
        if (c.destroyed || !c.owner.activeInHierarchy || (!c.awoken && deferDepth > 0))
        {
            return;
        }
        if (!c.awoken)
        {
            c.awoken = true;
            Call(Hook(c, "Awake"), c);
        }
        if (!c.enableCalled && Running(c))
        {
            c.enableCalled = true;
            Call(Hook(c, "OnEnable"), c);
        }
    }

    private static void Sleep(Component c)
    {
        if (c.enableCalled)
        {
            c.enableCalled = false;
            Call(Hook(c, "OnDisable"), c);
        }
    }

    internal static void EnabledChanged(Behaviour b)
    {
        if (b.owner is not null && !b.destroyed)
        {
            if (b.enabled)
            {
                Wake(b);
            }
            else
            {
                Sleep(b);
            }
        }
    }

    internal static void SetActive(GameObject go, bool value)
    {
        if (go.activeFlag != value && !go.destroyed)
        {
            bool wasActive = go.activeInHierarchy;
            go.activeFlag = value;
            HierarchyChanged(go, wasActive);
        }
    }

    internal static void HierarchyChanged(GameObject go, bool wasActive)
    {
        if (go.activeInHierarchy != wasActive)
        {
            if (wasActive)
            {
                Deactivate(go);
            }
            else
            {
                Activate(go);
            }
        }
    }

    private static void Activate(GameObject go)
    {
        if (go.activeInHierarchy)
        {
            go.components.ToList().ForEach(Wake);
            go.transform.children.ToList().ForEach(child => Activate(child.owner));
        }
    }

    // Deactivating stops the coroutines of the components on the object and its children.
    private static void Deactivate(GameObject go)
    {
        StopCoroutines(co => ReferenceEquals(co.owner.owner, go));
        go.components.ToList().ForEach(Sleep);
        go.transform.children.Where(child => child.owner.activeFlag).ToList().ForEach(child => Deactivate(child.owner));
    }

    internal static void Keep(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?.owner;
        if (go is not null)
        {
            go.transform.Root.owner.kept = true;
        }
    }

    internal static void Destroy(Object target, float t)
    {
        if (target is not null)
        {
            doomed.Add((target, now + t));
        }
    }

    private static void DestroyDue()
    {
        for (int round = 0; round < 100 && doomed.Any(d => d.due <= now + Epsilon); round++)
        {
            var due = doomed.Where(d => d.due <= now + Epsilon).ToList();
            doomed.RemoveAll(d => d.due <= now + Epsilon);
            due.ForEach(d => DestroyNow(d.target));
        }
    }

    internal static void DestroyNow(Object target)
    {
        if (target is null || target.destroyed)
        {
            return;
        }
        if (target is GameObject go)
        {
            if (go.activeInHierarchy)
            {
                Deactivate(go);
            }
            Tear(go);
            go.transform.parentTf?.children.Remove(go.transform);
        }
        else if (target is Transform)
        {
            Debug.LogError("Can't destroy Transform component of '" + target.name + "'. Destroy the game object instead.");
        }
        else if (target is Component c)
        {
            Sleep(c);
            Kill(c);
            c.owner.components.Remove(c);
        }
        else
        {
            target.destroyed = true;
        }
    }

    private static void Tear(GameObject go)
    {
        go.components.ToList().ForEach(Kill);
        go.transform.children.ToList().ForEach(child => Tear(child.owner));
        go.destroyed = true;
        objects.Remove(go);
    }

    // OnDestroy only for components whose Awake ran.
    private static void Kill(Component c)
    {
        if (c.destroyed)
        {
            return;
        }
        if (c is MonoBehaviour mb)
        {
            StopCoroutines(co => ReferenceEquals(co.owner, mb));
            CancelInvokes(mb);
        }
        if (c.awoken)
        {
            Call(Hook(c, "OnDestroy"), c);
        }
        c.destroyed = true;
        components.Remove(c);
    }

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
    {
        if (routine == null)
        {
            return null;
        }
        if (!owner.owner.activeInHierarchy)
        {
            Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
            return null;
        }
        var co = new Coroutine(owner, routine);
        coroutines.Add(co);
        Advance(co);
        return co;
    }

    internal static void StopCoroutines(Func<Coroutine, bool> which)
    {
        foreach (Coroutine co in coroutines.Where(which).ToList())
        {
            co.stopped = true;
            coroutines.Remove(co);
        }
    }

    // Runs the routine to its next yield and records what it waits for; a finished routine resumes its waiters.
    private static void Advance(Coroutine co)
    {
        while (co.Live)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
                co.failed = true;
            }
            if (!co.Live)
            {
                return;
            }
            if (!more)
            {
                co.done = true;
                coroutines.Remove(co);
                co.waiters.Where(w => !co.failed && ReferenceEquals(w.wait, co)).ToList().ForEach(Advance);
                return;
            }
            object current = co.routine.Current is IEnumerator nested ? StartCoroutine(co.owner, nested) : co.routine.Current;
            co.wait = current;
            co.waitFrame = frame;
            co.waitPass = eofPass;
            co.until = current is WaitForSeconds w ? now + w.seconds : 0;
            if (current is Coroutine child && !(child.done && !child.failed))
            {
                child.waiters.Add(co);
                return;
            }
            if (!(current is Coroutine))
            {
                return;
            }
        }
    }

    // null, a number or anything else waits one frame; WWW makes the frame wait (real time) until it is done.
    private static void ResumeCoroutines()
    {
        foreach (Coroutine co in coroutines.ToList())
        {
            bool ready = co.Live && co.waitFrame < frame && co.wait switch
            {
                WaitForEndOfFrame or Coroutine => false,
                WaitForSeconds => now + Epsilon >= co.until,
                WWW www => www.WaitDone(),
                AsyncOperation op => op.isDone,
                _ => true,
            };
            if (ready)
            {
                Advance(co);
            }
        }
    }

    private sealed class Invocation
    {
        public MonoBehaviour owner;
        public string method;
        public double due;
        public float rate;
    }

    internal static void Invoke(MonoBehaviour owner, string method, float time, float rate) =>
        invokes.Add(new Invocation { owner = owner, method = method, due = now + time, rate = rate });

    internal static void CancelInvokes(MonoBehaviour owner) => invokes.RemoveAll(i => ReferenceEquals(i.owner, owner));

    // Invokes fire even while the object is inactive.
    private static void FireInvokes()
    {
        foreach (Invocation inv in invokes.Where(i => i.due <= now + Epsilon).ToList())
        {
            if (!invokes.Contains(inv))
            {
                continue;
            }
            inv.due += inv.rate;
            if (inv.rate <= 0f)
            {
                invokes.Remove(inv);
            }
            MethodInfo method = FindMethod(inv.owner.GetType(), inv.method);
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
            }
            Call(method, inv.owner);
        }
    }

    private static void SceneMissing(string name) =>
        Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");

    internal static void RequestLoad(string name)
    {
        if (name != null && scenes.ContainsKey(name))
        {
            pendingLoad = name;
        }
        else
        {
            SceneMissing(name);
        }
    }

    internal static AsyncOperation RequestLoadAsync(string name)
    {
        if (name == null || !scenes.ContainsKey(name))
        {
            SceneMissing(name);
            return null;
        }
        var op = new AsyncOperation(name, false);
        loads.Add(op);
        return op;
    }

    // Progress climbs to 0.9 over three frames and stays there until allowSceneActivation.
    private static void LoadDue()
    {
        if (pendingLoad != null)
        {
            LoadScene(pendingLoad);
            return;
        }
        foreach (AsyncOperation op in loads.ToList())
        {
            if (op.progress >= 0.9f && op.allowSceneActivation)
            {
                LoadScene(op.scene);
                op.progress = 1f;
                op.isDone = true;
                return;
            }
            op.progress = Math.Min(0.9f, op.progress + 0.3f);
        }
    }

    // Deep copy of a GameObject and its children; references into the copied hierarchy point at the copies.
    internal static Object Clone(Object original)
    {
        if (original is null)
        {
            throw new ArgumentException("The Object you want to instantiate is null.");
        }
        GameObject source = original as GameObject ?? (original as Component)?.owner;
        if (source is null)
        {
            // Anything else gets a memberwise copy that shares its lists and nested objects with
            // the original, whereas Unity's Instantiate copies serialised fields deeply.
            return original.ShallowCopy();
        }
        var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
        GameObject copy = CopyTree(source, null, map);
        copy.name = source.name + "(Clone)";
        foreach (var pair in map.ToList().Where(p => p.Key is Component && !(p.Key is Transform)))
        {
            CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map, 0);
        }
        Activate(copy);
        return (Object)map[original];
    }

    private static GameObject CopyTree(GameObject source, GameObject parent, Dictionary<object, object> map)
    {
        var go = new GameObject(source.name) { tag = source.tag, activeFlag = source.activeFlag };
        Transform from = source.transform, to = go.transform;
        (to.localPosition, to.localEuler, to.localScale) = (from.localPosition, from.localEuler, from.localScale);
        if (parent is not null)
        {
            to.parentTf = parent.transform;
            parent.transform.children.Add(to);
        }
        map[source] = go;
        map[from] = to;
        foreach (Component c in source.components.Where(c => !(c is Transform)))
        {
            var twin = (Component)Activator.CreateInstance(c.GetType(), true);
            Attach(go, twin);
            map[c] = twin;
        }
        foreach (Transform child in from.children)
        {
            CopyTree(child.owner, go, map);
        }
        return go;
    }

    // Copies what Unity serialises: public or [SerializeField] fields, not [NonSerialized] or delegates.
    private static void CopyFields(object from, object to, Type type, Dictionary<object, object> map, int depth)
    {
        for (; type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(Declared))
            {
                bool serialised = (field.IsPublic || field.IsDefined(typeof(SerializeField), true)) && !field.IsInitOnly
                    && !field.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(field.FieldType);
                if (serialised && CopyValue(field.GetValue(from), map, depth, out object value))
                {
                    field.SetValue(to, value);
                }
            }
        }
    }

    // Arrays, List<> and [Serializable] classes are copied deeply; other classes keep the new object's own value.
    private static bool CopyValue(object value, Dictionary<object, object> map, int depth, out object copy)
    {
        copy = value is Object o && map.TryGetValue(o, out object twin) ? twin : value;
        Type type = value?.GetType();
        if (value == null || value is string || value is Object || type.IsValueType)
        {
            return true;
        }
        if (depth > 10)
        {
            return false;
        }
        if (value is Array array)
        {
            Array result = Array.CreateInstance(type.GetElementType(), array.Length);
            for (int i = 0; i < array.Length; i++)
            {
                CopyValue(array.GetValue(i), map, depth + 1, out object item);
                result.SetValue(item, i);
            }
            copy = result;
            return true;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            var list = (IList)Activator.CreateInstance(type);
            foreach (object element in (IList)value)
            {
                CopyValue(element, map, depth + 1, out object item);
                list.Add(item);
            }
            copy = list;
            return true;
        }
        if (!type.IsDefined(typeof(SerializableAttribute), false) || value is Delegate)
        {
            return false;
        }
        copy = type.GetConstructor(Declared, Type.EmptyTypes) != null
            ? Activator.CreateInstance(type, true)
            : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
        CopyFields(value, copy, type, map, depth + 1);
        return true;
    }
}
