/// <summary>
/// How a spline keeps the two control points around a joint: Free leaves them alone, Aligned
/// keeps them on one line (each keeps its own distance), Mirrored also keeps the distances equal.
/// </summary>
public enum BezierControlPointMode
{
    Free,
    Aligned,
    Mirrored
}
