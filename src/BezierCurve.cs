using UnityEngine;

/// <summary>
/// Abstract class for 3 and 4 points bezier curves.
/// </summary>
public abstract class BezierCurve : MonoBehaviour
{
    /// <summary>
    /// Points are kept in local space. Subclasses convert them with the object's transform.
    /// </summary>
    [HideInInspector]
    public Vector3[] points;

    /// <summary>
    /// Resets "points" positions
    /// </summary>
    public abstract void Reset();

    /// <summary>
    /// Gives back the world position of a certain point in the curve, 0 < t > 1
    /// </summary>
    public abstract Vector3 GetWorldPoint(float t);

    protected abstract Vector3 GetVelocity(float t);

    /// <summary>
    /// Unit vector. Unity's normalized returns Vector3.zero when the velocity is too small to
    /// normalize.
    /// </summary>
    public Vector3 GetVelocityDir(float t) { return GetVelocity(t).normalized; }

}
