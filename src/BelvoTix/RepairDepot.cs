/**
  * 维修站
  * */

using UnityEngine;

namespace BelvoTix
{
    public class RepairDepot : MonoBehaviour
    {
        /// <summary>
        /// Only one object is tracked. The latest Tank- or Enemy-tagged object to enter replaces
        /// the earlier one, and any such object leaving clears it and hides the particle effect.
        /// </summary>
        GameObject currentObject;
        public GameObject particle;

        float timeCache;
        float TimeInterval = 1.0f;


        void Start()
        {
            timeCache = Time.time;
        }

        // Update is called once per frame
        void Update()
        {
            if (currentObject != null)
            {
                Tank tank = currentObject.GetComponent<Tank>();
                if (tank != null)
                {
                    // Heals 15 life each time more than one second has passed since the last heal
                    // or since Start, clamped at LifeBase. With LifeBase 100 and Life 90, the
                    // result is 105, clamped to 100. timeCache is not reset on entry, so a tank
                    // entering after a long gap is healed on its first frame.
                    if ((Time.time - timeCache) > TimeInterval)
                    {
                        tank.Life += 15;
                        if (tank.Life >= tank.LifeBase)
                        {
                            tank.Life = tank.LifeBase;
                        }
                        timeCache = Time.time;
                    }

                }
            }
        }

        void OnTriggerEnter(Collider collider)
        {
            if (collider.gameObject.tag.Equals("Tank") || collider.gameObject.tag.Equals("Enemy"))
            {
                particle.SetActive(true);
                currentObject = collider.gameObject;
            }
        }

        void OnTriggerExit(Collider collider)
        {
            if (collider.gameObject.tag.Equals("Tank") || collider.gameObject.tag.Equals("Enemy"))
            {
                particle.SetActive(false);
                currentObject = null;
            }
        }
    }
}
