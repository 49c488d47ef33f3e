using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 大逃杀飞机
    /// </summary>
    public class Aircraft : MonoBehaviour
    {
        public Vector3 endPoint;
    }
}
