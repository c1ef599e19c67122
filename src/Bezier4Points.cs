/*
 * A cubic Bezier component with four local-space control points. Reset lays them out as an arch
 * from (-10,0,0) to (10,0,0).
 */
using UnityEngine;

[ExecuteInEditMode]
public class Bezier4Points : BezierCurve
{
    public override void Reset()
    {
        points = new Vector3[] {
            new Vector3(-10f, 0f, 0f),
            new Vector3(-10f, 10f, 0f),
            new Vector3(10f, 10f, 0f),
            new Vector3(10f, 0f, 0f)
		};
    }

    public override Vector3 GetWorldPoint(float t)
    {
        return transform.TransformPoint(Bezier.GetPoint(points[0], points[1], points[2], points[3], t));
    }

    protected override Vector3 GetVelocity(float t)
    {
        // Subtracting transform.position undoes the translation that TransformPoint adds, so the
        // derivative is only rotated and scaled.
        return transform.TransformPoint(Bezier.GetFirstDerivative(points[0], points[1], points[2], points[3], t)) - transform.position;
    }
}
