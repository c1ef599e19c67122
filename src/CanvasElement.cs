using UnityEngine;

/// <summary>
/// Forces this game object to be child of the Parent field object.  
/// </summary>
public class CanvasElement : MonoBehaviour
{
    [SerializeField]
    private Transform _canvasParent;

    /// <summary>
    /// Moves the object under _canvasParent each time it is enabled. The world position is kept,
    /// because SetParent keeps it by default.
    /// </summary>
    private void OnEnable()
    {
        this.transform.SetParent(_canvasParent);
    }
}
