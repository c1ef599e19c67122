/*
 * Jitters a transform around its rest position by moving it in straight hops to random x/y targets
 * at a fixed speed. When the accumulated movement time passes the duration, it moves back to rest.
 * Play runs one shake coroutine at a time.
 */
using System;
using System.Collections;
using UnityEngine;

public class ShakeEffect : MonoBehaviour
{  
    [Serializable]
    public class Parameters
    {
        public float MaxHorizontalMovement;

        public float MaxVerticalMovement;

        public float Duration;

        public float Speed;
    }

    private Vector3 _originalPosition;
    private Vector3 _target;
    private float _shakeTime;
    
    private Coroutine _coroutine;

    private const float DistanceThreshold = 0.01f;

    private void Awake()
    {
        // The local position captured on Awake is the rest point, and every random target and the
        // final return are measured from it.
        _originalPosition = transform.localPosition;
        _target = _originalPosition;
    }


    public void Play(Parameters parameters)
    {
        // Stopping the old coroutine means the new shake starts from wherever the transform
        // currently sits.
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }
        _coroutine = StartCoroutine(ShakeCoroutine(parameters));
    }

    private IEnumerator ShakeCoroutine(Parameters parameters)
    {
        _shakeTime = 0;

        while (_shakeTime < parameters.Duration)
        {
            // Only x and y are randomised. Offsets are measured from _originalPosition.
            _target.x = _originalPosition.x + UnityEngine.Random.Range(-parameters.MaxHorizontalMovement, parameters.MaxHorizontalMovement);
            _target.y = _originalPosition.y + UnityEngine.Random.Range(-parameters.MaxVerticalMovement, parameters.MaxVerticalMovement);
            
            // Each hop takes distance divided by speed. For example, 0.5 units at speed 5 takes
            // 0.1 s.
            yield return MovementCoroutine(GetMovementDurationToTarget(parameters.Speed));            
        }

        _target = _originalPosition;
        yield return MovementCoroutine(GetMovementDurationToTarget(parameters.Speed));
        _coroutine = null;
    }

    private IEnumerator MovementCoroutine(float movementDuration)
    {
        Vector3 origin = transform.localPosition;
        float movementTime = 0;
        
        while (movementTime < movementDuration)
        {
            yield return null;
            movementTime += Time.deltaTime;
            // Shake time only grows during hops, and the Duration check runs between hops, so the
            // last hop can finish after Duration.
            _shakeTime += Time.deltaTime;
            transform.localPosition = Vector3.Lerp(origin, _target, movementTime / movementDuration);
        }

        // Snaps to the exact target, because the last lerp step may stop short of it.
        transform.localPosition = _target;
    }

    private float GetMovementDurationToTarget(float speed)
    {
        return Vector3.Distance(_target, transform.localPosition) / speed;
    }
}
