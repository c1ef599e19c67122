/*
 * Drives a builder ally that walks a randomly picked spline path, waits, then boards. The Walking,
 * Waiting and Board states advance once per physics tick through UpdateIA, which BuilderUnits
 * calls. Direction lives in _reversedPath and can be set or flipped at any time, while
 * _pathProgress counts from 0 to 1 either way. Boarding hands the unit to GameBuilderManager
 * through NotifyBoardBuilderAlly.
 */
using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;
using ClashOfClickers.UI;
using UnityEngine;

public class BuilderAlly : BuilderUnits
{
    public enum BuilderAllyState
    {
        Walking,
        Waiting,
        Board
    }

    private BuilderAllyState _state;

    private float _angle;
    private float _secondsToWait;
    private float _secondsWaiting;
    private Vector3 _tempPosition;
    private bool _reversedPath;

    public void MoveForward()
    {
        _reversedPath = false;
    }

    public void MoveBackwards()
    {
        _reversedPath = true;
    }

    /// <summary>
    /// Flips direction but keeps the unit on the same spot: going forward at progress 0.3 samples
    /// the spline at 0.3, and after the flip progress 0.7 is sampled backwards at 1 - 0.7 = 0.3.
    /// </summary>
    public void RevertPath()
    {
        _reversedPath = !_reversedPath;
        _pathProgress = (1f - _pathProgress);
    }
    protected override void OnEnableInit()
    {
        base.OnEnableInit();

        // In any other state the previous path, progress, speed and walking state are left as they
        // were, and _reversedPath is not reset here in any state.
        if (GameBuilderManager.Instance.State == GameBuilderManager.GameBuilderState.Playing ||
            GameBuilderManager.Instance.State == GameBuilderManager.GameBuilderState.GoToPrefight ||
            GameBuilderManager.Instance.State == GameBuilderManager.GameBuilderState.Prefight)
        {
            _angle = 0;
            _secondsWaiting = 0;
            _state = BuilderAllyState.Walking;
            _secondsToWait = 0;

            // Random.Range with int bounds excludes the upper bound, so any valid index can be
            // picked; Villager and Crow types keep their current path.
            if (_type == UnitType.BuilderAllyA)
            {
                _path = BuilderScreenController.ScreenController.PathsBuildingA[UnityEngine.Random.Range(0, BuilderScreenController.ScreenController.PathsBuildingA.Length)];
            }
            else if (_type == UnitType.BuilderAllyB)
            {
                _path = BuilderScreenController.ScreenController.PathsBuildingB[UnityEngine.Random.Range(0, BuilderScreenController.ScreenController.PathsBuildingB.Length)];
            }
            else if (_type == UnitType.BuilderAllyC)
            {
                _path = BuilderScreenController.ScreenController.PathsBuildingC[UnityEngine.Random.Range(0, BuilderScreenController.ScreenController.PathsBuildingC.Length)];
            }

            _pathProgress = 0.0f;
            _unitSpeed = 1f;
        }

    }

    protected void Board()
    {
        _state = BuilderAllyState.Board;
        GameBuilderManager.Instance.NotifyBoardBuilderAlly(this);
    }

    protected void Wait()
    {
        _state = BuilderAllyState.Waiting;
    }

    protected override void UpdateIA()
    {
        // Board is final: a boarded unit does nothing more until it is enabled again in one of the
        // states above.
        if (_state != BuilderAllyState.Board)
        {
            _spriteControl.UpdateLookAt();
            switch (_state)
            {
                case BuilderAllyState.Walking:
                    if (!HasEndedPath())
                    {
                        if (!_reversedPath) { MovePath(true); } else { MovePathBackwards(); }
                    }
                    else
                    {
                        Wait();
                    }
                    break;
                case BuilderAllyState.Waiting:
                    UpdateWait();
                    break;
            }
        }
    }

    private void UpdateWait()
    {
        // Waiting is counted in fixed steps; while it lasts, the bob phase advances 2000 degrees
        // per second and y moves by up to 0.05 each tick.
        _secondsWaiting += Time.fixedDeltaTime;
        if (_secondsWaiting >= _secondsToWait)
        {
            Board();
        }
        else
        {
            _angle += 2000f * Time.deltaTime;
            _tempPosition = _transform.position;
            _tempPosition.y += 0.05f * Mathf.Sin(_angle * Mathf.Deg2Rad);
            _transform.position = _tempPosition;
        }
    }
}
