using TaldeNor.DesignPatterns;
using ClashOfClickers.Managers;

using UnityEngine;

//**************
//*** CLASS ****
//**************
public class InputManager : Singleton<InputManager>
{
    //**************
    //** VARIABLES *
    //**************
    
    private int _lastFrameTaps = 0;             //Number of taps last frame (Tap Input)
    /// <summary>
    /// Taps made from swipe distance in the last frame. These are only added when callers ask for
    /// them.
    /// </summary>
    private int _lastFrameSwipeTaps = 0;        //Number of swipe taps last frame (conversions)
    /// <summary>
    /// Scaled swipe distance not yet turned into a tap. The remainder carries over between frames,
    /// so short swipes still add up.
    /// </summary>
    private float _swipeDistAccum = 0f;         //Accumulate the swipe distance between taps
    
    /// <summary>
    /// Set when a touch was stationary over a hit object. While it is set, small moves still count
    /// as a hold.
    /// </summary>
    private bool _beenInStationaryState = false; //Flag the state				
    private float _deltaStationary = 0f;		//Delta of the individual frames
    /// <summary>
    /// Stored in screen-normalised units (0..1), the same space as _tp.
    /// </summary>
    private Vector2 _lastPosStationary = Vector2.zero;	//vector2 for storing the old position

    /// <summary>
    /// Tag of the object hit most recently, whichever input type hit it. It stays set after the
    /// finger lifts.
    /// </summary>
    private string _zoneTagCache;               //Cache for the zone checking optimizations
    
    //For checking...
    private Vector2 _tp = Vector2.zero;
    
    //Last touch register pos
    /// <summary>
    /// Starts at the sentinel and is set back to it when a touch begins, so a swipe's first move
    /// is not measured from (0,0) or from the end of the previous stroke.
    /// </summary>
    private Vector3 _lastPos = new Vector3(-10000, -10000, -10000);
    /// <summary>
    /// Sentinel meaning "no previous swipe position".
    /// </summary>
    private Vector3 _posNull = new Vector3(-10000, -10000, -10000);

    //**************
    //*** METHODS **
    //**************
    private void Update()
    {
        //Clear the last frame taps
        _lastFrameTaps = 0;
        // Both counters are rebuilt from scratch every frame, so a value only holds for the frame
        // it was computed in.
        _lastFrameSwipeTaps = 0;
        
        //Address all the touches
        for (int i = 0; i < Input.touchCount; i++)
        {
            //Count the number of taps
            if (Input.GetTouch(i).phase == TouchPhase.Began)
            {
                _lastFrameTaps++;
                // A new finger starts a new swipe: its first move is measured from no stale point.
                _lastPos = _posNull;
            }
        }

        //Add the taps to the user's counter
        if (_lastFrameTaps > 0 && UserManager.Instance != null) UserManager.Instance.NumberTaps += 1;

        //Add the swipe data
        _swipeDistAccum += this.GetInputPixelsSwipe() * (2000f / (float)Screen.height);
        
        //Can we convert?
        if (EconomyManager.GlobalParameters.SwipeDistToTap > 0)
        {
            // Swipe pixels are first scaled by 2000/Screen.height, so the same physical swipe
            // counts the same on any resolution. For example, on a 1000px-high screen a 100px
            // swipe adds 200. With SwipeDistToTap = 150 that gives 1 swipe tap, and 50 is left
            // over. The > 0 guard avoids division by zero.
            _lastFrameSwipeTaps += Mathf.FloorToInt(_swipeDistAccum / EconomyManager.GlobalParameters.SwipeDistToTap);
            // Only the part used for whole taps is removed, and the remainder stays for later
            // frames.
            _swipeDistAccum -= Mathf.FloorToInt(_swipeDistAccum / EconomyManager.GlobalParameters.SwipeDistToTap)
                * EconomyManager.GlobalParameters.SwipeDistToTap;
        }

    }
    
    /// <summary>
    /// Check if there was a new input
    /// </summary>
    /// <param name="camera"></param>
    /// <returns></returns>
    public InputRaycastData GetInputRaycast(Camera camera)
    {
        //All the touchs in the screen
        foreach (Touch touch in Input.touches)
        {
            // Returns the first touch whose ray hits a collider, so other touches are ignored in
            // that call. Returns null when nothing hits.
            RaycastHit hit;

            switch (touch.phase)
            {
                //The screen has been touched
                case TouchPhase.Began:

                    //Check if there was any hit...
                    if (Physics.Raycast(camera.ScreenPointToRay(touch.position), out hit))
                    {
                        //Clear de stationary boolean
                        this._beenInStationaryState = false;
                        this._zoneTagCache = hit.collider.gameObject.tag;

                        //Return the data of the tap
                        return new InputRaycastData(hit.collider.gameObject,
                            Input.mousePosition, InputRaycastData.InputType.Tap, touch.fingerId);
                    }

                    break;
                
                //Moving fingers
                case TouchPhase.Moved:

                    //Convert to flat normalized space
                    _tp = touch.position;
                    // Normalising makes the 0.1 hold threshold a fraction of the screen (10%)
                    // rather than pixels.
                    _tp.x /= Screen.width;
                    _tp.y /= Screen.height;

                    //Calculate distance
                    _deltaStationary = Vector2.Distance(_tp, _lastPosStationary);

                    //Check if it has been stationary for too long
                    if (_beenInStationaryState && _deltaStationary < 0.1f)
                    {
                        //Check if there was any hit...
                        if (Physics.Raycast(camera.ScreenPointToRay(touch.position), out hit))
                        {
                            this._zoneTagCache = hit.collider.gameObject.tag;

                            //Return the data of the tap
                            return new InputRaycastData(hit.collider.gameObject,
                                Input.mousePosition, InputRaycastData.InputType.TapAndHold, touch.fingerId);
                        }
                    }
                    else
                    {
                        //Clear de stationary boolean
                        this._beenInStationaryState = false;

                        //Check if there was any hit...
                        if (Physics.Raycast(camera.ScreenPointToRay(touch.position), out hit))
                        {
                            this._zoneTagCache = hit.collider.gameObject.tag;

                            //Return the data of the tap
                            return new InputRaycastData(hit.collider.gameObject,
                                Input.mousePosition, InputRaycastData.InputType.Swipe, touch.fingerId);
                        }
                    }

                    break;

                //The finger is stationary on the screen
                case TouchPhase.Stationary:

                    //Check if there was any hit...
                    if (Physics.Raycast(camera.ScreenPointToRay(touch.position), out hit))
                    {
                        //Mark the stationary flag
                        this._beenInStationaryState = true;
                        //Register the position
                        this._lastPosStationary = touch.position;
                        // Stored in the same normalised space as _tp, so the distance check in
                        // Moved compares like with like.
                        this._lastPosStationary.x /= Screen.width;
                        this._lastPosStationary.y /= Screen.height;

                        this._zoneTagCache = hit.collider.gameObject.tag;

                        //Return the data of the tap
                        return new InputRaycastData(hit.collider.gameObject,
                            Input.mousePosition, InputRaycastData.InputType.TapAndHold, touch.fingerId);
                    }
                    
                    break;

                //The finger has been released of the screen
                case TouchPhase.Ended:

                    //Clear the stationary flag
                    _beenInStationaryState = false;

                    // Lifting a finger ends any hold, so the next Moved touch counts as a swipe.
                    break;
            }
        }

        return null;

    } //end GetInputRaycast
    
    /// <summary>
    /// Return the number of new taps of this frame
    /// </summary>
    public int GetLastFrameTaps(bool addSwipeToTaps)
    {
        // Swipe-converted taps are only included when asked for, so callers can choose to count
        // real touches only.
        return addSwipeToTaps ? (_lastFrameTaps + _lastFrameSwipeTaps) : _lastFrameTaps;
    }
    
    public int GetLastFrameTapsOfZone(string zone, bool addSwipeToTaps)
    {
        // Counts are per frame and not per zone. They are returned in full only when the last hit
        // tag matches, otherwise 0.
        if (_zoneTagCache != null && _zoneTagCache.Equals(zone))
            return this.GetLastFrameTaps(addSwipeToTaps);

        return 0;

    } //GetLastFrameTapsOfZone

    /// <summary>
    /// Called only from tap system for science and culture tapping zone
    /// </summary>
    /// <returns></returns>
    public bool GetInputDown()
    {
        // Only the first touch is checked, so extra fingers never trigger this.
        return Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began;

    }//end GetInputDown

    /// <summary>
    /// Called only from tap system for science and culture tapping zone
    /// </summary>
    /// <returns></returns>
    public bool GetInputUp()
    {
        return Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended;

    }//end GetInputUp

    /// <summary>
    /// Called only from tap system for science and culture tapping zone
    /// </summary>
    /// <returns></returns>
    public Vector2 GetInputPosition()
    {
        // Zero means no touch. That is a real screen position too, so callers cannot tell the two
        // apart from the value alone.
        return Input.touchCount <= 0 ? Vector2.zero : Input.GetTouch(0).position;

    }//end GetInputPosition

    /// <summary>
    /// Returns the distance in pixels between frames for swiping
    /// </summary>
    /// <returns></returns>
    private float GetInputPixelsSwipe()
    {
        // Only the first moving touch is measured each frame, so multi-finger swipes are not added
        // together.
        for (int i = 0; i < Input.touchCount; i++)
            if (Input.GetTouch(i).phase == TouchPhase.Moved)
            {
                // On the first move after the sentinel, the position is only recorded, so no jump
                // is counted from a stale point.
                if (_lastPos == _posNull)
                {
                    _lastPos = Input.GetTouch(i).position;
                    return 0.0f;
                }
                else
                {
                    float length = Vector3.Distance(Input.GetTouch(i).position, _lastPos);
                    _lastPos = Input.GetTouch(i).position;
                    return length;
                }
            }

        return 0.0f;

    } //GetInputPixelsSwipe

}
