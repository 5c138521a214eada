// Stand-in for the Unity engine's small types: vectors, colours, maths, random, logging, assets and attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Two floats.
    /// </summary>
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float p_x, float p_y)
        {
            x = p_x;
            y = p_y;
        }

        public override string ToString() => $"({x:0.##}, {y:0.##})";
    }

    /// <summary>
    /// Two ints.
    /// </summary>
    [Serializable]
    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int p_x, int p_y)
        {
            x = p_x;
            y = p_y;
        }

        public static Vector2Int operator *(Vector2Int p_vector, int p_factor) => new(p_vector.x * p_factor, p_vector.y * p_factor);
    }

    /// <summary>
    /// Three floats.
    /// </summary>
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float p_x, float p_y, float p_z)
        {
            x = p_x;
            y = p_y;
            z = p_z;
        }

        public static Vector3 zero => new(0f, 0f, 0f);
        public static Vector3 one => new(1f, 1f, 1f);

        public static Vector3 operator *(Vector3 p_vector, float p_factor) => new(p_vector.x * p_factor, p_vector.y * p_factor, p_vector.z * p_factor);
        public static Vector3 operator +(Vector3 p_a, Vector3 p_b) => new(p_a.x + p_b.x, p_a.y + p_b.y, p_a.z + p_b.z);
        public static Vector3 operator -(Vector3 p_a, Vector3 p_b) => new(p_a.x - p_b.x, p_a.y - p_b.y, p_a.z - p_b.z);

        /// <summary>
        /// Values print with up to two decimals and trailing zeros dropped, unlike Unity, which
        /// prints a fixed number of decimals.
        /// </summary>
        public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
    }

    /// <summary>
    /// A rotation; only identity is used.
    /// </summary>
    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    /// <summary>
    /// An RGBA colour.
    /// </summary>
    [Serializable]
    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float p_r, float p_g, float p_b, float p_a = 1f)
        {
            r = p_r;
            g = p_g;
            b = p_b;
            a = p_a;
        }

        public static Color white => new(1f, 1f, 1f);
        public static Color red => new(1f, 0f, 0f);
        public static Color green => new(0f, 1f, 0f);
        public static Color gray => new(0.5f, 0.5f, 0.5f);

        public bool Equals(Color p_other) => r == p_other.r && g == p_other.g && b == p_other.b && a == p_other.a;
        public override bool Equals(object p_other) => p_other is Color other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
        /// <summary>
        /// Colours compare exactly here, channel by channel, unlike Unity, whose colour equality
        /// allows a tiny tolerance.
        /// </summary>
        public static bool operator ==(Color p_a, Color p_b) => p_a.Equals(p_b);
        public static bool operator !=(Color p_a, Color p_b) => !p_a.Equals(p_b);

        /// <summary>
        /// The three named colours print as plain words here, unlike Unity, which always prints
        /// RGBA with numbers.
        /// </summary>
        public override string ToString() => this == white ? "white" : this == red ? "red" : this == green ? "green" : $"RGBA({r}, {g}, {b}, {a})";
    }

    /// <summary>
    /// Float maths.
    /// </summary>
    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        public static float Min(float p_a, float p_b) => Math.Min(p_a, p_b);
        public static float Max(float p_a, float p_b) => Math.Max(p_a, p_b);
        public static int Clamp(int p_value, int p_min, int p_max) => Math.Max(p_min, Math.Min(p_max, p_value));
        public static float Clamp(float p_value, float p_min, float p_max) => Math.Max(p_min, Math.Min(p_max, p_value));
        public static int RoundToInt(float p_value) => (int)Math.Round(p_value, MidpointRounding.ToEven);
        public static float Cos(float p_value) => (float)Math.Cos(p_value);
        public static float Sin(float p_value) => (float)Math.Sin(p_value);
    }

    /// <summary>
    /// The engine's seedable random source.
    /// </summary>
    public static class Random
    {
        private static System.Random _random = new();

        public static void InitState(int p_seed) => _random = new System.Random(p_seed);

        /// <summary>
        /// This never returns 1, because NextDouble stays below 1, unlike Unity, whose value can
        /// reach 1.
        /// </summary>
        public static float value => (float)_random.NextDouble();

        public static int Range(int p_min, int p_max) => p_max <= p_min ? p_min : _random.Next(p_min, p_max);

        /// <summary>
        /// Built on value, so this never returns the maximum, unlike Unity's float Range, which
        /// includes it.
        /// </summary>
        public static float Range(float p_min, float p_max) => p_min + ((p_max - p_min) * value);
    }

    /// <summary>
    /// Logs to standard error, apart from what the screen shows.
    /// </summary>
    public static class Debug
    {
        public static void Log(object p_message) => Console.Error.WriteLine(p_message);
        public static void LogWarning(object p_message) => Console.Error.WriteLine($"Warning: {p_message}");
        public static void LogError(object p_message) => Console.Error.WriteLine($"Error: {p_message}");
    }

    /// <summary>
    /// A camera; the first live one is the main camera.
    /// </summary>
    public class Camera : Behaviour
    {
        private static readonly List<Camera> _cameras = new();

        /// <summary>
        /// The camera's tag and enabled state are ignored here, unlike Unity, which takes the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => _cameras.FirstOrDefault(x => x != null && x.gameObject._live && x.gameObject.activeInHierarchy);

        internal override void Attach(GameObject p_gameObject)
        {
            base.Attach(p_gameObject);
            _cameras.Add(this);
        }
    }

    /// <summary>
    /// An image asset; only its name matters here.
    /// </summary>
    public class Sprite : Object
    {
        public Sprite(string p_name)
        {
            name = p_name;
        }
    }

    /// <summary>
    /// A data asset.
    /// </summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = typeof(T).Name;
            return asset;
        }
    }

    /// <summary>
    /// One point of a curve.
    /// </summary>
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float p_time, float p_value)
        {
            time = p_time;
            value = p_value;
        }
    }

    /// <summary>
    /// A curve through keys, interpolated linearly and held flat past its ends.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        [SerializeField]
        private Keyframe[] _keys;

        public AnimationCurve() : this(new Keyframe[0])
        {
        }

        public AnimationCurve(params Keyframe[] p_keys)
        {
            _keys = p_keys.OrderBy(x => x.time).ToArray();
        }

        public float Evaluate(float p_time)
        {
            if (_keys.Length == 0)
            {
                return 0f;
            }

            if (p_time <= _keys[0].time)
            {
                return _keys[0].value;
            }

            for (int i = 1; i < _keys.Length; i++)
            {
                if (p_time <= _keys[i].time)
                {
                    Keyframe a = _keys[i - 1];
                    Keyframe b = _keys[i];
                    return a.value + ((b.value - a.value) * (p_time - a.time) / (b.time - a.time));
                }
            }

            return _keys[^1].value;
        }
    }

    /// <summary>
    /// Result of a ray hitting a collider; nothing here reads it.
    /// </summary>
    public struct RaycastHit
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }

    /// <summary>
    /// Sets serialized private fields by name, as the engine's loader does for scenes and assets.
    /// </summary>
    public static class Inspector
    {
        public static T Set<T>(this T p_target, string p_field, object p_value)
        {
            for (Type type = p_target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(p_field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    ?? type.GetField($"<{p_field}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    field.SetValue(p_target, p_value);
                    return p_target;
                }
            }

            throw new MissingFieldException(p_target.GetType().Name, p_field);
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum Gender
    {
        Male,
        Female,
        Unknown
    }
}

namespace UnityEngine.AI
{
    /// <summary>
    /// Path-finding agent; it only needs to be switched off before a teleport.
    /// </summary>
    public class NavMeshAgent : Behaviour
    {
    }
}
