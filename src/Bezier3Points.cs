/*
 * A quadratic Bezier component whose three local-space points are placed in the world by the
 * object's transform. Velocity subtracts transform.position, so only rotation and scale act on it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Bezier3Points : BezierCurve
{
    public override void Reset()
    {
        points = new Vector3[] {
            new Vector3(-10f, 0f, 0f),
            new Vector3(0f, 10f, 0f),
            new Vector3(10f, 0f, 0f)
        };
    }

    public override Vector3 GetWorldPoint(float t)
    {
        return transform.TransformPoint(Bezier.GetPoint(points[0], points[1], points[2], t));
    }

    protected override Vector3 GetVelocity(float t)
    {
        return transform.TransformPoint(Bezier.GetFirstDerivative(points[0], points[1], points[2], t)) - transform.position;
    }
}
