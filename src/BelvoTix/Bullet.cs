using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 炮弹
    /// </summary>
    public class Bullet : MonoBehaviour
    {
        public int power;
        //发射者
        public GameObject parentObj;
        public float explosionRange;
    }
}
