// Stand-in for Unity's Gradient and its keys (engine not available here).
using System;

namespace UnityEngine
{
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time) { this.color = color; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        // Unity's default gradient: opaque white.
        private GradientColorKey[] m_colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        /// <summary>
        /// Write-only here; in Unity, colorKeys can also be read back.
        /// </summary>
        public GradientColorKey[] colorKeys { set { m_colorKeys = Sorted(value, k => k.time); } }

        // Colour and alpha are blended linearly between their own keys, clamped outside them.
        public Color Evaluate(float time)
        {
            Color c = Blend(m_colorKeys, time, k => k.time, k => k.color, Color.Lerp);
            c.a = Blend(m_alphaKeys, time, k => k.time, k => k.alpha, Mathf.Lerp);
            return c;
        }

        private static T[] Sorted<T>(T[] keys, Func<T, float> timeOf)
        {
            T[] sorted = (T[])keys.Clone();
            Array.Sort(sorted, (a, b) => timeOf(a).CompareTo(timeOf(b)));
            return sorted;
        }

        private static V Blend<K, V>(K[] keys, float time, Func<K, float> timeOf, Func<K, V> valueOf, Func<V, V, float, V> lerp)
        {
            if (time <= timeOf(keys[0]))
            {
                return valueOf(keys[0]);
            }
            for (int i = 1; i < keys.Length; i++)
            {
                if (time <= timeOf(keys[i]))
                {
                    float t0 = timeOf(keys[i - 1]);
                    return lerp(valueOf(keys[i - 1]), valueOf(keys[i]), (time - t0) / (timeOf(keys[i]) - t0));
                }
            }
            return valueOf(keys[keys.Length - 1]);
        }
    }
}
