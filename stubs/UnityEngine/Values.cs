// Stand-in for Unity's value types, math helpers, enums and inspector attributes.
using System;
using System.Globalization;
using System.Linq;

namespace UnityEngine;

public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public Vector3(float x, float y) : this(x, y, 0f)
    {
    }

    public static Vector3 zero => new Vector3(0f, 0f, 0f);
    public static Vector3 one => new Vector3(1f, 1f, 1f);
    public static Vector3 up => new Vector3(0f, 1f, 0f);

    public float sqrMagnitude => x * x + y * y + z * z;
    public float magnitude => (float)Math.Sqrt(sqrMagnitude);

    public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

    // Unity compares vectors approximately.
    public static bool operator ==(Vector3 a, Vector3 b) => (a - b).sqrMagnitude < 9.99999944E-11f;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public override bool Equals(object other) => other is Vector3 v && x == v.x && y == v.y && z == v.z;
    public override int GetHashCode() => HashCode.Combine(x, y, z);

    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        t = Mathf.Clamp01(t);
        return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
    {
        Vector3 gap = target - current;
        float distance = gap.magnitude;
        if (distance <= maxDistanceDelta || distance == 0f)
        {
            return target;
        }
        return current + gap / distance * maxDistanceDelta;
    }

    public override string ToString() => ToString("F1");

    public string ToString(string format) => string.Format(CultureInfo.InvariantCulture,
        "({0}, {1}, {2})", x.ToString(format, CultureInfo.InvariantCulture), y.ToString(format, CultureInfo.InvariantCulture), z.ToString(format, CultureInfo.InvariantCulture));
}

// Holds Euler angles (degrees); turning a vector applies z, then x, then y, as Unity does.
public struct Quaternion
{
    /// <summary>
    /// Only Euler angles are kept. Unlike Unity's Quaternion, this stub has no x, y, z, w
    /// components, and eulerAngles returns the angles as they were set, each wrapped into [0, 360),
    /// where Unity may return a different but equivalent set.
    /// </summary>
    private Vector3 angles;

    public Vector3 eulerAngles
    {
        get { return new Vector3(Wrap(angles.x), Wrap(angles.y), Wrap(angles.z)); }
        set { angles = value; }
    }


    public static Quaternion Euler(float x, float y, float z) => Euler(new Vector3(x, y, z));
    public static Quaternion Euler(Vector3 euler) => new Quaternion { angles = euler };

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        double a = q.angles.x * Math.PI / 180, b = q.angles.y * Math.PI / 180, c = q.angles.z * Math.PI / 180;
        double x = v.x * Math.Cos(c) - v.y * Math.Sin(c), y = v.x * Math.Sin(c) + v.y * Math.Cos(c), z = v.z;
        double y2 = y * Math.Cos(a) - z * Math.Sin(a), z2 = y * Math.Sin(a) + z * Math.Cos(a);
        double x3 = x * Math.Cos(b) + z2 * Math.Sin(b), z3 = -x * Math.Sin(b) + z2 * Math.Cos(b);
        return new Vector3((float)x3, (float)y2, (float)z3);
    }

    public override string ToString() => eulerAngles.ToString();

    internal static float Wrap(float angle)
    {
        angle %= 360f;
        if (angle < 0f)
        {
            angle += 360f;
        }
        return angle >= 360f ? 0f : angle;
    }
}

public struct Color
{
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public Color(float r, float g, float b) : this(r, g, b, 1f)
    {
    }

    public static Color white => new Color(1f, 1f, 1f, 1f);
    public static Color black => new Color(0f, 0f, 0f, 1f);

    public static Color Lerp(Color x, Color y, float t)
    {
        t = Mathf.Clamp01(t);
        return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
    }
}

public struct Color32
{
    public byte r;
    public byte g;
    public byte b;
    public byte a;

    public Color32(byte r, byte g, byte b, byte a)
    {
        this.r = r;
        this.g = g;
        this.b = b;
        this.a = a;
    }

    public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
    public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

    // Each channel is truncated, so a small step towards a lower value still drops it by one.
    public static Color32 Lerp(Color32 x, Color32 y, float t)
    {
        t = Mathf.Clamp01(t);
        return new Color32((byte)(x.r + (y.r - x.r) * t), (byte)(x.g + (y.g - x.g) * t),
            (byte)(x.b + (y.b - x.b) * t), (byte)(x.a + (y.a - x.a) * t));
    }

    private static byte ToByte(float channel) => (byte)Math.Round(Mathf.Clamp01(channel) * 255f);
}

public struct Rect(float x, float y, float width, float height)
{
    public float x = x;
    public float y = y;
    public float width = width;
    public float height = height;
}

public struct Ray
{
    public Vector3 origin;
    public Vector3 direction;

    public Ray(Vector3 origin, Vector3 direction)
    {
        this.origin = origin;
        this.direction = direction.normalized;
    }

    public Vector3 GetPoint(float distance) => origin + direction * distance;
}

public struct RaycastHit
{
    public Vector3 point;
    public float distance;
    public Collider collider;

    public Transform transform => collider == null ? null : collider.transform;
}

public struct Touch
{
    /// <summary>
    /// This is a Vector3 here, where Unity's Touch.position is a Vector2.
    /// </summary>
    public Vector3 position;
    public TouchPhase phase;
    public int tapCount;
}

public static class Mathf
{
    public static float Abs(float f) => Math.Abs(f);
    public static int Abs(int value) => Math.Abs(value);
    public static float Max(float a, float b) => a > b ? a : b;
    public static float Min(float a, float b) => a < b ? a : b;
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static float Clamp01(float value) => Clamp(value, 0f, 1f);
    public static float Repeat(float t, float length) => Clamp(t - (float)Math.Floor(t / length) * length, 0f, length);

    public static float Max(params float[] values) => values.Length == 0 ? 0f : values.Max();
}

// Seeded, so runs repeat; Player.Reset seeds it again.
public static class Random
{
    /// <summary>
    /// The fixed seed of 0 gives every run the same sequence, unlike Unity, which seeds its
    /// generator from an arbitrary value such as the clock.
    /// </summary>
    private static System.Random source = new System.Random(0);

    public static int Range(int min, int max) => max <= min ? min : source.Next(min, max);
    public static float Range(float min, float max) => min + (float)source.NextDouble() * (max - min);

    internal static void Seed(int seed) => source = new System.Random(seed);
}

public enum Space { World, Self }

public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

public enum KeyCode
{
    None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
    Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
    Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
    UpArrow = 273, DownArrow, RightArrow, LeftArrow
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class HideInInspector : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class TooltipAttribute : Attribute
{
    /// <summary>
    /// The tooltip is dropped, unlike Unity's TooltipAttribute, which keeps it in its tooltip
    /// field.
    /// </summary>
    public TooltipAttribute(string tooltip)
    {
    }
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class RangeAttribute : Attribute
{
    /// <summary>
    /// min and max are dropped, unlike Unity's RangeAttribute, which keeps them in public min and
    /// max fields.
    /// </summary>
    public RangeAttribute(float min, float max)
    {
    }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute
{
    public readonly Type[] types;

    public RequireComponent(Type requiredComponent, Type requiredComponent2 = null)
    {
        types = new[] { requiredComponent, requiredComponent2 };
    }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ExecuteInEditMode : Attribute
{
}

[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
public sealed class ContextMenu : Attribute
{
    /// <summary>
    /// The item name is dropped, unlike Unity's ContextMenu, which keeps it as the menu entry's
    /// name.
    /// </summary>
    public ContextMenu(string itemName)
    {
    }
}
