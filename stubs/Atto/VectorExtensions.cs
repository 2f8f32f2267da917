// Stand-in for the Atto library (Atto.VectorExtensions): vectors as "(x,y)" text.
using System.Globalization;
using UnityEngine;

namespace Atto
{
    public static class VectorExtensions
    {
        /// <summary>"(x,y)" with invariant-culture numbers that read back to the same floats, e.g. "(1.5,-2)".</summary>
        public static string Serialize(this Vector2 vector)
        {
            return "(" + vector.x.ToString("R", CultureInfo.InvariantCulture) + ","
                + vector.y.ToString("R", CultureInfo.InvariantCulture) + ")";
        }

        /// <summary>"(x,y)", e.g. "(3,4)".</summary>
        public static string Serialize(this Vector2Int vector)
        {
            return "(" + vector.x.ToString(CultureInfo.InvariantCulture) + ","
                + vector.y.ToString(CultureInfo.InvariantCulture) + ")";
        }
    }
}
