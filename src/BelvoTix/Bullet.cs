/*
 * A shell, or a stationary mine when the object has no Rigidbody, that explodes on its first
 * collision with anything not tagged Bullet. It adds its own gravity each physics step. On impact
 * it removes itself, through RangerNetwork when it has a RangerView, and shows an explosion for
 * two seconds. Only on the client that owns the launcher, it then damages each Unit and kills each
 * TrainingTurret within explosionRange, skipping the launcher.
 */
using RangerNet;
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 炮弹（没有刚体时是原地不动的地雷）：碰到东西就在explosionRange内爆炸
    /// </summary>
    public class Bullet : MonoBehaviour
    {
        //与Tank.RPCFire中MathUtils.GetVelocity所用的重力一致
        public const float GRAVITY = 25f;

        public int power;
        //发射者
        public GameObject parentObj;
        public float explosionRange;
        public GameObject explosionPrefabs;

        private Rigidbody body;
        private bool isExplode;

        void Awake()
        {
            body = GetComponent<Rigidbody>();
        }

        void FixedUpdate()
        {
            if (body != null)
            {
                // Velocity changes by -GRAVITY times the step each physics tick, e.g. by -0.5 per
                // tick at a 0.02 s step.
                body.velocity += new Vector3(0, -GRAVITY, 0) * Time.fixedDeltaTime;
            }
        }

        void OnCollisionEnter(Collision c)
        {
            if (isExplode || c.gameObject.tag == "Bullet")
            {
                return;
            }
            // Set before anything else so a second contact arriving before the object is gone does
            // not explode again.
            isExplode = true;
            //联网的炸弹也要从视图表中移除
            if (GetComponent<RangerView>() != null)
            {
                RangerNetwork.DestoryLocal(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
            Destroy(Instantiate(explosionPrefabs, transform.position, Quaternion.identity), 2f);
            //伤害只由发射者所在的客户端结算，再由TakeDamage同步
            if (parentObj == null || !parentObj.GetComponent<RangerView>().isMine)
            {
                return;
            }
            Unit attacker = parentObj.GetComponent<Unit>();
            // The sphere is centred on the impact point; each collider in it is checked for both a
            // Unit and a TrainingTurret.
            foreach (Collider hit in Physics.OverlapSphere(transform.position, explosionRange))
            {
                if (hit.gameObject == parentObj)
                {
                    continue;
                }
                Unit unit = hit.GetComponent<Unit>();
                if (unit != null)
                {
                    unit.TakeDamage(power, attacker);
                }
                TrainingTurret turret = hit.GetComponent<TrainingTurret>();
                if (turret != null)
                {
                    turret.Dead();
                }
            }
        }
    }
}
