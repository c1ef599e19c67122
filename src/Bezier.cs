/*
 * Evaluates quadratic and cubic Bezier curves and their first derivatives in Bernstein form from
 * three or four control points. Both point evaluators and the cubic derivative clamp t to [0,1].
 * The quadratic derivative uses t as given.
 */
using UnityEngine;

/// <summary>
/// Asset for bezier calculation and getting some properties.
/// </summary>
public static class Bezier
{
    public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        t = Mathf.Clamp01(t);
        float omt = 1f - t;
        // The weights (1-t)², 2(1-t)t and t² sum to 1. At t = 0.5 they are 0.25, 0.5 and 0.25.
        return omt * omt * p0 + 2f * omt * t * p1 + t * t * p2;
    }

    public static Vector3 GetPoint(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float omt = 1f - t;
        return
        omt * omt * omt * p0 + 3f * omt * omt * t * p1 +
        3f * omt * t * t * p2 + t * t * t * p3;
    }

    public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, float t)
    {
        return 2f * (1f - t) * (p1 - p0) + 2f * t * (p2 - p1);
    }

    public static Vector3 GetFirstDerivative(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        t = Mathf.Clamp01(t);
        float omt = 1f - t;
        return
        3f * omt * omt * (p1 - p0) +
        6f * omt * t * (p2 - p1) +
        3f * t * t * (p3 - p2);
    }
}
