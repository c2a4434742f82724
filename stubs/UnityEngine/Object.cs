// Stand-in for Unity's object model: Object, Component, Behaviour, MonoBehaviour and the coroutine yields.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine;

public class Object
{
    internal bool destroyed;

    public virtual string name { get; set; } = "";

    public static void Destroy(Object obj, float t = 0f) => Player.Destroy(obj, t);
    public static T Instantiate<T>(T original) where T : Object => (T)Player.Clone(original);
    public static void DontDestroyOnLoad(Object target) => Player.Keep(target);

    // A destroyed object compares equal to null, as in Unity.
    public static implicit operator bool(Object exists) => !IsNull(exists);
    public static bool operator ==(Object x, Object y) => IsNull(x) || IsNull(y) ? IsNull(x) && IsNull(y) : ReferenceEquals(x, y);
    public static bool operator !=(Object x, Object y) => !(x == y);

    public override bool Equals(object other) => other is Object o ? this == o : other is null && destroyed;
    public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
    /// <summary>
    /// This gives the bare name, whereas Unity's ToString adds the type in parentheses after it.
    /// </summary>
    public override string ToString() => name;

    internal static bool IsNull(Object o) => o is null || o.destroyed;

    internal Object ShallowCopy()
    {
        Object copy = (Object)MemberwiseClone();
        copy.destroyed = false;
        copy.name = name + "(Clone)";
        return copy;
    }
}

public class Component : Object
{
    internal GameObject owner;
    internal bool awoken;
    internal bool started;
    internal bool enableCalled;

    public GameObject gameObject => owner;
    public Transform transform => owner?.transform;

    public override string name
    {
        get { return owner.name; }
        set { owner.name = value; }
    }

    public string tag
    {
        get { return owner.tag; }
        set { owner.tag = value; }
    }

    internal virtual bool IsEnabled => true;

    public T GetComponent<T>() => owner.GetComponent<T>();
    public Component GetComponent(Type type) => owner.GetComponent(type);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
    public void SendMessage(string methodName, object value = null) => owner.SendMessage(methodName, value);
}

public class Behaviour : Component
{
    [SerializeField]
    private bool enabledFlag = true;

    public bool enabled
    {
        get { return enabledFlag; }
        set
        {
            if (enabledFlag != value)
            {
                enabledFlag = value;
                Player.EnabledChanged(this);
            }
        }
    }

    internal override bool IsEnabled => enabledFlag;
}

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => Player.StartCoroutine(this, routine);

    public Coroutine StartCoroutine(string methodName)
    {
        var method = Player.FindMethod(GetType(), methodName);
        if (method == null)
        {
            Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return null;
        }
        return StartCoroutine(Player.Call(method, this) as IEnumerator);
    }

    public void StopAllCoroutines() => Player.StopCoroutines(c => ReferenceEquals(c.owner, this));

    public void Invoke(string methodName, float time) => Player.Invoke(this, methodName, time, 0f);
    public void InvokeRepeating(string methodName, float time, float repeatRate) => Player.Invoke(this, methodName, time, repeatRate);

    public static void print(object message) => Debug.Log(message);
}

public class YieldInstruction
{
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal readonly float seconds;

    public WaitForSeconds(float seconds)
    {
        this.seconds = seconds;
    }
}

public sealed class WaitForEndOfFrame : YieldInstruction
{
}

public sealed class Coroutine : YieldInstruction
{
    internal readonly MonoBehaviour owner;
    internal readonly IEnumerator routine;
    internal readonly List<Coroutine> waiters = new List<Coroutine>();
    internal bool done;
    internal bool stopped;
    internal bool failed;
    internal object wait;
    internal int waitFrame;
    internal int waitPass;
    internal double until;

    internal Coroutine(MonoBehaviour owner, IEnumerator routine)
    {
        this.owner = owner;
        this.routine = routine;
    }

    internal bool Live => !done && !stopped;
}

public class AsyncOperation : YieldInstruction
{
    internal readonly string scene;

    internal AsyncOperation(string scene, bool done)
    {
        this.scene = scene;
        isDone = done;
        progress = done ? 1f : 0f;
    }

    public bool isDone { get; internal set; }
    public float progress { get; internal set; }
    public bool allowSceneActivation { get; set; } = true;
}
