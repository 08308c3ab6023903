// Stand-in for Unity's engine: vectors, quaternions and the math helpers that the game's scripts call.
using System;
using System.Globalization;
using Numerics = System.Numerics;

namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);

    /// <summary>
    /// Any index but 0 or 1 gives z here, unlike Unity, which throws for an index outside 0 to 2.
    /// </summary>
    public float this[int index] => index == 0 ? x : index == 1 ? y : z;
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-5f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
}

public struct Vector2
{
    public float x, y;

    public Vector2(float x, float y)
    {
        this.x = x;
        this.y = y;
    }

    public float magnitude => MathF.Sqrt(x * x + y * y);

    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2})", x, y);
}

public struct Quaternion
{
    Numerics.Quaternion Q;

    Quaternion(Numerics.Quaternion q) => Q = q;

    public static Quaternion identity => new Quaternion(Numerics.Quaternion.Identity);

    public static Quaternion Euler(float x, float y, float z)
    {
        return new Quaternion(Numerics.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad));
    }

    public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        return new Quaternion(Numerics.Quaternion.CreateFromAxisAngle(Numerics.Vector3.Normalize(new Numerics.Vector3(axis.x, axis.y, axis.z)), angle * Mathf.Deg2Rad));
    }

    public static Quaternion Inverse(Quaternion rotation) => new Quaternion(Numerics.Quaternion.Inverse(rotation.Q));

    public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
    {
        float angle = 2 * MathF.Acos(MathF.Min(1, MathF.Abs(Numerics.Quaternion.Dot(from.Q, to.Q)))) * Mathf.Rad2Deg;
        return angle == 0 ? to : new Quaternion(Numerics.Quaternion.Slerp(from.Q, to.Q, MathF.Min(1, maxDegreesDelta / angle)));
    }

    public Vector3 eulerAngles
    {
        get
        {
            Vector3 f = this * new Vector3(0, 0, 1), r = this * new Vector3(1, 0, 0), u = this * Vector3.up;
            bool locked = MathF.Abs(f.y) > 0.9999f;
            return new Vector3(Degrees(MathF.Asin(Math.Clamp(-f.y, -1, 1))), Degrees(locked ? MathF.Atan2(-r.z, r.x) : MathF.Atan2(f.x, f.z)), Degrees(locked ? 0 : MathF.Atan2(r.y, u.y)));
        }
    }

    static float Degrees(float radians) => (radians * Mathf.Rad2Deg % 360 + 360) % 360;

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.Q * b.Q);

    public static Vector3 operator *(Quaternion rotation, Vector3 point)
    {
        var v = Numerics.Vector3.Transform(new Numerics.Vector3(point.x, point.y, point.z), rotation.Q);
        return new Vector3(v.X, v.Y, v.Z);
    }
}

public static class Mathf
{
    public const float Infinity = float.PositiveInfinity;
    public const float Rad2Deg = 180 / MathF.PI;
    public const float Deg2Rad = MathF.PI / 180;

    public static float Abs(float f) => MathF.Abs(f);
    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    /// <summary>
    /// Math.Clamp throws when min exceeds max, unlike Unity's Mathf.Clamp, which returns a bound
    /// without error.
    /// </summary>
    public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
}

public static class Random
{
    /// <summary>
    /// NextDouble stays below 1, so the result never reaches max, unlike Unity, where a float Range
    /// includes max.
    /// </summary>
    public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)System.Random.Shared.NextDouble() * (maxInclusive - minInclusive);
}
