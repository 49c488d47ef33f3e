/*
 * Draws a LineRenderer circle of radius r, default 120, around the object, 0.1 above ground.
 */
using UnityEngine;

public class SafePlace : MonoBehaviour
{
    public LineRenderer LR;

    [System.NonSerialized]
    public float r;

    [System.NonSerialized]
    private int segments = 36;

    void Start()
    {
        if (r == 0)
            r = 120;
        LR = GetComponent<LineRenderer>();
        LR.SetVertexCount(segments + 1);

        // Drawing segments + 1 points makes the last equal the first, closing the loop; i = 9
        // gives 90°, x = r, z = 0.
        for (int i = 0; i < segments + 1; i++)
        {
            float x = Mathf.Sin(360f * i / segments * Mathf.Deg2Rad) * r;
            float z = Mathf.Cos(360f * i / segments * Mathf.Deg2Rad) * r;
            LR.SetPosition(i, new Vector3(transform.position.x + x, 0.1f, transform.position.z + z));
        }
    }
}
