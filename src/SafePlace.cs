using UnityEngine;

public class SafePlace : MonoBehaviour
{
    public LineRenderer LR;

    [System.NonSerialized]
    public float r;

    [System.NonSerialized]
    private int n = 36;

    void Start()
    {
        if (r == 0)
            r = 120;
        LR = GetComponent<LineRenderer>();
        LR.SetVertexCount(n + 1);

        for (int i = 0; i < n + 1; i++)
        {
            float x = Mathf.Sin(360f * i / n * Mathf.Deg2Rad) * r;
            float z = Mathf.Cos(360f * i / n * Mathf.Deg2Rad) * r;
            LR.SetPosition(i, new Vector3(transform.position.x + x, 0.1f, transform.position.z + z));
        }
    }
}
