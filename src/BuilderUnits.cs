/*
 * Base for builder-screen units: OnEnable calls the virtual OnEnableInit and FixedUpdate calls the
 * virtual UpdateIA, so subclasses override both and must call base.OnEnableInit to cache the
 * transform and SpriteControl. Movement helpers either step straight toward _goal or advance
 * _pathProgress along the BezierSpline in _path, which a subclass must assign before using the
 * path helpers.
 */
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using UnityEngine;

public abstract class BuilderUnits : MonoBehaviour
{
    public enum UnitType
    {
        BuilderAllyA,
        BuilderAllyB,
        BuilderAllyC,
        Villager,
        Crow
    }

    [SerializeField]
    protected UnitType _type;

    protected float _unitSpeed;
    protected float _reachDist = 0.2f;
    protected BezierSpline _path;
    protected float _pathProgress;
    protected Vector3 _goal;
    protected SpriteControl _spriteControl;

    protected Transform _transform;

    public UnitType Type
    {
        get
        {
            return _type;
        }
    }

    void OnEnable()
    {
        OnEnableInit();
    }

    void FixedUpdate()
    {

        UpdateIA();

    }

    protected virtual void OnEnableInit()
    {
        _transform = transform;
        _spriteControl = GetComponent<SpriteControl>();
    }

    protected virtual void UpdateIA()
    {

    }

    protected void Move(Vector3 target)
    {
        // When the unit is already at the target, Normalize gives a zero vector and nothing moves.
        transform.Translate(Vector3.Normalize(target - transform.position) * _unitSpeed * Time.fixedDeltaTime);
    }

    protected void MoveToGoal()
    {
        Move(_goal);
    }

    protected bool HasReachedGoal()
    {
        return Vector3.Distance(transform.position, _goal) < _reachDist;
    }

    protected void MovePath(bool depthReorder)
    {
        // Dividing by the spline's velocity at the current parameter keeps world speed steady:
        // with a 0.02 s step, velocity magnitude 4, _unitSpeed 1 and CharacterSpeed 2, progress
        // grows by 0.01.
        _pathProgress += (Time.fixedDeltaTime / _path.GetVelocity(_pathProgress).magnitude) * _unitSpeed * _path.CharacterSpeed;

        if (_pathProgress > 1f)
        {
            _pathProgress = 1f;
        }
        var point = _path.GetPoint(_pathProgress);
        if (depthReorder) { transform.position = PoolManager.Instance.DepthReorder.DoDepthReorder(point); }
        else { transform.position = point; }
    }

    protected void MovePathBackwards()
    {
        // Progress still rises from 0 to 1 but is sampled at 1 - progress, so HasEndedPath serves
        // both directions.
        _pathProgress += (Time.fixedDeltaTime / _path.GetVelocity(1 - _pathProgress).magnitude) * _unitSpeed * _path.CharacterSpeed;

        if (_pathProgress > 1f)
        {
            _pathProgress = 1f;
        }
        Vector3 point = _path.GetPoint(1 - _pathProgress);
        transform.position = PoolManager.Instance.DepthReorder.DoDepthReorder(point);

    }

    protected bool HasEndedPath()
    {
        return _pathProgress >= 1f;
    }
}
