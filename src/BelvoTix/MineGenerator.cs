using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 地雷发射器
    /// </summary>
    public class MineGenerator : MonoBehaviour
    {
        public float GeneratorInterval;
        public int MineDamage;
    }
}
