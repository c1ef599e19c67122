/*
 * Rocks the object about z between -ampliRot and ampliRot degrees, resetting rotation each frame.
 */
using UnityEngine;

public class ShipDummyRotation : MonoBehaviour
{
    public float moveRot;
    public float ampliRot;

    void Update()
    {
        transform.localRotation = Quaternion.identity;
        transform.Rotate(0, 0, ampliRot * Mathf.Sin(moveRot * Time.time));
    }
}
