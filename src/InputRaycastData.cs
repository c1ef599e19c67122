using UnityEngine;

//*************
//** CLASS ****
//*************
public class InputRaycastData
{

    //**************
    //**** ENUM ****
    //**************
    public enum InputType
    {
        /// <summary>
        /// Set from TouchPhase.Began.
        /// </summary>
        Tap,            //Was tapping over the object
        Swipe,          //Was swiping over the object (with finger moved)
        /// <summary>
        /// Also returned for small moves after a stationary phase.
        /// </summary>
        TapAndHold,     //Was holding a finger stationary over the object
    }

    //**************
    //* ATTRIBUTES *
    //**************
    private GameObject _object;
    private Vector3 _tapPosition;
    private InputType _type;
    private int _fingerId;
    
    //**************
    //*** METHODS **
    //**************

	public InputRaycastData() { }

    /// <summary>
    /// A fingerId of -1 means the data did not come from a specific touch.
    /// </summary>
    public InputRaycastData(GameObject obj, Vector3 tapPosition, InputType type, int fingerId = -1)
    {
        this.SetData(obj, tapPosition, type, fingerId);

    }//end InputRaycastData
    
    /// <summary>
    /// Returns itself, so a pooled instance can be refilled and passed on in one expression.
    /// </summary>
    public InputRaycastData SetData(GameObject obj, Vector3 tapPosition, InputType type, int fingerId = -1)
    {
        this._object = obj;
        this._tapPosition = tapPosition;
        this._type = type;
        this._fingerId = fingerId;
        return this;
    } //end SetData
    
    //**************
    //** GETS *****
    //**************
    public GameObject Object
    {
        get { return this._object; }
    }

    public Vector3 TapPosition
    {
        get { return this._tapPosition; }
    }

    public InputType Type
    {
        get { return this._type; }
    }
    
    public int FingerId
    {
        get { return this._fingerId; }
    }
}
