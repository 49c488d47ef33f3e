/*
 * Pulls a battle royale prop toward target at 20 units per second. Within one unit, it adds the
 * prop's DozenCount to the tank, shows the pick-up effect and destroys the prop over the network.
 * Objects without RoyaleProp or without a target are left where they are.
 */
using RangerNet;
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 被磁场吸引的物体，target为吸收它的坦克。大逃杀道具飞向坦克后加入坦克的道具；经验方块由ExperienceCube自己移动
    /// </summary>
    public class PropMoveHandle : MonoBehaviour
    {
        public GameObject target;

        void Update()
        {
            RoyaleProp prop = GetComponent<RoyaleProp>();
            if (prop == null || target == null)
            {
                return;
            }
            transform.position = Vector3.MoveTowards(transform.position, target.transform.position, 20f * Time.deltaTime);
            if (Vector3.Distance(transform.position, target.transform.position) < 1.0f)
            {
                Tank tank = target.GetComponent<Tank>();
                tank.AddRoyaleProp(prop.ID, GameData.getSingleData<RoyalePropData>(prop.ID).DozenCount);
                tank.GetComponent<TankFX>().ShowFX(FX.ItemPick);
                RangerNetwork.Destory(gameObject);
                // The collect sound plays only when this tank is the character of its cb.
                if (tank.cb != null && tank.gameObject == tank.cb.character)
                {
                    tank.playPropCollectSound();
                }
            }
        }
    }
}
