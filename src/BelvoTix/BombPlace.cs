/*
 * Draws a circle of radius r around the object once at start: 37 points at 10-degree steps, the
 * last repeating the first to close the ring, all at height 0.1.
 */
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 轰炸区，r为半径，像安全区一样画出圆圈
    /// </summary>
    public class BombPlace : MonoBehaviour
    {
        public float r;

        void Start()
        {
            LineRenderer lr = GetComponent<LineRenderer>();
            lr.SetVertexCount(37);
            for (int i = 0; i <= 36; i++)
            {
                float angle = i * 10 * Mathf.Deg2Rad;
                lr.SetPosition(i, new Vector3(transform.position.x + Mathf.Sin(angle) * r, 0.1f, transform.position.z + Mathf.Cos(angle) * r));
            }
        }
    }
}
