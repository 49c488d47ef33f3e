using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 轰炸区，r为半径
    /// </summary>
    public class BombPlace : MonoBehaviour
    {
        public float r;
    }
}
