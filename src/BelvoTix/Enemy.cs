/*
 * Drives a computer-controlled tank that every client shows, and only the owning client
 * (rangerView.isMine) makes its choices. Start sets up looks, stats and timers, and sends each
 * random pick to the other clients through RPCs. Update then runs the behaviour each frame. Every
 * SEARCHINTERVAL seconds it picks a target: the Royale safe place or a nearby tank. The distance
 * to that target decides whether the tank drives at it, wanders and fires, or only wanders. Most
 * state changes are applied locally first and then sent as an RPC to Others, so every client ends
 * up in the same state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Tanks.Effects;
using RangerNet;
using Tanks.Utilities;
using Tanks.LifeCycle;
using Tanks.Lighting;
using Tanks.CameraControl;
using Tanks.Utils;

namespace BelvoTix
{
    /// <summary>
    /// Enemy tank driven by the owner's logic. Non-owners receive its choices (name, skin, stats,
    /// level-ups, death, respawn) only through the RunRPC methods below.
    /// </summary>
    public class Enemy : Tank
    {   

        /// <summary>
        /// Seconds between new random wander headings in moveEnemy.
        /// </summary>
        private const float MOVETHINKTIME = 3f;

        /// <summary>
        /// Seconds between target searches in Update.
        /// </summary>
        private const float SEARCHINTERVAL = 2f;

        /// <summary>
        /// Search radius. It is also the outer edge of the 35..45 band in which the tank drives
        /// straight at its target.
        /// </summary>
        private const float SERCHRANGER = 45f;

        /// <summary>
        /// Not read by any method in this class.
        /// </summary>
        private const float STOPCHECKTIME = 2f;

        /// <summary>
        /// Default radius of the random disc that fire points are scattered over.
        /// </summary>
        public const float MAX_SHOOT_ACCURACY = 15f;

        public const float MIN_SHOOT_ACCURACY = 0f;

        public const int EXP_ADD_SPEED_PER_SECOND_MIN = 15;

        public const int EXP_ADD_SPEED_PER_SECOND_MAX = 55;

        /// <summary>
        /// Radius of the aim scatter. With the default of 15, a shot lands up to 15 units from the
        /// target's position.
        /// </summary>
        public float shootAccuracy = MAX_SHOOT_ACCURACY;

        /// <summary>
        /// Experience added every 5 seconds by AddExpInterval. Rolled once in Awake.
        /// </summary>
        public int expAddSpeed;
        
        /// <summary>
        /// Multiplier applied to every EnemyData stat in setData, and sent with the ID to the other
        /// clients.
        /// </summary>
        public float abilityRate;

        /// <summary>
        /// Current target. It is either a tank found by searchEnemy or the safe place in Royale,
        /// and it is null when nothing is in range.
        /// </summary>
        [NonSerialized]
        public GameObject target = null;

        /// <summary>
        /// Time of the last target search, used against SEARCHINTERVAL.
        /// </summary>
        private float searchBackupTime;
        /// <summary>
        /// Time of the last wander heading change, used against MOVETHINKTIME.
        /// </summary>
        private float moveBackupTime;
        /// <summary>
        /// When true, the random decoration roll in Start is skipped.
        /// </summary>
        public bool isPrincess = false;
        /// <summary>
        /// Wander heading in degrees around the y axis. The hull turns towards it in moveEnemy.
        /// </summary>
        private float rotationAngle;
        
        private void Awake()
        {                      
            damageOutlineFlash = gameObject.GetComponent<DamageOutlineFlash>();
            uce = GameObject.Find("UI").GetComponent<UIControllerExtend>();
            // Unity's integer Random.Range excludes its maximum, so the +1 makes the roll 15..55
            // inclusive.
            int expSpeed = UnityEngine.Random.Range(EXP_ADD_SPEED_PER_SECOND_MIN, EXP_ADD_SPEED_PER_SECOND_MAX + 1);
            this.expAddSpeed = expSpeed;
            this.cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
        }

        private void Start()
        {
            // Builds a layer mask from these five layer names and stores it in the inherited
            // m_PhysicsMask field.
            m_PhysicsMask = LayerMask.GetMask(new string[]
            {
                "Players",
                "Projectiles",
                "Powerups",
                "DestructibleHazards",
                "Decorations"
            });
            searchBackupTime = Time.time;
            // rangerView.ID is shared by every client, so every client gives this tank the same
            // object name.
            name = "Enemy-" + rangerView.ID;

            // Only the owner rolls the random looks and stats. The other clients receive the
            // results through the RPC calls in this block.
            if (rangerView.isMine)
            {
                rotationAngle = MathUtils.GetRandomNumber(0, 360);
                string flagName = string.Empty;
                if (cb.IsShowIamge)
                {
                    // A coin flip picks either the first flag name or a random entry from the flag
                    // list.
                    int hasFlag = MathUtils.GetRandomNumber(0, 2);
                    if (hasFlag == 0)
                    {
                        flagName = NameUtils.FLAG_NAMES[0];
                    }
                    else
                    {
                        int iconIndex = MathUtils.GetRandomNumber(0, NameUtils.FLAG_NAMES.Length - 1);
                        flagName = NameUtils.FLAG_NAMES[iconIndex];
                    }
                }
                // ktIndex is one shared roll. When it is above 8, the tank gets the wider skin
                // range and, outside Royale, a random decoration.
                int ktIndex = MathUtils.GetRandomNumber(1, 10);
                string name = NameUtils.getRandomChineseName(flagName);
                SetNameRPC(new System.Object[] { name, flagName });
                rangerView.RPC("SetNameRPC", CustomTarget.Others, new System.Object[] { name, flagName });

                // Sends ID and abilityRate only to other clients. Their SetPropertyRPC fills
                // abilityDic there, while the owner fills it a few lines below, so no client fills
                // it twice.
                SetProperty();
                
                // In Team mode the camp is sent instead of a skin, so team tanks get no random
                // skin here.
                if (GlobalManager.modeCategory == ModeCategory.Team)
                {
                    SetCamp(new System.Object[] { this.Camp });
                    this.rangerView.RPC("SetCamp", CustomTarget.Others, new System.Object[] { this.Camp });
                }
                else if(ktIndex>8)
                {
                    int skinId = MathUtils.GetRandomNumber(1, 9);
                    SetSkin(new System.Object[] { skinId });
                    rangerView.RPC("SetSkin", CustomTarget.Others, new System.Object[] { skinId });
                }
                else
                {
                    int skinId = MathUtils.GetRandomNumber(1, 6);
                    SetSkin(new System.Object[] { skinId });
                    rangerView.RPC("SetSkin", CustomTarget.Others, new System.Object[] { skinId });
                }

                if (ktIndex > 8&& !isPrincess && GlobalManager.modeCategory != ModeCategory.Royale)
                {
                    int decorationIndex = MathUtils.GetRandomNumber(1, 19);
                    SetDecoration(new System.Object[] { decorationIndex });
                    rangerView.RPC("SetDecoration", CustomTarget.Others, new System.Object[] { decorationIndex });
                }

                // In Royale every enemy gets decoration 7. Update later replaces it when the tank
                // lands.
                if (GlobalManager.modeCategory == ModeCategory.Royale)
                {
                    SetDecoration(new System.Object[] { 7 });
                    rangerView.RPC("SetDecoration", CustomTarget.Others, new System.Object[] { 7 });
                }

                // Starting health comes from LifeBase, which setData has already scaled by
                // abilityRate.
                GetComponent<TankHealth>().m_StartingHealth = LifeBase;
                EnemyData eData = GameData.getSingleData<EnemyData>(ID);
                if (eData != null)
                {
                    foreach (var aID in eData.Abilitys)
                    {
                        // Every special ability starts at level 0. LevelUp raises entries by one
                        // and stops picking an entry once it reaches 3.
                        abilityDic.Add(aID, 0);
                    }
                }
            }
            // This part runs on every client, so level counting and base ability levels stay the
            // same on all of them.
            this.Level = 1;
            List<BaseAbilityData> baseAbilitys = GameData.getAllData<BaseAbilityData>();
            foreach (BaseAbilityData aData in baseAbilitys)
            {
                baseAbilityDic.Add(aData.ID, 0);
            }
            // Experience every 5 s starting after 5 s, shells every 10 s starting after 15 s, and
            // life recovery every second starting at once.
            InvokeRepeating("AddExpInterval", 5, 5);
            InvokeRepeating("AddShellInterval", 15, 10);
            InvokeRepeating("LifeRecoveryHandle", 0.0f, 1f);
            if (GlobalManager.modeCategory == ModeCategory.Royale)
            {
                if (rangerView != null && rangerView.isMine)
                {
                    // The poison tick is scheduled only on the owner, and only in Royale.
                    InvokeRepeating("PosionHandle", 5f, 5f);
                }
            }
        }

        private void AddShellInterval()
        {
            if (rangerView != null && rangerView.isMine)
            {
                // Gives this tank 5 of the shell prop. Update then uses one shell per shot in
                // Royale.
                this.AddRoyaleProp(SHELL_PROP_ID, 5);
            }
        }

        private void AddExpInterval()
        {
            if (rangerView != null && rangerView.isMine)
            {
                // Score gets three fifths of the experience, using integer division. For example,
                // expAddSpeed 37 gives 37*3/5 = 111/5 = 22.
                this.AddExperience(expAddSpeed);
                this.TotalScore += expAddSpeed * 3 / 5;
            }
        }

        public void SetProperty()
        {
            // Sent only to other clients. The owner has already set ID and abilityRate locally.
            this.rangerView.RPC("SetPropertyRPC", CustomTarget.Others, new System.Object[] { this.ID, this.abilityRate});
        }

        /// <summary>
        /// Runs on the other clients. It loads the EnemyData for the received ID, scales it by the
        /// received rate, and opens every special ability at level 0.
        /// </summary>
        [RunRPC]
        public void SetPropertyRPC(object[] param)
        {          
            this.ID = (int)param[0];
            this.abilityRate = (float)param[1];
            
            if (ID > 0)
            {
                EnemyData eData = GameData.getSingleData<EnemyData>(ID);
                if (eData != null)
                {
                    this.setData(eData, abilityRate);
                    foreach (var aID in eData.Abilitys)
                    {
                        abilityDic.Add(aID, 0);
                    }
                }
            }
        }
        
        private void Update()
        {
            buffUpdate();
            // Movement, targeting and firing run only on the owner. Other clients just follow the
            // networked transform.
            if (RangerNetwork.room != null && rangerView.isMine)
            {
                if (target != null)
                {
                    var distance = Vector3.Distance(target.transform.position, this.transform.position);
                    // Between 35 and SERCHRANGER the tank turns hull and turret to face the target
                    // and drives straight at it.
                    if (distance >= 35 && distance <= SERCHRANGER)
                    {
                        Vector3 newDirection = target.transform.position - this.transform.position;
                        this.transform.forward = newDirection;
                        this.turrent.transform.forward = newDirection;
                        // Translate moves in local space, so forward means the hull's facing.
                        // Speed is MoveSpeed/20 units per second, so MoveSpeed 100 gives 5 units a
                        // second.
                        this.transform.Translate(new Vector3(Vector3.forward.x, 0f, Vector3.forward.z) * Time.deltaTime * this.MoveSpeed / 20);
                    }
                    else if (distance < 35)
                    {
                        this.moveEnemy();
                        if (this.CanFire())
                        {
                            // Picks a fire point at a random spot in a disc of radius
                            // shootAccuracy around the target. The shot distance is then clamped
                            // to the range MIN_DISTANCE..AttackRange.
                            Vector2 accuracyCircle = UnityEngine.Random.insideUnitCircle * this.shootAccuracy;
                            Vector3 firePoint = target.transform.position + new Vector3(accuracyCircle.x, 0, accuracyCircle.y);
                            float fireDistance = Vector3.Distance(firePoint, this.transform.position);
                            if (fireDistance > AttackRange)
                            {
                                fireDistance = AttackRange;
                            }
                            if (fireDistance < MIN_DISTANCE)
                            {
                                fireDistance = MIN_DISTANCE;
                            }
                            // When the target is closer than the scatter radius, the turret faces
                            // the target itself instead of the scattered point.
                            if (distance <= this.shootAccuracy)
                            {
                                Vector3 newDirection = target.transform.position - this.transform.position;
                                this.turrent.transform.forward = newDirection;
                            }
                            else
                            {
                                Vector3 newDirection = firePoint - this.transform.position;
                                this.turrent.transform.forward = newDirection;
                            }
                            // A uniform roll over 0..1.5, capped at 1. Any roll above 1 becomes
                            // exactly 1, which happens about a third of the time.
                            var delayTime = UnityEngine.Random.Range(0f, 1.5f);
                            if (delayTime > 1)
                            {                            
                                delayTime = 1;
                            }
                            this.Fire(fireDistance, delayTime);
                            if (GlobalManager.modeCategory == ModeCategory.Royale)
                            {                              
                                this.UseProp(SHELL_PROP_ID);
                            }
                        }
                    }
                    else if (distance > SERCHRANGER)
                    {
                        if (target.tag == "SafePlace")
                        {

                            Vector3 newDirection = target.transform.position - this.transform.position;
                            this.transform.forward = newDirection;
                            this.turrent.transform.forward = newDirection;
                            this.transform.Translate(new Vector3(Vector3.forward.x, 0f, Vector3.forward.z) * Time.deltaTime * this.MoveSpeed / 20);
                        }
                        else
                        {
                            this.moveEnemy();
                        }
                    }
                }
                else
                {
                    this.moveEnemy();
                }

                // Every SEARCHINTERVAL seconds the tank picks a target again. In Royale, a tank
                // outside the safe radius targets the safe place. When that happens
                // needSearchEnemy becomes true and the enemy search is skipped.
                if (Time.time > searchBackupTime + SEARCHINTERVAL)
                {
                    var needSearchEnemy = false;
                    RoyaleController royaleCtrl = this.cb as RoyaleController;
                    if (royaleCtrl != null && !royaleCtrl.isSafePlaceDisappear&&royaleCtrl.safePlaceRadius != 0)
                    {
                       
                        GameObject safePlace = GameObject.FindGameObjectWithTag("SafePlace");
                        if (safePlace != null)
                        {
                            float distance = Vector3.Distance(this.transform.position, safePlace.transform.position);
                            if (distance > royaleCtrl.safePlaceRadius)
                            {
                                this.target = safePlace;
                                needSearchEnemy = true;
                            }
                        }
                    }
                    if (!needSearchEnemy)
                    {
                        this.searchEnemy();
                    }
                    searchBackupTime = Time.time;
                    if (this.target != null)
                    {

                        // Travel abilities fire only when a target exists after the search.
                        // AbilityExcute applies each ability's cooldown.
                        foreach (var ability in this.Abilitys)
                        {
                            if (ability.AbilityCategory.TriggerScene == TriggerScene.Travel)
                            {
                                this.AbilityExcute(ability);
                            }
                        }
                    }
                }

                    // Claims experience cubes and props within MagneticRange that no one has
                    // claimed yet. Each claimed item then moves towards this tank on its own.
                    var targets = Physics.OverlapSphere(transform.position, MagneticRange);
                    foreach (var hit in targets)
                    {
                        if (hit.tag.Equals("ExperienceCube")
                             || hit.tag.Equals("Prop")
                             )
                        {
                            PropMoveHandle handle = hit.GetComponent<PropMoveHandle>();
                            if (handle.target == null)
                            {
                                handle.target = base.gameObject;
                            }
                        }
                    }

                    this.FireSuppressionFire();

            }


            // Royale landing. The first time the tank's height drops to 1 or below, the drop
            // decoration is removed. The owner then rolls for a new one with the same over-8
            // chance as Start. isLand keeps this from running again.
            if (isLand == false&&GlobalManager.modeCategory == ModeCategory.Royale)
            {
                if (transform.position.y <= 1)
                {
                    if (m_AttachedDecoration)
                    {
                        Destroy(m_AttachedDecoration);
                    }
                    if (rangerView != null && rangerView.isMine)
                    {
                        var ktIndex = MathUtils.GetRandomNumber(1, 10);
                        if (ktIndex > 8)
                        {
                            var decorationIndex = MathUtils.GetRandomNumber(1, 19);
                            SetDecoration(new System.Object[] { decorationIndex });
                            rangerView.RPC("SetDecoration", CustomTarget.Others, new System.Object[] { decorationIndex });

                        }

                    }                    
                    this.isLand = true;
                }
            }
            // Resets the UI canvas to a fixed world rotation every frame, so it does not turn with
            // the hull.
            this.uiCanvas.transform.rotation = Quaternion.Euler(new Vector3(-40.0f, -120.0f, 0.0f));
        }

        /// <summary>
        /// Targets the safe place when the tank is outside realSafePlaceRadius. It does no search
        /// and does not reset the timer.
        /// </summary>
        private void GoToSafeCircle()
        {
            RoyaleController royaleCtrl = this.cb as RoyaleController;
            if (royaleCtrl != null && !royaleCtrl.isSafePlaceDisappear&&royaleCtrl.realSafePlaceRadius != 0)
            {
                GameObject safePlace = GameObject.FindGameObjectWithTag("SafePlace");
                if (safePlace != null)
                {
                    var distance = Vector3.Distance(this.transform.position, safePlace.transform.position);                   
                    if (distance > royaleCtrl.realSafePlaceRadius)
                    {
                        this.target = safePlace;
                    }
                }
            }
        }

        /// <summary>
        /// True when the hull's yaw is about opposite the wander heading, that is, the difference
        /// lies strictly between 150 and 210 degrees either way. For example, heading 10 and yaw
        /// 190 give -180, so it returns true.
        /// </summary>
        public bool IsForwordBack()
        {
            var angel = this.rotationAngle - this.transform.localRotation.eulerAngles.y;
            if (angel > 150 && angel < 210
                || angel < -150 && angel > -210)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Wander movement, which runs only while IsWalk is set. Every MOVETHINKTIME seconds it
        /// picks a new random heading. It also lifts the tank back to y = 0 if it has sunk below.
        /// </summary>
        private void moveEnemy()
        {
            if (IsWalk)
            {
                if (Time.time - moveBackupTime > MOVETHINKTIME)
                {
                    this.moveBackupTime = Time.time;
                    this.rotationAngle = MathUtils.GetRandomNumber(0, 360);
                    if (this.transform.position.y < 0)
                    {
                        this.transform.position = new Vector3(this.transform.position.x, 0f, this.transform.position.z);
                    }
                }

                // The hull turns towards the heading at 90 degrees a second. The turret's world
                // direction is saved and put back afterwards, so hull turning does not move its
                // aim.
                Vector3 backUp = this.turrent.transform.forward;
                float step = 90 * Time.deltaTime;
                Quaternion rotation = Quaternion.Euler(0, rotationAngle, 0);
                this.transform.localRotation = Quaternion.RotateTowards(this.transform.localRotation, rotation, step);
                this.turrent.transform.forward = backUp;

                if (this.IsStop)
                {
                    // While IsStop is set the tank crawls at a fixed 1.5 units a second instead of
                    // MoveSpeed/20.
                    this.transform.Translate(new Vector3(Vector3.forward.x, 0f, Vector3.forward.z) * Time.deltaTime * 1.5f);
                }
                else
                {
                    this.transform.Translate(new Vector3(Vector3.forward.x, 0f, Vector3.forward.z) * Time.deltaTime * this.MoveSpeed / 20);
                }
            }
        }

        public override void Dead(string attackName, string tartgetName, KillCategory killCategory)
        {
            // Deaths after the game has ended are ignored. Otherwise the death runs locally and is
            // sent to the other clients.
            if (cb.gameState == GameState.End)
            {
                return;
            }
            this.RPCEnemyDead(new object[] {attackName, tartgetName, killCategory});
            rangerView.RPC("RPCEnemyDead", CustomTarget.Others, new object[] { attackName, tartgetName, killCategory });
        }

        /// <summary>
        /// Runs on every client. It counts the death, shows kill tips, and lowers the owner's score
        /// by TANK_DEAD_EXPERIENCE, with a floor of 0.
        /// </summary>
        [RunRPC]
        public void RPCEnemyDead(object[] param)
        {
            print("enemy dead!!");
            this.DeadCount += 1;
            var attackName = param[0] as string;
            var targetName = param[1] as string;
            var killCategory = (KillCategory)param[2];
            base.ShowKillTips(attackName, targetName, killCategory);

            if (this.rangerView != null && this.rangerView.isMine)
            {
                this.TotalScore -= TANK_DEAD_EXPERIENCE;
                if (this.TotalScore < 0)
                {
                    this.TotalScore = 0;
                }
            }

            if (this.cb != null && this.cb.character != null)
            {
                // The explosion and screen shake play only when this is the local character or
                // lies within 30 units of it.
                if (this.cb.character == base.gameObject || Vector3.Distance(this.cb.character.transform.position, this.transform.position) < 30.0)
                {
                    Instantiate(this.tankExplosinPrefabs, this.transform.position, Quaternion.identity);
                    ScreenShakeController.s_Instance.DoShake(base.gameObject.transform.position, m_ExplosionSettings.shakeMagnitude, 0.5f);
                }
            }

            if (cb != null)
            {
                // Each mode handles the body differently. Training and Defense destroy it. Team
                // and Melee deactivate it so it can respawn. Royale removes it locally, and the
                // owner scatters its props.
                if (GlobalManager.modeCategory == ModeCategory.Training)
                {
                    Destroy(base.gameObject);
                }
                else if (GlobalManager.modeCategory == ModeCategory.Team)
                {
                    base.gameObject.SetActive(false);
                    this.ContinuousKillCount = 0;
                    removeAllBuff();
                    if (m_AttachedDecoration)
                    {
                        Destroy(m_AttachedDecoration);
                    }
                    if (rangerView.isMine)
                    {
                        RemoveFromResourcePoint();
                    }
                }
                else if (GlobalManager.modeCategory == ModeCategory.Melee)
                {
                    base.gameObject.SetActive(false);
                    this.ContinuousKillCount = 0;
                    removeAllBuff();
                    if (m_AttachedDecoration)
                    {
                        Destroy(m_AttachedDecoration);
                    }
                }
                else if (GlobalManager.modeCategory == ModeCategory.Defense)
                {
                    cb.enemys.Remove(this);
                    Destroy(gameObject);
                }
                else if (GlobalManager.modeCategory == ModeCategory.Royale)
                {
                    RangerNetwork.DestoryLocal(gameObject);
                    if (rangerView.isMine)
                    {
                        BurstOutProp();
                    }
                }
            }

            if (GlobalManager.modeCategory == ModeCategory.Melee
                || GlobalManager.modeCategory == ModeCategory.Team)
            {
                // In Melee and Team the owner scatters props and respawns the tank through
                // EnemyReset after 3 seconds.
                if (rangerView.isMine)
                {
                    BurstOutProp();
                    base.Invoke("EnemyReset", 3f);
                }
            }
        }

        /// <summary>
        /// Picks a respawn point: a random map point in Melee, or a birth point for the camp in
        /// Team. In any other case, or when cb is not a TeamController, it stays at the origin.
        /// Position and decoration go to every client.
        /// </summary>
        private void EnemyReset()
        {
            Vector3 point = new Vector3();
            if (GlobalManager.modeCategory == ModeCategory.Melee)
            {
                point = this.cb.GetMapRandomPosition();
            }
            else if (GlobalManager.modeCategory == ModeCategory.Team)
            {
                TeamController tCb = cb as TeamController;
                if(tCb != null)
                {
                    point = tCb.GetBirthRandomPos(Camp);
                }            
            }
            ResetPlayerRPC(new System.Object[]
            {
                      RangerNet.SVector3.VToSV(point), currentDecorationID
            });
            rangerView.RPC("ResetPlayerRPC", CustomTarget.Others, new System.Object[]
            {
                        RangerNet.SVector3.VToSV(point), currentDecorationID
            });
        }

        /// <summary>
        /// Rebuilds target from scratch. Tanks tagged "Tank" are added to tList before tanks tagged
        /// "Enemy", so the first tNum entries are tanks and the next eNum are enemies. The index
        /// math at the end depends on that order.
        /// </summary>
        private void searchEnemy()
        {
            this.target = null;
            var tList = new List<TargetDistance>();
            GameObject[] tanks = GameObject.FindGameObjectsWithTag("Tank");
            GameObject[] enemys = GameObject.FindGameObjectsWithTag("Enemy");
            int tNum = 0;
            int eNum = 0;
            foreach (var tank in tanks)
            {
                if (tank == this.gameObject)
                {
                    continue;   
                }
                // In Team and Defense, tanks of this tank's own camp are skipped.
                if (GlobalManager.modeCategory == ModeCategory.Team
                    || GlobalManager.modeCategory == ModeCategory.Defense)
                {
                    var otherTank = tank.GetComponent<Tank>();
                    if (otherTank.Camp == this.Camp)
                    {
                        continue;
                    }
                }
                var distance = Vector3.Distance(tank.transform.position, this.transform.position);
                if (distance <= SERCHRANGER)
                {
                    TargetDistance target = new TargetDistance { Target = tank, Distance = distance };
                    tNum++;
                    tList.Add(target);
                }
            }
            foreach (var enemy in enemys)
            {
                if (enemy == this.gameObject)
                {
                    continue;
                }
                if (GlobalManager.modeCategory == ModeCategory.Team
                    || GlobalManager.modeCategory == ModeCategory.Defense)
                {
                    var otherTank = enemy.GetComponent<Tank>();
                    if (otherTank.Camp == this.Camp)
                    {
                        continue;
                    }
                }
                var distance = Vector3.Distance(enemy.transform.position, this.transform.position);
                if (distance <= SERCHRANGER)
                {
                    TargetDistance target = new TargetDistance { Target = enemy, Distance = distance };
                    eNum++;
                    tList.Add(target);
                }
            }
            if (tNum > 0 || eNum > 0)
            {
                // One roll of 1..10 chooses the pool. Above 2, or when there are no Enemy-tagged
                // candidates, a Tank-tagged one is chosen if any exists. Otherwise an Enemy-tagged
                // one is chosen, offset by tNum into the list.
                int ktIndex = MathUtils.GetRandomNumber(1, 10);
                if (ktIndex > 2||eNum == 0)
                {
                    if (tNum > 0)
                    {
                        int index = MathUtils.GetRandomNumber(0, tNum - 1);
                        this.target = tList[index].Target;
                        return;
                    }
                }
                if (eNum > 0)
                {
                    int index = MathUtils.GetRandomNumber(0, eNum - 1);
                    this.target = tList[tNum + index].Target;
                }
            }
        }
        
        /// <summary>
        /// Scales every EnemyData stat by rate and writes both the current and the Base value.
        /// Integer stats are truncated. For example, MoveSpeed 7 at rate 1.5 gives 10.
        /// </summary>
        public void setData(EnemyData data, float rate)
        {
            this.ID = data.ID;
            this.Life = (int)(data.Life * rate);
            this.LifeBase = (int)(data.Life * rate);
            this.MoveSpeed = (int)(data.MoveSpeed * rate);
            this.MoveSpeedBase = (int)(data.MoveSpeed * rate);
            this.ShootSpeed = (int)(data.ShootSpeed * rate);
            this.ShootSpeedBase = (int)(data.ShootSpeed * rate);
            this.Power = (int)(data.Power * rate);
            this.PowerBase = (int)(data.Power * rate);    
            this.ExplosionRange = (float)data.ExplosionRange * rate;
            this.ExplosionRangeBase = (float)data.ExplosionRange * rate;
            this.AttackRange = (float)data.AttackRange * rate;
            this.AttackRangeBase = (float)data.AttackRange * rate;    
            this.MagneticRange = (float)data.MagneticRange * rate;
            this.MagneticRangeBase = (float)data.MagneticRange * rate;    
            this.LifeRecovery = (int)(data.LifeRecovery * rate);
            this.LifeRecoveryBase = (int)(data.LifeRecovery * rate);
       
            this.ViewSize = (int)((float)data.ViewSize * rate);
            this.ViewSizeBase = (int)((float)data.ViewSize * rate);
            this.Vampire = (float)data.Vampire * rate;
            this.VampireBase = (float)data.Vampire * rate;
            this.Armor = (int)(data.Armor * rate);
            this.ArmorBase = (int)(data.Armor * rate);
            this.ArmorPenetration = (float)data.ArmorPenetration * rate;
            this.ArmorPenetrationBase = (float)data.ArmorPenetration * rate;
            this.ExperienceSpeed = (float)data.ExperienceSpeed * rate;
            this.ExperienceSpeedBase = (float)data.ExperienceSpeed * rate;
            this.CollisionDamage = (int)(data.CollisionDamage * rate);
            this.CollisionDamageBase = (int)(data.CollisionDamage * rate);
       
            this.DodgeChance = data.DodgeChance * rate;
            this.DodgeChanceBase = data.DodgeChance * rate;

            this.CritChance = data.CritChance * rate;
            this.CritChanceBase = data.CritChance * rate;

            this.abilityRate = rate;
        }

        /// <summary>
        /// Owner-side level up. Levels that are not multiples of 3 raise a random base ability
        /// below level 3. Multiples of 3 raise a random special ability below level 3. From level
        /// 1: level 2 is base, 3 is special, 4 is base.
        /// </summary>
        public override void LevelUp()
        {
            this.Level += 1;          

            int levelUpType = 0;
            int levelUpId = 0;
            if ((this.Level) % 3 != 0)
            {
                List<KeyValuePair<int, int>> baseList = this.baseAbilityDic.Where(a => a.Value != 3).ToList<KeyValuePair<int, int>>();
                int nIndex = UnityEngine.Random.Range(0, baseList.Count);
                KeyValuePair<int, int> baseValue = baseList[nIndex];
                int baseId = baseValue.Key;
                AbilityHandle(baseId);
                this.baseAbilityDic[baseId] = this.baseAbilityDic[baseId] + 1;
                levelUpId = baseId;
            }
            else
            {
                List<KeyValuePair<int, int>> nList = this.abilityDic.Where(a => a.Value != 3).ToList<KeyValuePair<int, int>>();
                int nIndex = UnityEngine.Random.Range(0, nList.Count);
                int id = nList[nIndex].Key;
                this.abilityDic[id] = this.abilityDic[id] + 1;
                this.AbilityLevelUp(id, this.abilityDic[id]);
                levelUpId = id;
                levelUpType = 1;
            }
                          
            // Sends the chosen type and ID so other clients apply the same upgrade instead of
            // rolling their own.
            this.rangerView.RPC("LevelUpRPC", CustomTarget.Others, new object[] { levelUpType, levelUpId});
        }

        /// <summary>
        /// Mirrors LevelUp on other clients. Type 0 is a base ability and type 1 a special ability,
        /// using the ID that was received.
        /// </summary>
        [RunRPC]
        private void LevelUpRPC(object[] param)
        {
            this.Level += 1;
            int levelUpType = (int)param[0];
            int levelUpId = (int)param[1];
            if (levelUpType == 0)
            {
                AbilityHandle(levelUpId);
                this.baseAbilityDic[levelUpId] = this.baseAbilityDic[levelUpId] + 1;
            }
            else if (levelUpType == 1)
            {
                this.abilityDic[levelUpId] = this.abilityDic[levelUpId] + 1;
                AbilityLevelUp(levelUpId, this.abilityDic[levelUpId]);
            }
        }

        /// <summary>
        /// Loads the ability data for this category and level. It removes the first entry of the
        /// same category before adding, so the new level replaces the old one.
        /// </summary>
        public void AbilityLevelUp(int categoryID, int level)
        {
            Ability singleData = Ability.getSingle(categoryID, level);
            singleData.ReleaseUnit = this;
            var currAb = Abilitys.FirstOrDefault(a => a.AbilityCategory.ID == categoryID);
            if (currAb != null)
            {
                Abilitys.Remove(currAb);
            }
            Abilitys.Add(singleData);
        }

        public void AbilityExcute(Ability ability)
        {
            // A ReleaseTime of 0 means the ability has never been used. Otherwise the cooldown
            // must have passed. For example, CoolingTime 8 after a release at 20 allows the next
            // release only after time 28.
            bool canRelease = (ability.ReleaseTime == 0 || (Time.time - ability.ReleaseTime) > ability.CoolingTime);
            if (canRelease)
            {
                ability.ReleaseTime = Time.time;
                ability.ReleaseUnit = this;
                ability.execute();
            }
        }
    }
}
