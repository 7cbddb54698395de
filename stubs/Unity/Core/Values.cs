// Stand-in for the Unity engine: value types and math (vectors, colours, rects, layer masks, curves, Mathf, Random).
using System;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z = 0)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    /// <summary>A colour with float channels from 0 to 1.</summary>
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1, 1, 1);

        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f);

        public static Color gray => new Color(0.5f, 0.5f, 0.5f);



        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public static implicit operator Color32(Color c) => new Color32(Byte(c.r), Byte(c.g), Byte(c.b), Byte(c.a));

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);

        private static byte Byte(float channel) => (byte)Math.Round(Mathf.Clamp01(channel) * 255);
    }

    /// <summary>A colour with byte channels.</summary>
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
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 min => new Vector2(Math.Min(x, x + width), Math.Min(y, y + height));
    }

    /// <summary>A bit mask of layers.</summary>
    public struct LayerMask
    {
        private int mask;

        public int value
        {
            get => mask;
            set => mask = value;
        }

        public static implicit operator int(LayerMask m) => m.mask;

        public static implicit operator LayerMask(int value) => new LayerMask { mask = value };
    }

    public struct Keyframe
    {
        public float time;
        public float value;
    }

    /// <summary>A curve through its keys, evaluated linearly between them and flat outside.</summary>
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public float Evaluate(float time)
        {
            var sorted = keys.OrderBy(k => k.time).ToArray();
            if (sorted.Length == 0)
            {
                return 0;
            }
            if (time <= sorted[0].time)
            {
                return sorted[0].value;
            }
            for (var i = 1; i < sorted.Length; i++)
            {
                if (time <= sorted[i].time)
                {
                    var from = sorted[i - 1];
                    var span = sorted[i].time - from.time;
                    // Keys are joined by straight lines, unlike Unity, which follows each key's
                    // tangents, so values between keys differ from Unity's curves.
                    return span <= 0 ? sorted[i].value : from.value + (sorted[i].value - from.value) * (time - from.time) / span;
                }
            }
            return sorted[sorted.Length - 1].value;
        }
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;

        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;

        public static float Clamp01(float value) => Clamp(value, 0f, 1f);

        /// <summary>Interpolates with t clamped to [0, 1].</summary>
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float Log10(float f) => (float)Math.Log10(f);
    }

    /// <summary>Seeded, repeatable random numbers.</summary>
    public static class Random
    {
        private static System.Random generator = new System.Random();

        /// <summary>
        /// Seeding gives System.Random's sequence, not Unity's generator, so the same seed yields
        /// other numbers than in Unity.
        /// </summary>
        public static void InitState(int seed) => generator = new System.Random(seed);

        /// <summary>An int from min (inclusive) to max (exclusive); min when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);

        /// <summary>
        /// NextDouble stays below 1, so maxInclusive itself is never returned, unlike Unity, whose
        /// float Range can return the maximum.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);

        internal static void Forget() => generator = new System.Random();
    }
}
