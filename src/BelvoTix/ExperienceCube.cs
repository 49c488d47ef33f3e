/*
 * A spinning experience pickup. Once a handle target is set, as Enemy's magnetic sweep does, it
 * moves towards that tank. Within 1 unit it gives experience, plays pickup effects and removes
 * itself from the controller and the network.
 */
using System.Collections.Generic;
using UnityEngine;
using Tanks.Utilities;
using RangerNet;

namespace BelvoTix
{

    public class ExperienceCube : MonoBehaviour
    {
        private ControllerBase cb;
          public GameObject spawnFX;
        public PropMoveHandle handle;

        public int ExperienceValue = 10;

        void Start()
        {
            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();          
        }
        void Update()
        {
            transform.Rotate(0f, Time.deltaTime * 130f, 0f, Space.Self);
            if (handle != null && handle.target != null)
            {
                // Moves 20 units a second towards the claiming tank. When it reaches it, the
                // reward is ExperienceValue times the tank's ExperienceSpeed, truncated. For
                // example, 10 * 1.5 gives 15.
                transform.position = Vector3.MoveTowards(transform.position, handle.target.transform.position, 20f * Time.deltaTime);
                var distance = Vector3.Distance(transform.position, handle.target.transform.position);
                if (distance < 1.0f)
                {                
                    Tank tank = handle.target.gameObject.GetComponent<Tank>();
                    int exp = (int)(this.ExperienceValue * tank.ExperienceSpeed);
                    // Only tanks tagged "Tank" get the experience and score. Other claimants still
                    // consume the cube.
                    if (tank.tag == "Tank")
                    {
                        tank.AddTankExperience(exp);
                        tank.TotalScore += exp;
                    }
                    tank.GetComponent<TankFX>().ShowFX(FX.ItemPick);
                    cb.experienceCubes.Remove(gameObject);
                    RangerNetwork.Destory(gameObject);

                    // The pickup sound plays only when the collector is the local character.
                    if (tank != null && cb != null && tank.gameObject == cb.character)
                    {
                        tank.playPropCollectSound();
                    }
                }
            }
        }

        public void showSpawnFX()
        {
            if (spawnFX != null)
            {
                spawnFX.GetComponent<ParticleSystem>().Play();
            }
        }
    }
}
