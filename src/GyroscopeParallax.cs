/*
 * Moves an object in response to gyroscope rotation rate and brings it back once the device is
 * still. Each axis has its own ParallaxSettings, which scale the gyro rate by a curve of how far
 * the object has already moved toward that side's amplitude. Update compares the rate's magnitude
 * with a threshold and either moves the object or, after a delay, starts a coroutine that glides
 * it back to where it was in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GyroscopeParallax : MonoBehaviour
{
    [System.Serializable]
    private class ParallaxSettings
    {
        [SerializeField]
        private float _negativeAmplitude = 0;
        [SerializeField]
        private float _positiveAmplitude = 0;
        [SerializeField]
        private AnimationCurve _movementAllowanceOverDistanceToInitialPosition = null;
        [SerializeField]
        private float _gyroMovementFactor = 0;
        [SerializeField]
        private bool _invertMovement = false;
        
        public float GetMovementOnCurrentFrame(float currentPosition, float initialPosition, float gyroSpeed)
        {
            //Calculate
            float currentDistance = currentPosition - initialPosition;
            // The amplitude is chosen by the sign of the current offset, and zero uses the
            // positive one: offset -0.5 with negative amplitude 2 gives ratio 0.25, and a curve
            // value of 0.8 times rate 1.5 times factor 0.1 moves by 0.12.
            float maximumDistance = currentDistance < 0 ? _negativeAmplitude : _positiveAmplitude;
            float ratioOfDistanceOnCurrentAmplitude = Mathf.Abs(currentDistance) / maximumDistance;
            

            //Cache movement allowance and aply gyroscope movement
            float movementAllowance = _movementAllowanceOverDistanceToInitialPosition.Evaluate(ratioOfDistanceOnCurrentAmplitude);
            movementAllowance *= gyroSpeed * _gyroMovementFactor;
            
            
            //Apply the right receipt
            return _invertMovement ? -movementAllowance : movementAllowance;
        }
    }


    [SerializeField]
    private ParallaxSettings _horizontalSettings = null;

    [SerializeField]
    private ParallaxSettings _verticalSettings = null;

    [SerializeField]
    private bool _invertMovement = false;
    
    [SerializeField]
    private float secondsBeforeStartTransitionToInitialPosition = 0;

    [SerializeField]
    private float _speedTransitionToInitialPosition = 0;

    [SerializeField]
    private float _parallaxSpeedThreshold = 0;

    /// <summary>
    /// Static, so only the first instance to start enables Input.gyro; destroying objects doesn't
    /// reset it.
    /// </summary>
    private static bool _gyroscopeNotEnabled = true;

    private Gyroscope _gyroscope;
    
    private Vector3 _cachedGyroVector;

    private WaitForSeconds _waitTimeBeforeTransitionToInitialPosition;

    private Coroutine _backToInitialPositionBehaviour;

    private Vector3 _initialPosition;

    private Vector3 _movementToInitialPosition;

    private Vector3 _cachedPosition;


    private float _cachedDistance;

    private void Awake()
    {
        // Without a gyroscope the component stays disabled, so Start and Update never run.
        enabled = SystemInfo.supportsGyroscope;
    }

    private void Start()
    {
        // The delay is read once here; later changes to the field don't affect this instance.
        _waitTimeBeforeTransitionToInitialPosition = new WaitForSeconds(secondsBeforeStartTransitionToInitialPosition);

        _initialPosition = transform.position;

        _gyroscope = Input.gyro;
        InitGyroscopeIfNecessary();

    }

    private void Update()
    {
        _cachedGyroVector = _gyroscope.rotationRateUnbiased;

        _cachedPosition = transform.position;

        // Rotation at or above the threshold cancels a pending return; below it, a return starts
        // only if none is running and the object is off its start position.
        if (_cachedGyroVector.magnitude >= _parallaxSpeedThreshold)
        {
            if (_backToInitialPositionBehaviour != null)
            {
                StopCoroutine(_backToInitialPositionBehaviour);
                _backToInitialPositionBehaviour = null;
            }

            ParallaxMovementBehaviour();
        }
        else if (_backToInitialPositionBehaviour == null && _cachedPosition != _initialPosition)
        {
            _backToInitialPositionBehaviour = StartCoroutine(BackToInitialPositionBehaviour());
        }
    }

    private void InitGyroscopeIfNecessary()
    {
        //If the gyroscope is not enabled activate it.
        if (_gyroscopeNotEnabled)
        {
            _gyroscopeNotEnabled = false;
            _gyroscope.enabled = true;
        }
    }

    private void ParallaxMovementBehaviour()
    {
        // Axes are crossed: rotation rate about y moves x, and rotation rate about x moves y.
        _cachedPosition.x += _horizontalSettings.GetMovementOnCurrentFrame(_cachedPosition.x, _initialPosition.x, _cachedGyroVector.y);
        _cachedPosition.y += _verticalSettings.GetMovementOnCurrentFrame(_cachedPosition.y, _initialPosition.y, _cachedGyroVector.x);
        transform.position = _cachedPosition;
    }

    private IEnumerator BackToInitialPositionBehaviour()
    {
        yield return _waitTimeBeforeTransitionToInitialPosition;

        // Measured after the delay from the position last cached by Update; the glide lasts
        // distance over speed, so 1 unit at speed 2 takes 0.5 s.
        Vector3 distance = _initialPosition - _cachedPosition;

        _movementToInitialPosition = distance.normalized * _speedTransitionToInitialPosition;

        for (float duration = distance.magnitude / _speedTransitionToInitialPosition; duration > 0; duration -= Time.deltaTime)
        {
            yield return null;

            transform.position = transform.position + (_movementToInitialPosition * Time.deltaTime);
        }

        // Snapping absorbs any overshoot of the last step, and clearing the handle lets Update
        // start a new return later.
        transform.position = _initialPosition;

        _backToInitialPositionBehaviour = null;
    }
}
