using UnityEngine;

namespace Com.Velderio.SimpleHostile
{
    public static class MathParabola
    {
        // The point at t (0..1) on the arc from start to end that peaks height above the straight line.
        public static Vector3 Parabola(Vector3 start, Vector3 end, float height, float t)
        {
            float arc = -4 * height * t * t + 4 * height * t;
            Vector3 mid = start + (end - start) * t;
            return new Vector3(mid.x, arc + start.y + (end.y - start.y) * t, mid.z);
        }
    }
}
