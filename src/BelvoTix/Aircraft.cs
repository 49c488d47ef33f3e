/*
 * Flies the object toward endPoint at speed units per second and destroys it there; MoveTowards
 * lands exactly on endPoint, so the equality holds.
 */
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 大逃杀飞机：从出发点飞到endPoint后消失
    /// </summary>
    public class Aircraft : MonoBehaviour
    {
        public Vector3 endPoint;
        public float speed = 7.5f;

        void Update()
        {
            transform.position = Vector3.MoveTowards(transform.position, endPoint, speed * Time.deltaTime);
            if (transform.position == endPoint)
            {
                Destroy(gameObject);
            }
        }
    }
}
