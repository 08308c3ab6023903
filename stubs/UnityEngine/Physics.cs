// Stand-in for Unity's engine: colliders, bodies, layers and casts. It detects no collisions and simulates no motion:
// the host declares contacts (Physics.Touch, Physics.Leave) and a body moves only where a script or the host moves it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine;

public class Collider : Component
{
    public bool isTrigger;
}

public class Rigidbody : Component
{
    public Vector3 velocity;
    public Vector3 angularVelocity;
    public Vector3 centerOfMass;
    public bool useGravity = true;

    /// <summary>
    /// Velocity changes at once, as for a mass of 1, unlike Unity, which divides by mass and
    /// applies the force in the next physics step.
    /// </summary>
    public void AddForce(Vector3 force) => velocity += force * Time.fixedDeltaTime;

    public void AddRelativeForce(Vector3 force) => AddForce(transform.rotation * force);
}

public struct ContactPoint
{
    public Vector3 normal;
}

public class Collision
{
    public GameObject gameObject;
    public ContactPoint[] contacts;
}

public struct RaycastHit
{
    public float distance;
    public Collider collider;
}

public struct LayerMask
{
    static readonly List<string> Layers = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.asset"))
        .SkipWhile(l => l.Trim() != "layers:").Skip(1).TakeWhile(l => l.TrimStart().StartsWith("-")).Select(l => l.Trim().TrimStart('-').Trim()).ToList();

    public int value;

    public static int NameToLayer(string layerName) => Layers.IndexOf(layerName);

    public static implicit operator int(LayerMask mask) => mask.value;

    public static implicit operator LayerMask(int value) => new LayerMask { value = value };
}

public static class Physics
{
    class Contact
    {
        public GameObject A, B;
        public Vector3 Normal;
        public bool Entered, Ended;
    }

    static readonly List<Contact> Contacts = new List<Contact>();

    public static void Touch(GameObject a, GameObject b, Vector3 normal) => Contacts.Add(new Contact { A = a, B = b, Normal = normal });

    public static void Leave(GameObject a, GameObject b) => Contacts.Find(c => c.A == a && c.B == b).Ended = true;

    internal static void Clear() => Contacts.RemoveAll(c => c.A.Destroyed || c.B.Destroyed);

    internal static void Step()
    {
        foreach (var c in Contacts.ToList())
        {
            bool trigger = c.A.GetComponent<Collider>().isTrigger || c.B.GetComponent<Collider>().isTrigger;
            string message = (trigger ? "OnTrigger" : "OnCollision") + (c.Ended ? "Exit" : c.Entered ? "Stay" : "Enter");
            c.Entered = true;
            if (c.Ended)
            {
                Contacts.Remove(c);
            }
            Engine.Send(c.A, message, trigger ? c.B.GetComponent<Collider>() : new Collision { gameObject = c.B, contacts = new[] { new ContactPoint { normal = c.Normal } } });
            Engine.Send(c.B, message, trigger ? c.A.GetComponent<Collider>() : new Collision { gameObject = c.A, contacts = new[] { new ContactPoint { normal = -c.Normal } } });
        }
    }

    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
        return Cast(origin, Vector3.zero, direction, out hitInfo, maxDistance, layerMask);
    }

    public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
        // The sphere becomes a box of half-size radius, so it hits at corners that a sphere cast
        // in Unity misses.
        return Cast(origin, Vector3.one * radius, direction, out hitInfo, maxDistance, layerMask);
    }

    public static bool BoxCast(Vector3 center, Vector3 halfExtents, Vector3 direction, out RaycastHit hitInfo, Quaternion orientation, float maxDistance, int layerMask)
    {
        // Orientation is ignored here, unlike Unity, where it turns the box.
        return Cast(center, halfExtents, direction, out hitInfo, maxDistance, layerMask);
    }

    static bool Cast(Vector3 origin, Vector3 grow, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
    {
        hit = default;
        var d = direction.normalized;
        foreach (var c in Object.FindObjectsOfType<Collider>().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
        {
            var half = c.transform.lossyScale / 2 + grow;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float a = (c.transform.position[i] - half[i] - origin[i]) / d[i], b = (c.transform.position[i] + half[i] - origin[i]) / d[i];
                near = MathF.Max(near, MathF.Min(a, b));
                far = MathF.Min(far, MathF.Max(a, b));
            }
            if (near > 0 && near <= far && near <= maxDistance && (hit.collider == null || near < hit.distance))
            {
                hit = new RaycastHit { distance = near, collider = c };
            }
        }
        return hit.collider != null;
    }
}
