// Stand-in for Unity's value types and helpers: Color, Color32, Mathf, Random, Rect, AnimationCurve, LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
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

        public static Color white => new Color(1, 1, 1, 1);
        public static Color black => new Color(0, 0, 0, 1);
        public static Color red => new Color(1, 0, 0, 1);
        public static Color green => new Color(0, 1, 0, 1);

        // Unity compares colours approximately, as 4-vectors.
        public static bool operator ==(Color lhs, Color rhs)
        {
            float dr = lhs.r - rhs.r, dg = lhs.g - rhs.g, db = lhs.b - rhs.b, da = lhs.a - rhs.a;
            return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
        }

        public static bool operator !=(Color lhs, Color rhs)
        {
            return !(lhs == rhs);
        }

        public override bool Equals(object other)
        {
            return other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
        }

        public override int GetHashCode()
        {
            return (r, g, b, a).GetHashCode();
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

        public static implicit operator Color(Color32 c)
        {
            return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
        }
    }

    public static class Mathf
    {
        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                value = min;
            }
            else if (value > max)
            {
                value = max;
            }
            return value;
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0, 1);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        public static float PingPong(float t, float length)
        {
            t = Clamp(t - (float)Math.Floor(t / (length * 2)) * length * 2, 0, length * 2);
            return length - Math.Abs(t - length);
        }

        // Math.Round rounds halves to even, as Unity does: RoundToInt(2.5f) is 2.
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f);
        }
    }

    // Seeded with 0 at start and on Engine.Clear, so runs repeat; InitState reseeds.
    public static class Random
    {
        static System.Random generator = new System.Random(0);

        static Random()
        {
            Engine.Cleared += () => InitState(0);
        }

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive > minInclusive ? generator.Next(minInclusive, maxExclusive) : minInclusive;
        }

        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
        }

        public static Quaternion rotation
        {
            get
            {
                double u1 = generator.NextDouble(), u2 = generator.NextDouble() * 2 * Math.PI, u3 = generator.NextDouble() * 2 * Math.PI;
                float s1 = (float)Math.Sqrt(1 - u1), s2 = (float)Math.Sqrt(u1);
                return new Quaternion(s1 * (float)Math.Sin(u2), s1 * (float)Math.Cos(u2), s2 * (float)Math.Sin(u3), s2 * (float)Math.Cos(u3));
            }
        }
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float x { get; set; }
        public float y { get; set; }
        public float width { get; set; }
        public float height { get; set; }
    }

    public struct Keyframe
    {
        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }

        public float time { get; set; }
        public float value { get; set; }
    }

    // Evaluates linearly between keys and holds the end values outside them; no keys gives 0.
    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];

        public float Evaluate(float time)
        {
            if (keys.Length == 0)
            {
                return 0;
            }
            if (time <= keys[0].time)
            {
                return keys[0].value;
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= keys[i].time)
                {
                    var from = keys[i - 1];
                    return from.value + (keys[i].value - from.value) * (time - from.time) / (keys[i].time - from.time);
                }
            }
            return keys[keys.Length - 1].value;
        }
    }

    public struct LayerMask
    {
        static readonly Dictionary<string, int> Layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "UI", 5 }, { "CityGrid", 9 }, { "UIGlobal", 13 }, { "CameraHelp", 20 }, { "Board", 28 }
        };

        public static int NameToLayer(string layerName)
        {
            // Only the six names in Layers resolve; any other name gives -1, which Unity returns
            // only for a layer name the project does not define.
            return Layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }
    }
}
