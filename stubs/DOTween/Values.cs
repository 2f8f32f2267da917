// Stand-in for DOTween (DG.Tweening): value arithmetic for the tweeners (internal helper).
using System;
using UnityEngine;

namespace DG.Tweening
{
    internal static class Values
    {
        internal static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        internal static Color Lerp(Color a, Color b, float t) { return a + (b - a) * t; }

        internal static float Add(float a, float b) { return a + b; }
        internal static Vector2 Add(Vector2 a, Vector2 b) { return a + b; }
        internal static Vector3 Add(Vector3 a, Vector3 b) { return a + b; }
        internal static Color Add(Color a, Color b) { return a + b; }

        /// <summary>Euler angles that turn each axis the shortest way (RotateMode.Fast).</summary>
        internal static Vector3 LerpAngles(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(
                a.x + DeltaAngle(a.x, b.x) * t,
                a.y + DeltaAngle(a.y, b.y) * t,
                a.z + DeltaAngle(a.z, b.z) * t);
        }

        /// <summary>The turn from a to b, in -180..180 degrees.</summary>
        private static float DeltaAngle(float a, float b)
        {
            float delta = (b - a) % 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }

        /// <summary>
        /// A punch: the value swings toward start + punch and back, vibrato times, fading out to
        /// the start value at the end; elasticity (0..1) scales the swings past the start.
        /// </summary>
        internal static Func<Vector3, Vector3, float, Vector3> Punch(int vibrato, float elasticity)
        {
            int swings = Math.Max(1, vibrato);
            float elastic = Mathf.Clamp01(elasticity);
            return (start, punch, t) =>
            {
                float wave = (float)Math.Sin(2.0 * Math.PI * swings * t) * (1f - t);
                if (wave < 0f)
                {
                    wave *= elastic;
                }
                return start + punch * wave;
            };
        }
    }
}
