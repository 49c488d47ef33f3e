/*
 * Spins the object around its local axes each frame at rotationVector times rotationSpeed degrees
 * per second.
 */
using UnityEngine;

public class RotationBehaviour : MonoBehaviour
{
    public Vector3 rotationVector;
    public float rotationSpeed = 130;

    void Update()
    {
        transform.Rotate(rotationVector * Time.deltaTime * rotationSpeed, Space.Self);
    }
}
