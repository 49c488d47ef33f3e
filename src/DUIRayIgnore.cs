/*
 * Returning false makes UI raycasts always miss this element, so input passes through it.
 */
using UnityEngine;

public class DUIRayIgnore : MonoBehaviour ,ICanvasRaycastFilter
{
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return false;
    }
}
