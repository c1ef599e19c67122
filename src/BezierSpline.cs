/*
 * Chains cubic Bezier segments that share endpoints. For n segments, the point array holds 3n+1
 * local-space points and the mode array holds n+1 joint modes. The editing calls move neighbouring
 * handles and then run EnforceMode, so the handle on the far side of a joint obeys that joint's
 * mode. GetPoint and GetVelocity map a global t onto one segment and a local t, evaluate it with
 * Bezier, and convert the result to world space. While looping, the first and last point and mode
 * are kept equal.
 */
using UnityEngine;

/// <summary>
/// Spline made of consecutive cubic bezier curves
/// </summary>
public class BezierSpline : MonoBehaviour
{
    /// <summary>
    /// There is one mode per joint. Point p uses mode (p+1)/3, so a joint shares its mode with the
    /// handles on both sides of it.
    /// </summary>
    [SerializeField]
    private BezierControlPointMode[] _modes;

    [SerializeField]
    private Vector3[] _points;

    [SerializeField]
    private bool _loop;
    public bool Loop
    {
        get
        {
            return _loop;
        }
        set
        {
            _loop = value;
            // Turning looping on copies mode 0 to the last mode and sets point 0 to itself.
            // Through SetControlPoint this snaps the last point onto point 0 and enforces that
            // joint.
            if (value == true)
            {
                _modes[_modes.Length - 1] = _modes[0];
                SetControlPoint(0, _points[0]);
            }
        }
    }

    [SerializeField]
    private bool _twoDimensions;
    public bool TwoDimensions
    {
        get
        {
            return _twoDimensions;
        }
        set
        {
            _twoDimensions = value;
            // Turning 2D on flattens every point's z to Depth2D. Turning it off leaves the points
            // as they are.
            if (value == true)
            {
                SetDepth();
            }
        }
    }

    [SerializeField]
    private float _characterSpeed = 1;
    public float CharacterSpeed
    {
        get
        {
            return _characterSpeed;
        }
        set
        {
            _characterSpeed = value;
        }
    }
    [SerializeField]
    private float _depth2D;

    public float Depth2D
    {
        get
        {
            return _depth2D;
        }
        set
        {
            _depth2D = value;
            // This rewrites every point's z even while TwoDimensions is off.
            SetDepth();
        }
    }
    public int CurveCount
    {
        get
        {
            // Every segment after the first adds three points, so 4 points give 1 curve and 7
            // points give 2.
            return (_points.Length - 1) / 3;
        }
    }

    public int ControlPointCount
    {
        get
        {
            return _points.Length;
        }
    }

    /// <summary>
    /// Sets default values for Points and their modes
    /// </summary>
    public void Reset()
    {
        _points = new Vector3[] {
            new Vector3(-10f, 0f, 0f),
            new Vector3(-10f, 10f, 0f),
            new Vector3(10f, 10f, 0f),
            new Vector3(10f, 0f, 0f)
		};

        _modes = new BezierControlPointMode[] {
            BezierControlPointMode.Free,
            BezierControlPointMode.Free
        };
    }

    /// <summary>
    /// Adds a new bezier curve and sets right modes for the points.
    /// Last point from the previous curve become the starting point for the new one
    /// </summary>
    public void AddCurve()
    {
        //gets last point
        Vector3 point = _points[_points.Length - 1];
        //proceeds to add a new curve
        System.Array.Resize(ref _points, _points.Length + 3);
        // The new points start 1, 2 and 3 units along x from the old end, which makes a straight
        // segment.
        point.x += 1f;
        _points[_points.Length - 3] = point;
        point.x += 1f;
        _points[_points.Length - 2] = point;
        point.x += 1f;
        _points[_points.Length - 1] = point;

        System.Array.Resize(ref _modes, _modes.Length + 1);
        _modes[_modes.Length - 1] = _modes[_modes.Length - 2];
        // The old end point is now an inner joint. Enforcing it sets the new handle after it from
        // the handle before it.
        EnforceMode(_points.Length - 4);

        if (_loop)
        {
            // In a loop the new end is snapped onto point 0 and takes mode 0, and the seam joint
            // is enforced.
            _points[_points.Length - 1] = _points[0];
            _modes[_modes.Length - 1] = _modes[0];
            EnforceMode(0);
        }
    }

    /// <summary>
    /// Removes a curve
    /// </summary>
    public void RemoveCurve()
    {
        // This drops the last three points and the last mode. A single segment of 4 points is
        // never removed.
        if (_points.Length > 4)
        {
            System.Array.Resize(ref _points, _points.Length - 3);
            System.Array.Resize(ref _modes, _modes.Length - 1);
        }
    }

    /// <summary>
    /// Returns the position at index
    /// </summary>
    public Vector3 GetControlPoint(int pointIndex)
    {
        return _points[pointIndex];
    }

    /// <summary>
    /// Set the position at index a new one
    /// </summary>
    public void SetControlPoint(int pointIndex, Vector3 point)
    {
        // Moving a joint (an index that is a multiple of 3) drags both of its handles by the same
        // delta, which keeps the curve's shape around it.
        if (pointIndex % 3 == 0)
        {
            Vector3 delta = point - _points[pointIndex];
            // In a loop, point 0 and the last point are one joint. Moving either one moves both,
            // together with the handles at index 1 and Length-2.
            if (_loop)
            {
                if (pointIndex == 0)
                {
                    _points[1] += delta;
                    _points[_points.Length - 2] += delta;
                    _points[_points.Length - 1] = point;
                }
                else if (pointIndex == _points.Length - 1)
                {
                    _points[0] = point;
                    _points[1] += delta;
                    _points[pointIndex - 1] += delta;
                }
                else
                {
                    _points[pointIndex - 1] += delta;
                    _points[pointIndex + 1] += delta;
                }
            }
            else
            {
                if (pointIndex > 0)
                {
                    _points[pointIndex - 1] += delta;
                }
                if (pointIndex + 1 < _points.Length)
                {
                    _points[pointIndex + 1] += delta;
                }
            }
        }
        _points[pointIndex] = point;
        // This runs after the move, so the handle opposite the one just set follows it. For a
        // joint, the handle after it is adjusted.
        EnforceMode(pointIndex);
    }
    /// <summary>
    /// Returns control point mode at index
    /// </summary>
    public BezierControlPointMode GetControlPointMode(int pointIndex)
    {
        // Handle 1 gives (1+1)/3 = 0, handle 2 gives 1, and joint 3 gives 4/3 = 1.
        return _modes[(pointIndex + 1) / 3];
    }
    /// <summary>
    /// Sets a new mode for the control point
    /// </summary>
    public void SetControlPointMode(int pointIndex, BezierControlPointMode mode)
    {
        int modeIndex = (pointIndex + 1) / 3;
        _modes[modeIndex] = mode;
        if (_loop)
        {
            if (modeIndex == 0)
            {
                _modes[_modes.Length - 1] = mode;
            }
            else if (modeIndex == _modes.Length - 1)
            {
                _modes[0] = mode;
            }
        }
        EnforceMode(pointIndex);
    }
    /// <summary>
    /// Returns a world position from a certain distance "t" through bezier spline
    /// </summary>
    public Vector3 GetPoint(float t)
    {
        int i;
        // A t of 1 or more picks the last segment, starting at Length-4, with local t = 1.
        // Otherwise t is scaled by CurveCount. For example, with 3 segments t = 0.5 becomes 1.5,
        // which is segment 1 starting at point 3 with local t 0.5.
        if (t >= 1f)
        {
            t = 1f;
            i = _points.Length - 4;
        }
        else
        {
            t = Mathf.Clamp01(t) * CurveCount;
            i = (int)t;
            t -= i;
            i *= 3;
        }
        return transform.TransformPoint(Bezier.GetPoint(_points[i], _points[i + 1], _points[i + 2], _points[i + 3], t));
    }

    public Vector3 GetVelocity(float t)
    {
        int i;
        if (t >= 1f)
        {
            t = 1f;
            i = _points.Length - 4;
        }
        else
        {
            t = Mathf.Clamp01(t) * CurveCount;
            i = (int)t;
            t -= i;
            i *= 3;
        }
        return transform.TransformPoint(Bezier.GetFirstDerivative(_points[i], _points[i + 1], _points[i + 2], _points[i + 3], t)) - transform.position;
    }

    public Vector3 GetVelocityDir(float t)
    {
        return GetVelocity(t).normalized;
    }

    /// <summary>
    /// Enforces the rules for the points when a mode other than free is set
    /// </summary>
    private void EnforceMode(int pointIndex)
    {
        int modeIndex = (pointIndex + 1) / 3;
        BezierControlPointMode mode = _modes[modeIndex];
        // Free joints are left alone. An open spline's end joints have no opposite handle to
        // enforce.
        if (mode == BezierControlPointMode.Free || !_loop && (modeIndex == 0 || modeIndex == _modes.Length - 1))
        {
            return;
        }
        int middleIndex = modeIndex * 3;
        int fixedIndex, enforcedIndex;
        // The handle on the edited side stays fixed and the other one is rewritten. Editing the
        // joint itself counts as editing the handle before it.
        if (pointIndex <= middleIndex)
        {
            fixedIndex = middleIndex - 1;
            if (fixedIndex < 0)
            {
                // In a loop the index wraps across the seam. Before joint 0 comes point Length-2,
                // and after the last joint comes point 1.
                fixedIndex = _points.Length - 2;
            }
            enforcedIndex = middleIndex + 1;
            if (enforcedIndex >= _points.Length)
            {
                enforcedIndex = 1;
            }
        }
        else
        {
            fixedIndex = middleIndex + 1;
            if (fixedIndex >= _points.Length)
            {
                fixedIndex = 1;
            }
            enforcedIndex = middleIndex - 1;
            if (enforcedIndex < 0)
            {
                enforcedIndex = _points.Length - 2;
            }
        }

        Vector3 middle = _points[middleIndex];
        Vector3 enforcedTangent = Vector3.zero;
        if (mode == BezierControlPointMode.Mirrored)
        {
            enforcedTangent = middle - _points[fixedIndex];
        }
        else if (mode == BezierControlPointMode.Aligned)
        {
            enforcedTangent = middle - _points[fixedIndex];
            // Aligned keeps the enforced handle's length but points it directly away from the
            // fixed handle. For example, with the joint at the origin and the fixed handle at
            // (-2,0,0), an enforced handle 5 away moves to (5,0,0).
            enforcedTangent = enforcedTangent.normalized * Vector3.Distance(middle, _points[enforcedIndex]);
        }

        _points[enforcedIndex] = middle + enforcedTangent;
    }
    private void SetDepth()
    {
        for (int i = 0; i < _points.Length; i++)
        {
            _points[i].z = _depth2D;
        }
    }
}
