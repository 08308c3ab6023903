// Stand-in for Unity's engine: objects, components and transforms, only what the game's scripts and the host call.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine;

public class Object
{
    internal bool Destroyed;

    public virtual string name { get; set; }

    public static bool operator !(Object obj) => obj is null || obj.Destroyed;

    public static void Destroy(GameObject obj) => Engine.Destroying.Add(obj);

    public static void DontDestroyOnLoad(GameObject target) => target.Kept = true;

    public static T FindObjectOfType<T>() where T : Component => FindObjectsOfType<T>().FirstOrDefault();

    public static T[] FindObjectsOfType<T>() where T : Component
    {
        return Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components.OfType<T>()).ToArray();
    }

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var copy = Copy(original, null);
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        return copy;
    }

    static GameObject Copy(GameObject original, Transform parent)
    {
        var copy = new GameObject(original.name) { layer = original.layer, activeSelf = original.activeSelf };
        copy.Components = original.Components.Select(c => c.Clone(copy)).ToList();
        copy.transform = copy.GetComponent<Transform>();
        copy.transform.Children = new List<Transform>();
        copy.transform.Parent = parent;
        parent?.Children.Add(copy.transform);
        foreach (var child in original.transform.Children)
        {
            Copy(child.gameObject, copy.transform);
        }
        return copy;
    }
}

public class GameObject : Object
{
    public int layer;
    public bool activeSelf = true;
    public Transform transform;
    internal bool Kept;
    internal List<Component> Components = new List<Component>();

    public GameObject(string name = "New Game Object")
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.Objects.Add(this);
    }

    public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

    public void SetActive(bool value) => activeSelf = value;

    public T AddComponent<T>() where T : Component, new()
    {
        var component = new T { gameObject = this };
        Components.Add(component);
        return component;
    }

    public T GetComponent<T>() where T : Component => Components.OfType<T>().FirstOrDefault();

    public static GameObject Find(string name) => Engine.Objects.FirstOrDefault(o => o.activeInHierarchy && o.name == name);

    internal IEnumerable<GameObject> Tree() => transform.Children.SelectMany(t => t.gameObject.Tree()).Prepend(this);
}

public class Component : Object
{
    public GameObject gameObject;

    public override string name { get => gameObject.name; set => gameObject.name = value; }

    public Transform transform => gameObject.transform;

    public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

    public T GetComponentInChildren<T>() where T : Component
    {
        // Searches inactive children too, unlike Unity, whose default returns only components on
        // active objects.
        return gameObject.Tree().Select(o => o.GetComponent<T>()).FirstOrDefault(c => c != null);
    }

    internal Component Clone(GameObject owner)
    {
        // A shallow copy: arrays and references to objects in the original hierarchy still point
        // at the originals, unlike Unity's Instantiate, which redirects them to the copies.
        var clone = (Component)MemberwiseClone();
        clone.gameObject = owner;
        if (clone is MonoBehaviour behaviour)
        {
            behaviour.Started = false;
        }
        return clone;
    }
}

public class MonoBehaviour : Component
{
    internal bool Started;

    public void Invoke(string methodName, float time) => Engine.Invokes.Add((this, methodName, Time.time + time));
}

public class Transform : Component
{
    internal Transform Parent;
    internal List<Transform> Children = new List<Transform>();
    internal Quaternion LocalRotation = Quaternion.identity;
    public Vector3 localPosition;
    public Vector3 localScale = Vector3.one;

    public Vector3 lossyScale => Parent == null ? localScale : Vector3.Scale(Parent.lossyScale, localScale);

    public Vector3 position
    {
        get => Parent == null ? localPosition : Parent.position + Parent.rotation * Vector3.Scale(Parent.lossyScale, localPosition);
        set => localPosition = Parent == null ? value : Parent.InverseTransformPoint(value);
    }

    public Quaternion rotation
    {
        get => Parent == null ? LocalRotation : Parent.rotation * LocalRotation;
        set => LocalRotation = Parent == null ? value : Quaternion.Inverse(Parent.rotation) * value;
    }

    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

    public Transform parent { get => Parent; set => SetParent(value); }

    public Vector3 up => rotation * Vector3.up;

    public Vector3 forward => rotation * new Vector3(0, 0, 1);

    public Vector3 right => rotation * new Vector3(1, 0, 0);

    public void SetParent(Transform p)
    {
        var (worldPosition, worldRotation, worldScale) = (position, rotation, lossyScale);
        Parent?.Children.Remove(this);
        Parent = p;
        p?.Children.Add(this);
        localScale = p == null ? worldScale : Divide(worldScale, p.lossyScale);
        position = worldPosition;
        rotation = worldRotation;
    }

    public void Rotate(float xAngle, float yAngle, float zAngle) => rotation = rotation * Quaternion.Euler(xAngle, yAngle, zAngle);

    public void Translate(float x, float y, float z) => position += rotation * new Vector3(x, y, z);

    public void RotateAround(Vector3 point, Vector3 axis, float angle)
    {
        var turn = Quaternion.AngleAxis(angle, axis);
        position = point + turn * (position - point);
        rotation = turn * rotation;
    }

    public void LookAt(Vector3 worldPosition)
    {
        var d = worldPosition - position;
        rotation = Quaternion.Euler(-System.MathF.Asin(d.y / d.magnitude) * Mathf.Rad2Deg, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
    }

    public Vector3 InverseTransformPoint(Vector3 point) => Divide(Quaternion.Inverse(rotation) * (point - position), lossyScale);

    static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
}
