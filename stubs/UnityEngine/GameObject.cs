// Stand-in for Unity's scene graph: GameObject and Transform.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine;

public class GameObject : Object
{
    internal readonly List<Component> components = new List<Component>();
    internal bool activeFlag = true;
    internal bool isAsset;
    internal bool kept;

    public GameObject() : this("New Game Object")
    {
    }

    public GameObject(string name)
    {
        this.name = name;
        Player.Register(this);
        transform = new Transform();
        Player.Attach(this, transform);
    }

    public Transform transform { get; }
    public GameObject gameObject => this;
    public string tag { get; set; } = "Untagged";
    public bool activeSelf => activeFlag;

    // Prefab assets are never active in the scene.
    public bool activeInHierarchy =>
        activeFlag && !isAsset && !destroyed && (transform.parentTf is null || transform.parentTf.owner.activeInHierarchy);

    public void SetActive(bool value) => Player.SetActive(this, value);

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    public Component AddComponent(Type componentType) => Player.AddComponent(this, componentType);

    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

    public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
        includeInactive || activeInHierarchy
            ? components.OfType<T>().Concat(transform.children.SelectMany(c => c.owner.GetComponentsInChildren<T>(includeInactive))).ToArray()
            : new T[0];

    // Calls the named method (any access, 0 or 1 parameter) on every component, active or not.
    public void SendMessage(string methodName, object value = null)
    {
        foreach (Component c in components.ToArray())
        {
            MethodInfo method = FindMessage(c.GetType(), methodName, value != null);
            // A message that no component can take is dropped silently, unlike Unity, whose
            // default RequireReceiver option logs an error.
            if (method != null)
            {
                Player.Call(method, c, method.GetParameters().Length == 1 ? new[] { value } : new object[0]);
            }
        }
    }

    private static MethodInfo FindMessage(Type type, string methodName, bool withArgument)
    {
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        for (; type != null && type != typeof(Object); type = type.BaseType)
        {
            var candidates = type.GetMethods(flags).Where(m => m.Name == methodName && m.GetParameters().Length <= 1).ToList();
            if (candidates.Count > 0)
            {
                return candidates.FirstOrDefault(m => m.GetParameters().Length == (withArgument ? 1 : 0)) ?? candidates[0];
            }
        }
        return null;
    }

    // Active objects only; a name with '/' is a path (from a root when it starts with '/').
    public static GameObject Find(string name)
    {
        string[] parts = (name ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
        return parts.Length == 0 ? null : Player.Objects.Where(go => !(name.StartsWith("/") && go.transform.parentTf is not null))
            .Select(go => Descend(go, parts, 0)).FirstOrDefault(hit => hit is not null);
    }

    private static GameObject Descend(GameObject go, string[] parts, int index) =>
        go.name != parts[index] || !go.activeInHierarchy ? null
        : index == parts.Length - 1 ? go
        : go.transform.children.Select(c => Descend(c.owner, parts, index + 1)).FirstOrDefault(hit => hit is not null);
}

// World position composes the parents' positions and scales; rotation is kept per transform.
public class Transform : Component, IEnumerable
{
    internal Transform parentTf;
    internal readonly List<Transform> children = new List<Transform>();
    internal Vector3 localEuler;

    internal Transform()
    {
    }

    // Reparenting keeps the local values.
    public Transform parent
    {
        get { return parentTf; }
        set
        {
            if (ReferenceEquals(value, parentTf) || (value is not null && value.Within(this)))
            {
                return;
            }
            bool wasActive = owner.activeInHierarchy;
            parentTf?.children.Remove(this);
            // Unity's parent setter keeps the world position instead, so there the local values
            // change when the new parent has an offset or scale.
            parentTf = value;
            value?.children.Add(this);
            Player.HierarchyChanged(owner, wasActive);
        }
    }

    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

    // Children by relative path, inactive ones included; null when absent.
    public Transform Find(string path) =>
        path.Split('/', StringSplitOptions.RemoveEmptyEntries).Aggregate(this, (t, part) => t?.children.FirstOrDefault(c => c.name == part));

    public Transform FindChild(string path) => Find(path);

    public Vector3 localPosition { get; set; }
    public Vector3 localScale { get; set; } = Vector3.one;
    public Vector3 lossyScale => parentTf is null ? localScale : Vector3.Scale(parentTf.lossyScale, localScale);
    public Vector3 up => rotation * Vector3.up;

    public Vector3 position
    {
        // Parents' rotations play no part here, unlike Unity, where a rotated parent also turns
        // its children's world positions.
        get { return parentTf is null ? localPosition : parentTf.position + Vector3.Scale(parentTf.lossyScale, localPosition); }
        set
        {
            Vector3 offset = parentTf is null ? value : value - parentTf.position, scale = parentTf is null ? Vector3.one : parentTf.lossyScale;
            localPosition = new Vector3(Divide(offset.x, scale.x), Divide(offset.y, scale.y), Divide(offset.z, scale.z));
        }
    }

    public Vector3 localEulerAngles
    {
        get { return localEuler; }
        set { localEuler = new Vector3(Quaternion.Wrap(value.x), Quaternion.Wrap(value.y), Quaternion.Wrap(value.z)); }
    }

    /// <summary>
    /// Both this and rotation give the local angles, whereas in Unity they are world values that
    /// include the parents' rotations.
    /// </summary>
    public Vector3 eulerAngles
    {
        get { return localEuler; }
        set { localEulerAngles = value; }
    }

    public Quaternion rotation
    {
        get { return Quaternion.Euler(localEuler); }
        set { localEulerAngles = value.eulerAngles; }
    }

    public void Rotate(Vector3 eulers) => localEulerAngles = localEuler + eulers;

    // Exact for turns about one principal axis, which is all the code does.
    public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) => Rotate(axis.normalized * angle);

    public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
        position += relativeTo == Space.World ? translation : rotation * translation;

    internal Transform Root => parentTf is null ? this : parentTf.Root;

    internal bool Within(Transform other) => ReferenceEquals(this, other) || (parentTf is not null && parentTf.Within(other));

    private static float Divide(float value, float scale) => scale == 0f ? 0f : value / scale;
}
