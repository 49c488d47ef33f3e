using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 被磁场吸引的物体，target为吸收它的坦克
    /// </summary>
    public class PropMoveHandle : MonoBehaviour
    {
        public GameObject target;
    }
}
