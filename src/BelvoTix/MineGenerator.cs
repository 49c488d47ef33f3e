/*
 * Drops a mine on Start, then again each time GeneratorInterval seconds have passed since the last
 * drop. Each mine is a Bullet carrying MineDamage with the parent tank as launcher, so its damage
 * is settled on the owner's client.
 */
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 地雷发射器：挂在坦克下，从创建起每隔GeneratorInterval秒在坦克的位置放一颗地雷
    /// </summary>
    public class MineGenerator : MonoBehaviour
    {
        public float GeneratorInterval;
        public int MineDamage;
        public GameObject minePrefabs;

        private float generatorTime;

        void Start()
        {
            DropMine();
        }

        void Update()
        {
            if (Time.time - generatorTime >= GeneratorInterval)
            {
                DropMine();
            }
        }

        void DropMine()
        {
            generatorTime = Time.time;
            GameObject go = Instantiate(minePrefabs, transform.position, Quaternion.identity);
            Bullet mine = go.GetComponent<Bullet>();
            mine.power = MineDamage;
            mine.parentObj = transform.parent.gameObject;
            // The mine ignores the tank's first child collider, so the tank that drops it does not
            // set it off.
            Physics.IgnoreCollision(go.GetComponent<Collider>(), mine.parentObj.GetComponentInChildren<Collider>(), true);
        }
    }
}
