/*
 * Runs one networked tank. It builds the tank's stats from table data, moves and aims it from
 * joystick input, and fires arcing shells. It also collects props and experience, and handles
 * death, respawn and the visuals each game mode needs. Any change other clients must see follows
 * one pattern: the owning client calls the handler with an object[], then sends the same-named RPC
 * to the other clients through rangerView, so every copy runs the same code. Update does the
 * per-frame work (buffs, suppression fire, magnet pickup, Royale landing), and InvokeRepeating
 * drives regeneration and the Royale poison check.
 */
using RangerNet;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Tanks.Effects;
using Tanks.CameraControl;
using Tanks.Utilities;

namespace BelvoTix
{
    public class Tank : Unit
    {
        /// <summary>
        /// Prop ID that counts as shell ammunition. In Royale, CanFire refuses to fire unless
        /// propDic holds at least one of it, and BurstOutProp drops it differently for tanks tagged
        /// Enemy.
        /// </summary>
        public const int SHELL_PROP_ID = 1;
        /// <summary>
        /// Lower bound that FireSuppressionFire puts on each shot distance, so a scattered shot
        /// never lands closer than this.
        /// </summary>
        public const float MIN_DISTANCE = 5;                    //坦克与目标最短射击距离
        [NonSerializedAttribute]
        public const float m_TurnSpeed = 180f;                  // How fast the tank turns in degrees per second. 
        /// <summary>
        /// Elevation RPCFire uses when timeRate is 0. FireSuppressionFire also uses this value as
        /// the radius of its random scatter circle.
        /// </summary>
        public const float MIN_ANGLE = 10.0f;  //抛射的最扁弹道
        /// <summary>
        /// Elevation RPCFire uses when timeRate is 1. It is an instance field rather than a const
        /// because AbilityHandle case 5 lowers it per tank, which narrows the range of arcs.
        /// </summary>
        [NonSerializedAttribute]
        public float MAX_ANGLE = 45.0f;  //抛射的最陡弹道
        public const float KEEP_TIME = 1f;                  //瞄准时，如果没有显示瞄准，则延续时间


        /// <summary>
        /// Supplies the radii and push force used by DoLogicalExplosion, and the shake magnitude
        /// RPCDead passes to the camera.
        /// </summary>
        [SerializeField] protected ExplosionSettings m_ExplosionSettings;  // The tank's explosion prefab
        [NonSerializedAttribute]
        public int m_PhysicsMask;


        //声音
        public AudioSource audioSource;
        public AudioSource propAudioSource;
        public AudioClip moveClip;
        public AudioClip propCollectClip;

        [NonSerializedAttribute]
        public ControllerBase cb;                       //游戏逻辑控制脚本
        /// <summary>
        /// Static, so all tanks share it; the owning tank assigns itself in Start. AddRoyaleProp
        /// and UseProp compare cb.character with it so the prop panel refreshes only for the local
        /// player.
        /// </summary>
        public static GameObject LocalPlayerInstance;
        [NonSerializedAttribute]
        public bool IsDead = false;                     //是否死亡
        /// <summary>
        /// Time of the last shot, written by RPCFire on every copy and read by CanFire to enforce
        /// the fire interval.
        /// </summary>
        private float timeCache = 0;
        [NonSerializedAttribute]
        public bool IsStop = false;                     //撞墙停止移动标志
        [NonSerializedAttribute]
        public Dictionary<int, int> baseAbilityDic = new Dictionary<int, int>();
        public Dictionary<int, int> abilityDic = new Dictionary<int, int>();
        /// <summary>
        /// Keys are added by AddRoyaleProp, counts are capped there at the prop's CarryCount, and
        /// UseProp decrements them one at a time.
        /// </summary>
        public Dictionary<int, int> propDic = new Dictionary<int, int>();                       //可以收集的道具字典(道具ID，数量）
        //子弹
        public GameObject bulletPrefabs;
        //坦克炮的爆炸效果
        public GameObject turrentExplosionPrefabs;
        //坦克的爆炸效果
        public GameObject tankExplosinPrefabs;

        //目标点(BUFF用于瞄准)
        public GameObject targetPrefabs;
        //炮身、盔甲
        public GameObject turrent;
        public GameObject body;
        public GameObject turrentMat;
        public GameObject bodyMat;
        //血条
        public Slider slider;
        //ui画布
        public Canvas uiCanvas;
        //玩家名字
        public Text nicName;
        public Image flagImage;                         //玩家头像图片
        public GameObject expressionPanel;            //坦克头顶上的表情
        //装备点
        public GameObject[] decorationPoints;

        public Text levelText;                          //坦克等级
        public Image levelProgress;                     //坦克等级经验条

        /// <summary>
        /// Holds only the instance most recently created by SetDecoration; Royale landing and death
        /// destroy whatever it points to.
        /// </summary>
        public GameObject m_AttachedDecoration ;        //如果有的话，我们附加的装饰。
        [NonSerializedAttribute]
        public DamageOutlineFlash damageOutlineFlash;   //受伤闪红屏脚本
        public Image movementImage;                         //体力图片
        public UIControllerExtend uce;
        /// <summary>
        /// Stores the last ID passed to SetDecoration, including zero or negative values that spawn
        /// nothing.
        /// </summary>
        public int currentDecorationID;
        public Sprite[] expressionSprites;

        /// <summary>
        /// One-shot flag: the Royale landing branch in Update runs every frame until the tank first
        /// reaches y &lt;= 1, then sets this flag so it never runs again.
        /// </summary>
        public bool isLand = false;

        /// <summary>
        /// Child object created by CreateMineGenerator and removed by DestoryMineGenerator.
        /// </summary>
        private GameObject mineGenerator;               //地雷发射器

        /// <summary>
        /// Shots left in the current burst: Fire loads it from SuppressionCount and
        /// FireSuppressionFire takes one per interval.
        /// </summary>
        private int suppressionCurrentCount;           //当前炮火压制数量
        private float suppressionFireInterval = 0.2f;    //开火间隔
        private float suppressionFireTime;              //上次开火时间
        /// <summary>
        /// Burst aim point at a fixed height of 0.1; each burst shot adds a random offset to it.
        /// </summary>
        private Vector3 suppressionTargetPostion;        //目标点不偏移的位置

        /// <summary>
        /// Caches the damage flash, UI and controller components that Start, the RPC handlers and
        /// the ability methods read later.
        /// </summary>
        void Awake()
        {
            damageOutlineFlash = gameObject.GetComponent<DamageOutlineFlash>();
            uce = GameObject.Find("UI").GetComponent<UIControllerExtend>();
            // The lookup is guarded, so in a scene without a Controller object cb stays null.
            if (GameObject.Find("Controller"))
            {
                cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
            }
        }

        void Start()
        {
            // Loaded on every copy so ShowExpressionRPC can find a sprite by name.
            expressionSprites = Resources.LoadAll<Sprite>("Graphics/UI/Default Sprite Asset");
            // Explosions push only objects on these four layers.
            m_PhysicsMask = LayerMask.GetMask(new string[] {"Players", "Projectiles", "Powerups", "DestructibleHazards"});
            // Only the owning client sets the level, broadcasts its appearance and builds the
            // ability buttons; remote copies get the appearance through the RPCs sent here.
            if (rangerView.isMine)
            {
                // Starting at -10 lets the first shot come sooner: with ShootSpeed 6 the interval
                // is 10 seconds, so Time.time + 10 already passes the check in CanFire.
                timeCache = -10;                                             //一进游戏初始化炮的发射时间
                Level = 1;
                UserData userData = GlobalManager.getUserData();
                // Uses the hero flagged IsBattle. If none exists, FirstOrDefault returns null and
                // the whole appearance block is skipped, including the name and life RPCs.
                UserHeroData userHeroData = userData.Heros.FirstOrDefault(a => a.IsBattle == true);
                if (userHeroData != null)
                {
                    // Color skins apply only outside Team mode, because Team mode colors the tank
                    // by camp in SetCamp.
                    if (userHeroData.CurrentColorID > 0 && GlobalManager.modeCategory != ModeCategory.Team)                 //如果不是团队模式，则添加颜色
                    {
                        SetSkin(new object[] { userHeroData.CurrentColorID });
                        rangerView.RPC("SetSkin", CustomTarget.Others, userHeroData.CurrentColorID);
                    }
                    // Royale always spawns with decoration 7; Update replaces it with the player's
                    // own decoration once the tank lands.
                    if (GlobalManager.modeCategory == ModeCategory.Royale)                                                  //如果是大逃杀模式 则设置默认装饰
                    {
                        SetDecoration(new object[] { 7 });       //默认装饰
                        rangerView.RPC("SetDecoration", CustomTarget.Others, 7);
                    }
                    else if (userHeroData.CurrentDecorationID>0)                                                          //如果不是大逃杀模式 则添加装饰
                    {
                        SetDecoration(new object[] { userHeroData.CurrentDecorationID });
                        rangerView.RPC("SetDecoration", CustomTarget.Others, userHeroData.CurrentDecorationID);
                    }
                    if (GlobalManager.modeCategory == ModeCategory.Team)                                                            //如果是团队模式 则添加阵营
                    {
                        // Sends the Camp value this unit already holds, so remote copies take the
                        // same side and color.
                        SetCamp(new object[] { Camp });
                        rangerView.RPC("SetCamp", CustomTarget.Others, Camp);
                    }


                    // The image name stays empty when no preference is saved, and SetNameRPC then
                    // hides the flag.
                    string imageName = string.Empty;
                    if (PlayerPrefs.HasKey(GlobalManager.playerImagePrefKey))
                    {
                        imageName = PlayerPrefs.GetString(GlobalManager.playerImagePrefKey);
                    }

                    SetNameRPC(new object[] { userData.Name, imageName });
                    rangerView.RPC("SetNameRPC", CustomTarget.Others, userData.Name, imageName);
                    // Sent only to others, because the owner already holds these values.
                    rangerView.RPC("SetLifeRPC", CustomTarget.Others, Life, LifeBase);
                }
                LocalPlayerInstance = gameObject;
                #region 创建本地玩家就绪游戏技能
                if (uce != null)
                {
                    AbilityPanel ap = uce.abiltyPanel.GetComponent<AbilityPanel>();
                    // Ability buttons come from the TankData row matching this tank's ID.
                    var tankData = GameData.getSingleData<TankData>(ID);
                    ap.LoadButtons(tankData.Abilitys);
                }
                var baseAbilityData = GameData.getAllData<BaseAbilityData>();
                // Dictionary.Add throws if the table contains a repeated ID.
                foreach (var item in baseAbilityData)
                {
                    baseAbilityDic.Add(item.ID, 0);
                }
                #endregion

            }
            // Runs on every copy, owned or remote, once per second from the start.
            InvokeRepeating("LifeRecoveryHandle", 0, 1);                    //每隔1秒自动加血
            // The poison check runs only on the owning client, first after 5 seconds and then
            // every 5 seconds.
            if (GlobalManager.modeCategory == ModeCategory.Royale && rangerView != null && rangerView.isMine)                //如果是吃鸡模式 防止其中一个坦克不移动的话，就没有掉血效果
            {
                InvokeRepeating("PosionHandle", 5, 5);
            }
        }

        /// <summary>
        /// 每隔5秒判断安全区，如果不在安全区，则直接扣血10点
        /// 如果是自己是安全区消失状态，则也扣血10点
        /// </summary>
        public void PosionHandle()                                       
        {
            // Does nothing unless the controller is a RoyaleController.
            var rc = cb as RoyaleController;
            if (rc != null)
            {
                if (!rc.isSafePlaceDisappear)
                {
                    // A radius of 0 means no zone is active yet, so no damage is applied.
                    if (rc.realSafePlaceRadius != 0)
                    {
                        var safePlace = GameObject.FindGameObjectWithTag("SafePlace");
                        if (safePlace != null)
                        {
                            var distance = Vector3.Distance(transform.position, safePlace.transform.position);
                            // Example: with a radius of 40 and the tank 45 units from the
                            // SafePlace centre, the tank is outside and gets poisoned.
                            if (distance > rc.realSafePlaceRadius)
                            {
                                // Each buff ticks every 1 second for 5 seconds with value 10. That
                                // matches the 5-second repeat of this method, so a tank that stays
                                // outside is covered without gaps.
                                PoisonBuff pb = new PoisonBuff();
                                pb.ExecuteCategory = ExecuteCategory.周期;
                                pb.IntervalTime = 1;
                                pb.EndTime = Time.time + 5;
                                pb.PropID = 100;
                                pb.value = 10;
                                addLocalBuff(pb);
                            }
                        }
                    }
                }
                else
                {
                    // Once the zone has disappeared, every tank is poisoned regardless of
                    // position.
                    PoisonBuff pb = new PoisonBuff();
                    pb.ExecuteCategory = ExecuteCategory.周期;
                    pb.IntervalTime = 1;
                    pb.EndTime = Time.time + 5;
                    pb.PropID = 100;
                    pb.value = 10;
                    addLocalBuff(pb);
                }
            }

        }
        /// <summary>
        /// Clamps at LifeBase: Life 95, LifeBase 100 and LifeRecovery 10 give 105, which is cut to
        /// 100. A full or non-regenerating tank is left unchanged.
        /// </summary>
        public void LifeRecoveryHandle()
        {
            if (Life < LifeBase && LifeRecovery > 0)
            {
                Life += LifeRecovery;
                if (Life > LifeBase)
                {
                    Life = LifeBase;
                }
            }
        }

        #region SetSkin
        [RunRPC]
        public void SetSkin(object[] param)      //传入了皮肤ID                                     //设置皮肤和迷彩服
        {
            // param[0] must be a boxed int; the unbox throws InvalidCastException for any other
            // type.
            int colorID = (int)param[0];
            ColorData cd = GameData.getSingleData<ColorData>(colorID);
            Color color = ColorUtils.hexToColor(cd.Color);
            // Renderer.material gives each renderer its own material instance, so only this tank's
            // turret and body are tinted.
            turrentMat.GetComponent<Renderer>().material.color = color;
            bodyMat.GetComponent<Renderer>().material.color = color;
        }
        #endregion
        #region SetDecoration 设置装饰
        [RunRPC]
        public void SetDecoration(object[] param)  //传入装饰ID
        {
            // The ID is stored even when it is zero or negative, but only positive IDs spawn a
            // decoration.
            currentDecorationID = (int)param[0];
            if (currentDecorationID > 0)                //传入的装饰ID>0装上装饰
            {
                DecorationData dd = GameData.getSingleData<DecorationData>(currentDecorationID);                //通过传入的装饰ID找到装饰类
                // dd.Category indexes decorationPoints, so every decoration category must have a
                // matching mount point in the array.
                var decorationPoint = decorationPoints[dd.Category];                //通过类型映射 装饰点 得到应挂点
                var decorationPrefab = Resources.Load<GameObject>(dd.Prefabs);  //得到装饰的预制体
                // Parented to the mount point's parent and then moved onto the point's position
                // and rotation, so the decoration follows that part of the tank.
                var go = Instantiate(decorationPrefab, decorationPoint.transform.parent);
                go.transform.position = decorationPoint.transform.position;
                go.transform.rotation = decorationPoint.transform.rotation;
                // Only the newest instance is tracked, so only it can be destroyed later.
                m_AttachedDecoration = go;
            }
        }
        #endregion

        [RunRPC]
        public void SetCamp(object[] param)
        {
            Camp camp = (Camp)param[0];
            // Any value other than Red is treated as Blue.
            if (camp == Camp.Red)
            {
                Camp = Camp.Red;
                turrentMat.GetComponent<Renderer>().material.color = Color.red;
                bodyMat.GetComponent<Renderer>().material.color = Color.red;
            }
            else
            {
                Camp = Camp.Blue;
                turrentMat.GetComponent<Renderer>().material.color = Color.blue;
                bodyMat.GetComponent<Renderer>().material.color = Color.blue;
            }
        }

        [RunRPC]
        public void SetNameRPC(object[] param)  //传入玩家名字和头像图片
        {
            // The as-casts return null instead of throwing when the payload is not a string.
            var name = param[0] as string;
            var imageName = param[1] as string;

            nicName.text = name;
            NickName = name;
            ImageName = imageName;

            UserData ud = GlobalManager.getUserData();

            // Hides the flag when there is no image name, when the controller turns images off, or
            // when the local user's IsShowFlag is 0. That local setting applies to every tank
            // shown on this client.
            if (string.IsNullOrEmpty(imageName) || !cb.IsShowIamge || ud.IsShowFlag == 0)                         //大逃杀模式下显示头像上的图片
            {
                flagImage.gameObject.SetActive(false);
            }
            else
            {
                flagImage.gameObject.SetActive(true);
                // Picks the sprite from cb.flags by exact name; if nothing matches, the sprite
                // becomes null.
                flagImage.sprite = cb.flags.FirstOrDefault(a => a.name == imageName);
            }
        }
        [RunRPC]
        public void SetLifeRPC(object[] param)
        {
            // Both values arrive as boxed ints and overwrite the current life and maximum
            // together.
            var life = (int)param[0];
            var lifeBase = (int)param[1];
            Life = life;
            LifeBase = lifeBase;
        }
        private void Update()
        {
            // Buffs update every frame on all copies; the remaining work only runs on the owner.
            buffUpdate();
            if (rangerView != null && rangerView.isMine)
            {
                FireSuppressionFire();                                  //如果当前数量大于0，开始执行连续射击
                // No layer mask is passed, so every collider within MagneticRange is checked by
                // tag.
                Collider[] hits = Physics.OverlapSphere(transform.position, MagneticRange);
                foreach (var hit in hits)
                {
                    if (hit.tag.Equals("ExperienceCube"))                                //遍历磁场范围内可以吸收的物体为经验方块
                    {
                        var pm = hit.GetComponent<PropMoveHandle>();
                        // Only unclaimed objects are taken, so the first tank to reach a cube
                        // keeps it.
                        if (pm.target == null)
                        {
                            pm.target = gameObject;
                        }
                    }
                    if (hit.tag.Equals("Prop"))
                    {
                        if (GlobalManager.modeCategory == ModeCategory.Royale)
                        {
                            var rp = hit.GetComponent<RoyaleProp>();
                            // In Royale a prop is pulled only while this tank is below its carry
                            // limit for that prop.
                            if (!PropIsFull(rp.ID))                                         //如果物品满了，则不吸收，以后用直接捡取的方法
                            {
                                var pm = hit.GetComponent<PropMoveHandle>();
                                if (pm.target == null)
                                {
                                    pm.target = gameObject;
                                }
                            }
                        }
                        else
                        {
                            var pm = hit.GetComponent<PropMoveHandle>();
                            if (pm.target == null)
                            {
                                pm.target = gameObject;
                            }
                        }
                    }
                }
            }


            if (!isLand && GlobalManager.modeCategory == ModeCategory.Royale)                        //大逃杀模式下，如果tank着陆，则隐藏摇晃的罐头，如果有装饰则显示
            {
                // Height 1 counts as landed; this runs on every copy so all clients drop the spawn
                // decoration.
                if (transform.position.y <= 1f)
                {
                    if (m_AttachedDecoration)
                    {
                        // Removes the decoration attached at spawn, which in Royale is decoration
                        // 7 from Start.
                        Destroy(m_AttachedDecoration);
                    }

                    // Only the owner re-sends its real decoration, because the ID comes from the
                    // local user's data.
                    if (rangerView != null && rangerView.isMine)                         //如果是自己则发送自己的装饰IDRPC
                    {
                        var ud = GlobalManager.getUserData();
                        UserHeroData userHeroData = ud.Heros.FirstOrDefault(a => a.IsBattle == true);
                        if (userHeroData != null&&userHeroData.CurrentDecorationID>0)
                        {
                            SetDecoration(new object[] { userHeroData.CurrentDecorationID });
                            rangerView.RPC("SetDecoration", CustomTarget.Others,  userHeroData.CurrentDecorationID);
                        }
                    }
                    isLand = true;
                }
            }
        }

        private void LateUpdate()
        {
            // Applied after movement every frame, so the health bar and name keep one fixed world
            // orientation however the tank turns.
            uiCanvas.transform.rotation = Quaternion.Euler(new Vector3(-40, -120, 0));
        }
        /// <summary>
        /// 判断方向是否 是 反向（用于移动图标的切换）
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        public bool IsForwordBack(Vector3 vector)
        {
            // Atan2(x, y) gives the stick angle from straight up, converted to degrees, plus 60.
            // Example: stick (0,1) gives 60, and (-1,0) gives -90 + 60 = -30.
            float angle = Mathf.Atan2(vector.x, vector.y) / (Mathf.PI) * 180 + 60;      //摇杆与正上方的夹角(顺时针为正 -  =逆时针)
            Vector2 dir1 = new Vector2(transform.forward.x, transform.forward.z);
            Vector2 dir2 = new Vector2(vector.x, vector.y);
            var res = Vector2.Dot(dir1, dir2);      // 判断夹角是否最小夹角(res = 1时为最小夹角)

            float angle1 = 0f;
            // Wraps negative angles into 0-360, so -30 becomes 330, which matches the 0-360 range
            // of eulerAngles.y.
            if (angle < 0)
            {
                angle1 = angle + 360f;
            }
            else
            {
                angle1 = angle;
            }
            float turnAngle = angle1 - transform.localRotation.eulerAngles.y;    // 获取到绝对世界坐标角度绝对世界坐标角度

            // Returns true only when the stick points within 10 degrees of directly behind the
            // body. Example: stick angle 240 with body yaw 60 gives 180.
            if ((turnAngle > 170 && turnAngle < 190) || (turnAngle < -170 && turnAngle > -190))	// 控制面板角度反了，转向也跟着反方向
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 一次性移动
        /// </summary>
        /// <param name="vector"></param>
        public void SenstiveMove(Vector3 vector)
        {
            //move
            if (IsWalk)
            {
                // Same stick-to-yaw mapping as in IsForwordBack, including the +60 offset.
                float angle = Mathf.Atan2(vector.x, vector.y) / (Mathf.PI) * 180 + 60;

                // The turret's world forward is saved before the body turns, so the turret can be
                // restored to it afterwards.
                var last = turrent.transform.forward;
                float turn = m_TurnSpeed * Time.deltaTime;

                Quaternion bodyNewRotation = Quaternion.Euler(0, angle, 0);
                // RotateTowards moves toward the stick direction by at most `turn` degrees this
                // frame, so large changes of direction take several frames.
                transform.localRotation = Quaternion.RotateTowards(transform.localRotation, bodyNewRotation, turn);
                turrent.transform.localRotation = Quaternion.AngleAxis(-angle, new Vector3(0, 1, 0));                       //炮管的旋转
                // Overwriting forward with the saved, flattened direction keeps the turret aimed
                // where it was while the body rotates underneath it.
                turrent.transform.forward = new Vector3(last.x, 0, last.z);
                if (IsStop)
                {
                    // While blocked by a wall, the tank creeps at 1.5 units per second scaled by
                    // how far the stick is pushed.
                    transform.Translate(new Vector3(Vector3.forward.x, 0, Vector3.forward.z) * Time.deltaTime * 1.5f * vector.magnitude);
                }
                else
                {
                    // Speed is MoveSpeed / 20 units per second times stick magnitude; MoveSpeed
                    // 100 with the stick fully pushed gives 5 units per second.
                    transform.Translate(Vector3.forward * Time.deltaTime * (float)MoveSpeed / 20 * vector.magnitude);
                }
                // The move clip only starts when nothing is playing, so it is not restarted every
                // frame.
                if (!audioSource.isPlaying)
                {
                    audioSource.clip = moveClip;
                    audioSource.Play();

                }
            }
        }
        #region Fire
        /// <summary>
        /// 开火
        /// </summary>
        public void Fire(float disRate, float timeRate)                //disRate (炮弹飞行距离 比率) timeRate(炮弹最高 比率)
        {
            // Fires locally and then sends the same arguments to the other clients, so every
            // client spawns its own shell.
            RPCFire(new object[] { disRate, timeRate, SVector3.VToSV(turrent.transform.forward) });
            rangerView.RPC("RPCFire", CustomTarget.Others, disRate, timeRate, SVector3.VToSV(turrent.transform.forward));
            if (SuppressionCount > 0)                    //如果炮火压制数量大于0的话  开始记录炮火数量和目标位置
            {
                suppressionCurrentCount = SuppressionCount;
                // The burst aim point is disRate + 1 units ahead of the turret; with disRate 20 it
                // is 21 units out, at a fixed height of 0.1.
                var piao = turrent.transform.TransformPoint(0, 0, disRate + 1);
                suppressionTargetPostion = new Vector3(piao.x, 0.1f, piao.z);
            }
        }

        [RunRPC]
        public void RPCFire(object[] param)
        {
            // Both ratios arrive as boxed floats; the unbox throws if a sender passes any other
            // numeric type.
            var disRate = (float)param[0];                       //炮弹飞行距离 比率
            var timeRate = (float)param[1];                      //炮弹最高 比率
            SVector3 sv3 = (SVector3)param[2];
            Vector3 turrentPosstion = SVector3.SVtoV(sv3);

            //发射子弹
            float shootAngle = MIN_ANGLE + (MAX_ANGLE - MIN_ANGLE) / 1f * timeRate;                             //抛射的陡弹道角度 = 最小角度 + （最大角度- 最小角度）/ 方向键力度(0[不移动]~1[移动]) * 时间(0~1)
            // Spawned one unit in front of the turret, so the shell starts outside the tank.
            GameObject go = Instantiate(bulletPrefabs, turrent.transform.position + turrent.transform.forward, Quaternion.identity);  //在炮的位置发射子弹
            go.transform.forward = turrentPosstion;  //让子弹朝炮的方向飞
            // Rotating by negative X pitches the shell's forward upward by shootAngle.
            go.transform.Rotate(new Vector3(-shootAngle, 0, 0));
            Bullet bullet = go.GetComponent<Bullet>();  //根据子弹游戏对象得到子弹脚本
            //根据子弹的速度等
            bullet.power = Power;
            bullet.parentObj = gameObject;
            bullet.explosionRange = ExplosionRange;
            // Passes disRate as the range and 0 as the height difference to get the launch speed
            // for that arc.
            float vel = MathUtils.GetVelocity(disRate, shootAngle, Bullet.GRAVITY, 0f);           //计算出初速度
            Rigidbody bulletrigidbody = go.GetComponent<Rigidbody>();   //根据游戏对象得到刚体
            bulletrigidbody.velocity = go.transform.forward * vel;    //根据刚体让子弹离开
            // Ignores collisions only against the first collider found on the tank or its
            // children.
            Physics.IgnoreCollision(go.GetComponent<Collider>(), GetComponentInChildren<Collider>(), true);//让子弹和发射者不发生碰撞
            // Written on every copy, so each client's CanFire uses the same last-shot time.
            timeCache = Time.time;            //炮发射时间
            if (cb != null && cb.character != null)        //如果角色不为空 然后视野范围内有角色的话
            {
                // The muzzle effect is shown only if this is the local character or the tank is
                // within 30 units of it.
                if (cb.character == gameObject || Vector3.Distance(cb.character.transform.position, transform.position) < 30)  //如果角色是自己 或者 自己是在视野范围内
                {
                    GameObject turrentExplosion = Instantiate(turrentExplosionPrefabs, turrent.transform.position + turrent.transform.forward, Quaternion.identity);           //在炮的位置生成炮的爆炸效果
                }
            }
        }
        #endregion


        public bool CanFire()                  //坦克是否能够发射炮弹
        {
            if (IsDead) return false;
            // Rejecting a ShootSpeed of 0 also keeps the next line from dividing by zero.
            if (ShootSpeed == 0) return false;
            if(GlobalManager.modeCategory== ModeCategory.Royale)
            {
                // Only checks that a shell is held; it does not use one up.
                if (!PropCanUse(Tank.SHELL_PROP_ID)) return false;
            }
            // ShootSpeed counts shots per minute: ShootSpeed 30 needs 60 / 30 = 2 seconds between
            // shots.
            if (Time.time - timeCache >= 60f / ShootSpeed) return true;                   //当前时间 - 上次发射时间 大于 ShootSpeed 秒数则可以再次发射 60/ShootSpeed = 发射时间间隔
            return false;
        }

        /// <summary>
        /// Called by Invoke 3 seconds after the owner dies in Team or Melee, and opens that mode's
        /// respawn panel if the UI has it.
        /// </summary>
        private void DelayShowReSet()     
        {
            if (GlobalManager.modeCategory == ModeCategory.Team)      //如果是团队模式 显示重置界面
            {
                GameObject uiGO = GameObject.Find("UI");
                if (uiGO != null)
                {
                    TeamUIController ui = uiGO.GetComponent<TeamUIController>();
                    if (ui != null)
                    {
                        ui.ShowResetPanel();
                    }
                }
            }
            else if (GlobalManager.modeCategory == ModeCategory.Melee)       //如果是乱斗模式 显示重置界面
            {
                GameObject uiGO = GameObject.Find("UI");
                if (uiGO != null)
                {
                    MeleeUIController ui = uiGO.GetComponent<MeleeUIController>();
                    if (ui != null)
                    {
                        ui.ShowResetPanel();
                    }
                }
            }
        }

        /// <summary>
        /// Runs the death handler locally and then on every other client with the same killer,
        /// victim and kill category.
        /// </summary>
        public override void Dead(string attackName, string tartgetName, KillCategory killCategory)    //死亡RPC
        {
            RPCDead(new object[] { attackName, tartgetName, killCategory });
            rangerView.RPC("RPCDead", CustomTarget.Others, attackName, tartgetName, killCategory);
        }
        [RunRPC]
        public void RPCDead(object[] param)       //角色死亡
        {
            // DeadCount increases on every copy, whether owned or remote.
            DeadCount += 1;
            string attackName = param[0] as string;            //杀死者的名字
            string tartgetName = param[1] as string;           //死亡者名字
            KillCategory killCategory = (KillCategory)param[2];       //杀死类型

            if (rangerView != null && rangerView.isMine)
            {
                // Only the owner loses TANK_DEAD_EXPERIENCE score, and the score is floored at 0.
                TotalScore -= TANK_DEAD_EXPERIENCE;
                if (TotalScore < 0)
                {
                    TotalScore = 0;
                }
            }

            if (GlobalManager.modeCategory == ModeCategory.Team || GlobalManager.modeCategory == ModeCategory.Melee)               //如果是团队 或者 乱斗 模式
            {
                // Team and Melee deactivate the tank instead of destroying it, so ResetPlayerRPC
                // can bring it back later.
                gameObject.SetActive(false);                       //游戏对象取消激活 ShowTankController.cs中处理
                IsDead = true;
                ContinuousKillCount = 0;                               //坦克死亡连杀数重置
                Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();    //获得其刚体 休眠刚体
                rigidbody.Sleep();
                if (m_AttachedDecoration)                  //如果 有装饰的话 则销毁装饰
                {
                    Destroy(m_AttachedDecoration);
                }

                if (rangerView != null && rangerView.isMine)       //如果自己死亡
                {
                    Invoke("DelayShowReSet", 3f);         //自己死亡后，经过3秒激活重置界面
                    // Only the owner drops items, because the drops are spawned through the
                    // network for everyone.
                    BurstOutProp();                       //自己死亡后，所有道具爆出
                }
            }
            else if (GlobalManager.modeCategory == ModeCategory.Royale)            //如果 是 大逃杀模式
            {
                gameObject.SetActive(false);
                IsDead = true;
                ContinuousKillCount = 0;                                //坦克死亡连杀数重置
                Rigidbody rigidbody = gameObject.GetComponent<Rigidbody>();
                rigidbody.Sleep();
                if (m_AttachedDecoration)
                {
                    Destroy(m_AttachedDecoration);
                }
                if (rangerView != null && rangerView.isMine)
                {
                    var rc = cb as RoyaleController;
                    // Moves the match to GameOver unless it has already reached End.
                    if(rc!=null && rc.royaleState !=RoyaleState.End)
                    {
                        rc.royaleState = RoyaleState.GameOver;
                    }
                    BurstOutProp();
                }
            }
            else
            {
                // Any other mode destroys the tank outright.
                Destroy(gameObject);
            }

            if (GlobalManager.modeCategory == ModeCategory.Team && rangerView.isMine)                                      //如果是团队模式
            {
                RemoveFromResourcePoint();                        //从资源点的占领者集合中移除
            }
            // Runs on every copy after deactivation; the transform still gives the death position.
            DoLogicalExplosion(gameObject.transform.position, null);             //进行坦克爆炸

            if (cb != null && cb.character != null)
            {
                if (cb.character == gameObject || Vector3.Distance(cb.character.transform.position, transform.position) < 30)            //再次判断： 如果角色自己死亡了 或者 自己和角色位置小于30
                {
                    GameObject tankExplosion = Instantiate(tankExplosinPrefabs, transform.position, Quaternion.identity);  //在坦克位置生成坦克死亡的爆炸效果
                    // The death explosion and screen shake use the same 30-unit rule as the muzzle
                    // effect.
                    Singleton<ScreenShakeController>.s_Instance.DoShake(gameObject.transform.position, m_ExplosionSettings.shakeMagnitude, 0.5f);   //改变摄像机抖动效果
                }
            }
            // Every client shows the kill message.
            ShowKillTips(attackName, tartgetName, killCategory);             //角色自己界面显示

        }
        public void BurstOutProp()                            //自己死亡后，掉出多个方块||  （移速、属性提升道具、经验方块
        {
            if (GlobalManager.modeCategory == ModeCategory.Melee || GlobalManager.modeCategory == ModeCategory.Team)  //如果是乱斗或团队模式     爆4个道具
            {
                // Four experience cubes, each placed at a random point within 7 units of the tank.
                for (int i = 0; i < 4; i++)
                {
                    Vector2 v2 = UnityEngine.Random.insideUnitCircle * 7;          //在以坦克位置的圆心 半径7范围内随机dirty
                    Vector3 pos = transform.position + new Vector3(v2.x, 0, v2.y);
                    cb.SpawSingleExperienceCube(pos);                   //爆出方块
                }
            }
            else if (GlobalManager.modeCategory == ModeCategory.Royale)   //如果是大逃杀模式   爆4种道具      根据Tank脚本的字典判断 如果持有道具 显示出来
            {
                for (int i = 0; i < 4; i++)
                {
                    Vector2 v2 = UnityEngine.Random.insideUnitCircle * 7;          //在以坦克位置的圆心 半径7范围内随机dirty
                    Vector3 pos = transform.position + new Vector3(v2.x, 0, v2.y);
                    cb.SpawSingleExperienceCube(pos);                   //爆出方块
                }
                foreach (var propID in propDic.Keys)                                      //遍历道具字典
                {
                    if (propDic[propID] > 0)                                              //道具数量大于0
                    {
                        RoyalePropData propData = GameData.getSingleData<RoyalePropData>(propID);      //得到道具类
                        if (gameObject.tag == "Enemy" && propID == Tank.SHELL_PROP_ID)                                           //如果tag == "Enemy" && 道具ID==1为塑料壳
                        {
                            // Random.Range with ints excludes the maximum, so a tank tagged Enemy
                            // drops 0, 1 or 2 shell props regardless of how many it held.
                            int count = UnityEngine.Random.Range(0, 3);          //额外爆出0塑料壳~2个塑料壳
                            for (int i = 0; i < count; i++)
                            {
                                Vector2 v2 = UnityEngine.Random.insideUnitCircle * 7;          //在以坦克位置的圆心 半径7范围内随机dirty
                                Vector3 pos = transform.position + new Vector3(v2.x, 0, v2.y);
                                RangerNet.RangerNetwork.InstantiateSceneObject(propData.Prefabs, pos);//网络发送加载道具
                            }
                        }
                        else
                        {
                            // Integer division drops the remainder: 60 held with DozenCount 25
                            // spawns 2 props, and the other 10 are lost.
                            for (int i = 0; i < propDic[propID] / propData.DozenCount; i++)      //根据当前坦克对道具的字典如果大于25（一打）的话，新建一个道具方块（例：3塑料壳，如果3/25=0 不建新方块
                            {
                                Vector2 v2 = UnityEngine.Random.insideUnitCircle * 7;          //在以坦克位置的圆心 半径7范围内随机dirty
                                Vector3 pos = transform.position + new Vector3(v2.x, 0, v2.y);
                                RangerNet.RangerNetwork.InstantiateSceneObject(propData.Prefabs, pos);//网络发送加载道具
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Called on the owner in Team mode when the tank dies; it removes at most one matching
        /// occupier entry from each resource point.
        /// </summary>
        public void RemoveFromResourcePoint()            //如果玩家死亡，则清空，所有占领资源点中的该玩家元素
        {
            GameObject[] resourcePoints = GameObject.FindGameObjectsWithTag("ResourcePoint");//找到所有占领资源点物品
            if (resourcePoints != null && resourcePoints.Length > 0)
            {
                foreach (var resourcePoint in resourcePoints)          //遍历所有资源点
                {
                    ResourcePoint rp = resourcePoint.GetComponent<ResourcePoint>();//得到资源点脚本
                    if (rp != null && rp.occupiers != null)                            //拿到其资源的占领者
                    {
                        for (int i = 0; i < rp.occupiers.Count; i++)
                        {
                            // Entries are matched by reference to this Tank component.
                            if (rp.occupiers[i].Tank == this)                //查找占领者中，是否有自己，如果有移除
                            {
                                rp.occupiers.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }
            }
        }

        //死亡爆炸
        private void DoLogicalExplosion(Vector3 explosionPosition, GameObject ignoreObject)  //进行爆炸 有击退效果
        {
            // The query uses the larger of the two radii, but only colliders within physicsRadius
            // are pushed; RPCDead passes null for ignoreObject, so none are skipped.
            Collider[] hitColliders = Physics.OverlapSphere(explosionPosition, Mathf.Max(m_ExplosionSettings.explosionRadius, m_ExplosionSettings.physicsRadius), m_PhysicsMask);
            //遍历附近层级中的Colider 得到碰撞体   通过位置 和半径来设置碰撞体
            foreach (var hitCollider in hitColliders)                //遍历附近上述层级碰撞体
            {
                if (hitCollider.gameObject == ignoreObject)          //碰撞体如果是 忽略物体，则不进行碰撞
                    continue;

                var directionToTarget = hitCollider.transform.position - explosionPosition;              //碰撞体与死亡者的距离
                var distance = directionToTarget.magnitude;                                               //碰撞体与死亡者的距离 长度

                // GetComponentInParent also checks the collider's ancestors, so a hit on a child
                // collider still finds the vehicle's PhysicsAffected.
                PhysicsAffected affected = hitCollider.GetComponentInParent<PhysicsAffected>();//得到碰撞体的 物理影响
                if (affected != null && affected.enabled && distance < m_ExplosionSettings.physicsRadius)    //如果 物理影响 且 死亡者与碰撞体的距离<物理影响距离
                {
                    affected.ApplyForce(m_ExplosionSettings.physicsForce, explosionPosition, m_ExplosionSettings.physicsRadius);       //调用PhysicsAffected.cs的ApplayForce 当碰撞体碰到一个坦克，这个tank会有一个击退效果
                }
            }
        }
        /// <summary>
        /// 显示杀人提示
        /// </summary>
        public void ShowKillTips(string attackName, string tartgetName, KillCategory killCategory)              //显示杀人提示
        {
            // Hands the message to whichever MonoBehaviourBase sits on the UI object; nothing is
            // shown if the object or component is absent.
            GameObject uiGO = GameObject.Find("UI");
            if (uiGO != null)
            {
                MonoBehaviourBase ui = uiGO.GetComponent<MonoBehaviourBase>();
                if (ui != null)
                {
                    ui.ShowKillTips(attackName, tartgetName, killCategory);               //TeamUIController.cs 和 MeleeUIController.cs的 ShowKillTips方法
                }
            }
        }


        public void OnCollisionEnter(Collision c)                        //碰撞开始时
        {
            // Only the owner reacts to collisions; other clients learn the results through RPCs.
            if (rangerView != null && rangerView.isMine)
            {
                // Any tag not on this list counts as an obstacle and stops normal movement.
                if (c.gameObject.tag != "Tank" && c.gameObject.tag != "Plane" && c.gameObject.tag != "Bullet" && c.gameObject.tag != "Enemy" &&
                    c.gameObject.tag != "HeliPad" && c.gameObject.tag != "Crate")                 //如果碰撞的不是坦克，飞机，子弹，敌人，直升飞机降落点，地板（即是，墙壁，障碍物）
                {
                    IsStop = true;
                }
                var other = c.gameObject;
                if (other.tag == "Tank" || other.tag == "Enemy")     //如果的碰撞的是坦克或者敌人
                {
                    // The push is the direction from this tank to the other, reduced by
                    // CollisionPositionHandle and multiplied by 25.
                    var er = CollisionPositionHandle(other.transform.position - transform.position) * 25;
                    var unit = other.GetComponent<Unit>();
                    var playerUnit = gameObject.GetComponent<Unit>();
                    var tank = unit.GetComponent<Tank>();
                    // Colliding units without a Tank component, such as other Enemy units, take
                    // neither damage nor a push here.
                    if (tank != null)
                    {
                        if (playerUnit.CollisionDamage > 0)          //碰撞后，对其他坦克造成碰撞伤害
                        {
                            // The other tank is damaged and then pushed locally, and the same push
                            // is sent to its copies on the other clients.
                            tank.TakeDamage(CollisionDamage, unit);
                            tank.GetCollisionHurt(new object[] { SVector3.VToSV(er) });//RPC
                            tank.rangerView.RPC("GetCollisionHurt", CustomTarget.Others, SVector3.VToSV(er));
                        }
                    }
                }
            }
        }

        [RunRPC]
        public void GetCollisionHurt(object[] param)    //碰撞后，被碰撞坦克方向速度反彈值
        {
            SVector3 sv3 = (SVector3)param[0];
            Vector3 vel = SVector3.SVtoV(sv3);
            // Replaces the rigidbody's velocity outright instead of adding to it.
            transform.GetComponent<Rigidbody>().velocity = vel;
        }

        /// <summary>
        /// Unlike OnCollisionEnter, this runs on every copy; leaving any obstacle clears IsStop.
        /// </summary>
        public void OnCollisionExit(Collision c)
        {
            if (c.gameObject.tag != "Tank" && c.gameObject.tag != "Plane" && c.gameObject.tag != "Bullet" && c.gameObject.tag != "Enemy" &&
                    c.gameObject.tag != "HeliPad" && c.gameObject.tag != "Crate")         //如果碰撞消失不是坦克，飞机，子弹，敌人，直升飞机降落点，地板（即是，墙壁，障碍物）
            {
                IsStop = false;
            }
        }

        #region serialize
        public override void OnRangerSerializeRead(BinaryReader br)
        {
            // Reads the fields in exactly the order and types that OnRangerSerializePush writes
            // them; changing one side means changing the other.
            Armor = br.ReadInt32();
            DodgeChance = br.ReadSingle();
            KillCount = br.ReadInt32();
            DeadCount = br.ReadInt32();
            TotalScore = br.ReadInt32();
        }

        public override void OnRangerSerializePush(NetPacket pack)
        {
            // Write order: Armor, DodgeChance, KillCount, DeadCount, TotalScore, matching
            // OnRangerSerializeRead.
            pack.Push(Armor);
            pack.Push(DodgeChance);
            pack.Push(KillCount);
            pack.Push(DeadCount);
            pack.Push(TotalScore);
        }
        #endregion

        /// <summary>
        /// 设置Tank的Data数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="rate"></param>
        public void setData(TankData data, float rate)
        {
            // Each stat and its Base copy get the same value scaled by rate, and the int stats are
            // truncated: Life 150 at rate 0.9 gives 135, and MoveSpeed 7 at rate 0.5 gives 3.
            ID = data.ID;
            Life = (int)(data.Life * rate);
            LifeBase = (int)(data.Life * rate);
            MoveSpeed = (int)(data.MoveSpeed * rate);
            MoveSpeedBase = (int)(data.MoveSpeed * rate);
            ShootSpeed = (int)(data.ShootSpeed * rate);
            ShootSpeedBase = (int)(data.ShootSpeed * rate);
            Power = (int)(data.Power * rate);
            PowerBase = (int)(data.Power * rate);
            ExplosionRange = (float)data.ExplosionRange * rate;
            ExplosionRangeBase = (float)data.ExplosionRange * rate;
            AttackRange = (float)data.AttackRange * rate;
            AttackRangeBase = (float)data.AttackRange * rate;
            MagneticRange = (float)data.MagneticRange * rate;
            MagneticRangeBase = (float)data.MagneticRange * rate;
            LifeRecovery = (int)(data.LifeRecovery * rate);
            LifeRecoveryBase = (int)(data.LifeRecovery * rate);
            ViewSize = (int)((float)data.ViewSize * rate);
            ViewSizeBase = (int)((float)data.ViewSize * rate);
            Vampire = (float)data.Vampire * rate;
            VampireBase = (float)data.Vampire * rate;
            Armor = (int)(data.Armor * rate);
            ArmorBase = (int)(data.Armor * rate);
            ArmorPenetration = (float)data.ArmorPenetration * rate;
            ArmorPenetrationBase = (float)data.ArmorPenetration * rate;
            ExperienceSpeed = (float)data.ExperienceSpeed * rate;
            ExperienceSpeedBase = (float)data.ExperienceSpeed * rate;
            CollisionDamage = (int)(data.CollisionDamage * rate);
            CollisionDamageBase = (int)(data.CollisionDamage * rate);
            DodgeChance = data.DodgeChance * rate;
            DodgeChanceBase = data.DodgeChance * rate;
            CritChance = data.CritChance * rate;
            CritChanceBase = data.CritChance * rate;
        }
        /// <summary>
        /// 升级
        /// 检查阶梯
        /// 刷新等级
        /// </summary>
        public override void LevelUp()
        {
            // Every third level (3, 6, 9 and so on) shows the ability level-up buttons; other
            // levels show the base ability panel. Neither panel is shown without uce.
            Level++;

            if (uce != null)
            {
                if (Level % 3 != 0)
                {
                    BaseAbilityPanel bap = uce.baseAbilityPanel.GetComponent<BaseAbilityPanel>();
                    bap.Show();
                }
                else
                {
                    AbilityPanel ap = uce.abiltyPanel.GetComponent<AbilityPanel>();
                    ap.ShowLevelUpButtons();

                }
            }
            // The level text is updated locally and through an RPC to the other clients.
            RefreshLevelText(new object[] { Level });
            rangerView.RPC("RefreshLevelText", CustomTarget.Others, Level);

        }

        public void RefreshLevelText(object[] param)
        {
            var level = (int)param[0];
            levelText.text = level.ToString();
        }

        /// <summary>
        /// 在此增加经验后，检查阶梯
        /// 增加经验进度
        /// 刷新经验条
        /// </summary>
        /// <param name="add"></param>
        public void AddTankExperience(int add)
        {
            // EXPERIENCE_STORE[Level - 1] is the threshold for the current level, so Level must be
            // at least 1; Start sets it to 1 on the owner.
            AddExperience(add);
            if (Level < 20)
            {
                int levelupExperience = EXPERIENCE_STORE[Level - 1];
                // The bar shows progress inside the current level: 30 experience against a
                // threshold of 120 fills 0.25. From level 20 up the bar is no longer refreshed.
                float experienceRate = (float)Experience / levelupExperience;
                RefreshExperienceBar(new object[] { experienceRate });
                rangerView.RPC("RefreshExperienceBar", CustomTarget.Others, experienceRate);
            }
        }

        public void RefreshExperienceBar(object[] param)
        {
            var experienceRate = (float)param[0];
            // Image.fillAmount is clamped to 0-1, so a ratio above 1 shows as full.
            levelProgress.fillAmount = experienceRate;
        }

        /// <summary>
        /// 收集道具后添加对移动速度和射击速度值增益
        /// </summary>
        /// <param name="abilityID"></param>
        public void AbilityHandle(int abilityID)
        {
            // The switch uses the ability ID itself, and the table only supplies the amount; IDs
            // outside 1-14 change nothing.
            BaseAbilityData bad = GameData.getSingleData<BaseAbilityData>(abilityID);
            float value = (float)bad.Value;                                        //得到基础技能数据的具体增益单位
            switch (abilityID)
            {
                case 1: //最大生命值
                    // Raises current and maximum life by the same flat amount.
                    Life += (int)value;
                    LifeBase += (int)value;
                    break;
                case 2: //攻击力
                    Power += (int)value;
                    break;
                case 3: //移动速度
                    // Bonuses scale from the Base value, so every pick adds the same amount: value
                    // 0.1 with MoveSpeedBase 50 adds 5 each time.
                    MoveSpeed += (int)(value * MoveSpeedBase);
                    break;
                case 4: //射速
                    ShootSpeed += (int)(value * ShootSpeedBase);
                    break;
                case 5: //炮弹散布
                    // Lowers the top of the elevation range used by RPCFire, so charged shots fly
                    // flatter.
                    MAX_ANGLE -= (int)value;
                    break;
                case 6: //爆炸范围
                    ExplosionRange += value* ExplosionRangeBase;
                    break;
                case 7: //射程
                    AttackRange += value* AttackRangeBase;
                    break;
                case 8: //拾取范围
                    MagneticRange += value;
                    break;
                case 9: //生命回复
                    LifeRecovery += (int)value;
                    break;
                case 10: //视野范围
                    // Only a tank tagged Tank also resizes the main camera's orthographic view.
                    if (transform.tag == "Tank")
                    {
                        ViewSize += value;
                        Camera.main.GetComponent<Camera>().orthographicSize = ViewSize;
                    }
                    break;
                case 11: //生命偷取
                    Vampire += value;
                    break;
                case 12: //护甲
                    Armor += (int)value;
                    break;
                case 13: //穿甲
                    ArmorPenetration += value;
                    break;
                case 14: //经验获取速率
                    ExperienceSpeed += value;
                    break;

            }
        }
        private Vector3 CollisionPositionHandle(Vector3 vec)
        {
            // Only the x and y components are compared; z is scaled by the same factor but never
            // limits it.
            var x = Mathf.Abs(vec.x);
            var y = Mathf.Abs(vec.y);
            if (x > 3 || y > 3)
            {
                // If either compared component is above 3, the vector is divided by the larger one
                // so that component becomes 1. Example: (6, 0, 2) becomes (1, 0, 0.33), which is
                // (25, 0, 8.3) after the caller's x25. A vector such as (2, 0, 2) is returned
                // unchanged.
                if (x > y)
                {
                    vec /= x;
                }
                else
                {
                    vec /= y;
                }
            }
            return vec;
        }

        /// <summary>
        /// 创建并设置设置地雷发射器
        /// </summary>
        /// <param name="dropInterval">设置发射地雷的间隔</param>
        /// <param name="hurt">设置地雷的伤害</param>
        /// <returns></returns>
        public GameObject CreateMineGenerator(float dropInterval, int hurt)
        {
            GameObject mineGeneratorPrefab = Resources.Load<GameObject>("Prefabs/MineGenerator");
            // Created as a child of the tank so it moves with it. A second call replaces the
            // stored reference, and only the newest generator can then be removed by
            // DestoryMineGenerator.
            mineGenerator = Instantiate(mineGeneratorPrefab, transform);
            MineGenerator mg = mineGenerator.GetComponent<MineGenerator>();
            mg.GeneratorInterval = dropInterval;
            mg.MineDamage = hurt;
            return mineGenerator;
        }
        /// <summary>
        /// 销毁地雷发射器
        /// </summary>
        public void DestoryMineGenerator()
        {
            if (mineGenerator)
            {
                Destroy(mineGenerator);
            }
        }

        /// <summary>
        /// 每帧检测开火
        /// </summary>
        public void FireSuppressionFire()
        {
            // Fires at most one shot per 0.2 seconds while shots remain, so a burst of 5 takes
            // about a second.
            if (suppressionCurrentCount > 0 && Time.time - suppressionFireTime > suppressionFireInterval)
            {
                // The scatter radius is MIN_ANGLE, which is 10 units.
                Vector2 randomOffset = UnityEngine.Random.insideUnitCircle * MIN_ANGLE;           //获取本身坐标为圆心，半径为 MIN_ANGLE（10.0f）的圆上的随机一点
                Vector3 randomPostion = suppressionTargetPostion + new Vector3(randomOffset.x, 0, randomOffset.y);     //当前目标点(炮火压制点) 位置偏移
                float distance = Vector3.Distance(randomPostion, transform.position);       //偏移后的位置距离发射者的距离
                // The distance is clamped to the range MIN_DISTANCE to AttackRange. The minimum is
                // applied last, so it wins when AttackRange is below 5.
                if (distance > AttackRange)
                {
                    distance = AttackRange;
                }
                if (distance < MIN_DISTANCE)        //及时射程为0也能打到MIN_DISTANCE这里
                {
                    distance = MIN_DISTANCE;
                }
                Vector3 forword = randomPostion - transform.position;                       //偏移后的位置与发射者的向量
                SVector3 sv3 = SVector3.VToSV(forword);
                // Uses a fixed timeRate of 0.5, which gives a 27.5-degree arc while MAX_ANGLE is
                // 45. The direction is not normalised, which does not matter because RPCFire
                // assigns it to a transform's forward.
                RPCFire(new object[] { distance, 0.5f, sv3 });
                rangerView.RPC("RPCFire", CustomTarget.Others, distance, 0.5f, sv3);   //远程调用
                suppressionCurrentCount--;
                suppressionFireTime = Time.time;
            }
        }
        #region ResetPlayerRPC
        [RunRPC]
        public void ResetPlayerRPC(object[] param)
        {
            // param[0] is the spawn position and param[1] is the decoration ID to attach.
            var pos = (SVector3)param[0];
            var skinId = (int)param[1];

            // Restores full life, clears buffs and the death and blocked flags before the tank is
            // shown again.
            Life = LifeBase;
            removeAllBuff();
            IsDead = false;
            IsStop = false;
            GetComponent<TankHealth>().CurrentHealth = LifeBase;
            if (skinId > 0)
            {
                SetDecoration(new object[] { skinId });
            }
            var posV = SVector3.SVtoV(pos);
            // The position is set before SetActive(true), so the tank never reappears at its death
            // spot.
            transform.position = posV;
            gameObject.SetActive(true);

            RangerTransformView ptv = gameObject.GetComponent<RangerTransformView>();
            if (ptv != null)
            {
                // Keeps the transform view's stored position in step with the respawn point.
                ptv.PlayerPosition = posV;
            }
        }
        #endregion

        #region ShowExpressionRPC
        [RunRPC]
        public void ShowExpressionRPC(object[] param)
        {
            var spriteName = param[0] as string;
            expressionPanel.gameObject.SetActive(true);
            var img = expressionPanel.transform.Find("Image").GetComponent<Image>();
            // Looks up the sprite by exact name; an unknown name leaves the image with no sprite.
            img.sprite = expressionSprites.FirstOrDefault(a => a.name == spriteName);
            var tep = expressionPanel.GetComponent<TankExpressionPanel>();
            // Stamps the show time, which TankExpressionPanel reads.
            tep.showTime = Time.time;

        }
        #endregion

        /// <summary>
        /// 坦克收集道具声音设置
        /// </summary>
        public void playPropCollectSound()
        {
            // Swapping the clip and calling Play restarts the pickup sound even if it is already
            // playing.
            propAudioSource.clip = propCollectClip;
            propAudioSource.Play();
        }

        /// <summary>
        /// 如果角色收集到道具后，执行这个方法，记录当前道具的数量
        /// </summary>
        public void AddRoyaleProp(int propID, int count)
        {
            if (propDic.ContainsKey(propID))                      //字典中如果有当前道具，则数量上升
            {
                // Adding is capped at CarryCount: holding 40 of a prop with a limit of 50 and
                // adding 25 gives 65, which is cut to 50. The first pickup of a new prop stores
                // the count without a cap check.
                propDic[propID] += count;
                RoyalePropData rpd = GameData.getSingleData<RoyalePropData>(propID);
                if (propDic[propID] > rpd.CarryCount)          //判断是否大于，携带上限，大于从新赋值，设置为携带上上限
                {
                    propDic[propID] = rpd.CarryCount;
                }
            }
            else
            {
                propDic.Add(propID, count);
            }

            // The prop panel refreshes only in Royale, and only when this tank is the local
            // character and the panel exists.
            if (GlobalManager.modeCategory == ModeCategory.Royale && uce != null && cb.character == LocalPlayerInstance && uce.restorePanel != null)
            {
                RestorePanel rp = uce.restorePanel.GetComponent<RestorePanel>();
                rp.ShowAndRefreshRoyalePropPanel();
            }
        }

        /// <summary>
        /// 如果角色道具达到最大数量，不执行碰撞收集道具方法
        /// </summary>
        /// <param name="propID"></param>
        /// <returns></returns>
        public bool PropIsFull(int propID)
        {
            bool isFull = false;
            if (propDic.ContainsKey(propID))
            {
                RoyalePropData rpd = GameData.getSingleData<RoyalePropData>(propID);
                // Counts as full only when the count equals CarryCount exactly; a prop never
                // picked up counts as not full.
                if (propDic[propID] == rpd.CarryCount)
                {
                    isFull = true;
                }
            }
            return isFull;
        }

        /// <summary>
        /// 道具是否可以使用判断
        /// </summary>
        /// <param name="propID"></param>
        /// <returns></returns>
        public bool PropCanUse(int propID)
        {
            bool canUse = false;
            if (propDic.ContainsKey(propID))
            {
                int count = propDic[propID];
                // Usable when at least one is held; a missing key means none are held.
                if (count >= 1)
                {
                    canUse = true;
                }
            }
            return canUse;
        }

        /// <summary>
        /// 使用道具数量判断
        /// </summary>
        /// <param name="propID"></param>
        public void UseProp(int propID)
        {
            // Takes away exactly one, and only when one is held, so counts never go below zero
            // here; the panel refresh runs either way.
            if (PropCanUse(propID))
            {
                propDic[propID] -= 1;
            }
            if (GlobalManager.modeCategory == ModeCategory.Royale && uce != null && cb.character == LocalPlayerInstance && uce.restorePanel != null)
            {
                RestorePanel rp = uce.restorePanel.GetComponent<RestorePanel>();
                rp.ShowAndRefreshRoyalePropPanel();
            }
        }
    }

}
