/*
 * Runs a battle-royale match on top of ControllerBase. Start seeds the room kill counter, AI
 * opponents and loot on the master client, and Update steps a RoyaleState machine from aircraft
 * flight through parachuting, timed safe-zone rounds and game over. Most phases are keyed to the
 * inherited timeCache clock: AI spawns are delayed by PARACHUTE_START to PARACHUTE_END seconds, a
 * single bomb event fires when timeCache hits 40, and the safe zone appears at 75, shrinks at 155
 * and 195 and vanishes at 235. TipRefresh and Refresh take turns as each of those values is hit.
 * ExecutePersonCount polls GetPlayerAndAICount and switches to GameOver once one or fewer remain;
 * CaluateResult then turns the rank into gold, stars and stats before the end panel shows and the
 * room is left.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RangerNet;

namespace BelvoTix
{
    /// <summary>
    /// timeCache, maxPlayerCount, character, enemys and mapSize are used here without being
    /// declared in this class, so they are inherited through ControllerBase; timeCache is the clock
    /// every timed step below compares against.
    /// </summary>
    public class RoyaleController : ControllerBase
    {

        /// <summary>
        /// Found in Start from the object named UI. It receives HUD calls such as ShowAircraftUI
        /// and ParachuteClick, and its kill and death texts are written from the tank event
        /// handlers in Parachute.
        /// </summary>
        [System.NonSerialized]
        public RoyaleUIController ruc;

        /// <summary>
        /// 总共杀死的敌人数目 玩家
        /// </summary>
        [System.NonSerialized]
        public int totalKillCount;

        /// <summary>
        /// First-round safe radius, set at timeCache 75; the two constants below replace it at 155
        /// (80) and 195 (40).
        /// </summary>
        public const float DEFAULT_SAFE_RADIUS = 120f;
        /// <summary>
        /// Radius around bombPlaceCenterPoint within which SpawBombPoint scatters each bomb point.
        /// </summary>
        public const float DEFAULT_Bomb_RADIUS = 100f;
        public const float TwoRound_SAFE_RADIUS = 80f;
        public const float ThreeRound_SAFE_RADIUS = 40f;
        /// <summary>
        /// 安全区雷电执行的攻击间隔
        /// </summary>
        public int safePoisonInterval = 30;
        private const int SAFE_PLACE_EXECUTE_INTERVAL = 20;
        /// <summary>
        /// Both bounds are seconds of real delay for AI spawns in SpawComputer. PARACHUTE_END is
        /// also the timeCache value at which the player is parachuted automatically and after which
        /// survivors are counted from scene tags.
        /// </summary>
        private const float PARACHUTE_START = 2;
        private const float PARACHUTE_END = 35;
        //游戏结束后，产生20经验
        public const int GRADE_EXPERIENCE = 20;
        #region aircraft相关

        /// <summary>
        /// Instantiated locally, not over the network, when Update reaches the Start state.
        /// </summary>
        public GameObject aircraftPrefab;
        /// <summary>
        /// Current match phase. Each Update acts on it, and ExecutePersonCount can force GameOver
        /// from any phase except End.
        /// </summary>
        public RoyaleState royaleState;
        /// <summary>
        /// 自动标志生成
        /// </summary>
        public List<GameObject> bulidingPoints;

        /// <summary>
        /// 半径30米范围内生成
        /// </summary>
        public const float PROP_RADIUS = 30;

        #endregion

        #region safePlace相关
        /// <summary>
        /// 剩余的安全区半径
        /// </summary>
        [System.NonSerialized]
        public float safePlaceRadius;
        /// <summary>
        /// 实际的安全区半径 小地图中用到
        /// </summary>
        public float realSafePlaceRadius;
        /// <summary>
        /// 安全区是否已经消失
        /// </summary>
        [System.NonSerialized]
        public bool isSafePlaceDisappear;
        /// <summary>
        /// The master creates this over the network by name at timeCache 75; every client
        /// instantiates it locally as a prefab at 155 and 195 to resize the zone.
        /// </summary>
        public GameObject safePlaceCirclePrefab;
        public GameObject bombPlaceCirclePrefab;
        #endregion

        #region 胜利干活失败相关
        /// <summary>
        /// Set only by ExecutePersonCount when one or fewer remain; it makes CaluateResult use rank
        /// 1.
        /// </summary>
        private bool isKing;
        #endregion

        /// <summary>
        /// Latches true after the first bomb event, so BombControlHandle acts at most once per
        /// match.
        /// </summary>
        private bool isBomb;
        /// <summary>
        /// Chosen by BombControlHandle and read by every delayed SpawBombPoint call, so all bomb
        /// points cluster around one center.
        /// </summary>
        private Vector3 bombPlaceCenterPoint;

        #region 滑行相关
        public List<GameObject> aircraftStartPoints;
        public List<GameObject> aircraftEndPoints;

        /// <summary>
        /// Written by SpawComputer and read by SpawSingleComputer. Start calls SpawComputer only on
        /// the master, which is also the only client that schedules AI spawns.
        /// </summary>
        [System.NonSerialized]
        private float computerAblitityRate;
        [System.NonSerialized]
        private float computerShootAccuracy;

        #endregion

        #region 投弹相关
        public GameObject bombPointPrefab;
        #endregion

        void Start()
        {
            flags = Resources.LoadAll<Sprite>("Graphics/Flags");
            ruc = GameObject.Find("UI").GetComponent<RoyaleUIController>();
            if (RangerNetwork.IsMasterClient)
            {
                // Resets the shared kill counter to 0, so GetPlayerAndAICount starts from
                // maxPlayerCount.
                Hashtable roomHashTable = new Hashtable();
                roomHashTable.Add("ROOM_KILL_COUNT", 0);
                RangerNetwork.room.SetCustomProperties(roomHashTable);
                RangerNetwork.InstantiateSceneObject("RangerNetManager", Vector3.zero);
                SpawComputer();
                //随机刷新环境里面的可拾取道具
                List<RoyalePropData> rpds = GameData.getAllData<RoyalePropData>();
                foreach(GameObject go in bulidingPoints)
                {
                    //向其周围30米方向生成各种百宝箱
                    foreach(RoyalePropData rpd in rpds)
                    {
                        // Each prop entry is tried Count times per building point. For example, 4
                        // points and a Count of 3 give 12 tries for that prop.
                        for (int i = 0; i < rpd.Count; i++)
                        {
                            // Category 0 spawns every time. Any other category spawns only when
                            // MathUtils.GetRandomNumber(0, 1) returns 1.
                            if (rpd.Category == 0)
                            {

                                //药品必然存在
                                Vector2 randomInSide = UnityEngine.Random.insideUnitCircle * PROP_RADIUS;
                                // The offset lies on the XZ plane at ground height. A unit-circle
                                // sample of (0.5, -0.2) scaled by 30 places the prop 15 along x
                                // and -6 along z from the building point.
                                Vector3 canSpwanPos = go.transform.position + new Vector3(randomInSide.x, 0, randomInSide.y);
                                RangerNetwork.InstantiateSceneObject(rpd.Prefabs, canSpwanPos);
                            }
                            else
                            {
                                //武器道具, 百分之50的概率生成武器道具
                                if (MathUtils.GetRandomNumber(0, 1) == 1)
                                {
                                    Vector2 randomInSide = UnityEngine.Random.insideUnitCircle * PROP_RADIUS;
                                    Vector3 canSpwanPos = go.transform.position + new Vector3(randomInSide.x, 0, randomInSide.y);
                                    RangerNetwork.InstantiateSceneObject(rpd.Prefabs, canSpwanPos);
                                }

                            }
                        }
                    }
                }

            }
           
            // Runs on every client. The first count happens after PARACHUTE_END seconds, then one
            // every 5 seconds.
            InvokeRepeating("ExecutePersonCount", PARACHUTE_END, 5);
            RangerNetwork.JoinBattleScene();
            
        }


        /// <summary>
        /// Called on every Update regardless of state. It fires on the first frame where timeCache
        /// equals 40. The center lies within 135 of the origin, and the circle instantiate call is
        /// made on every client. The 50 bomb points are scheduled only on the master, at integer
        /// delays of 0 to 19 seconds, because Random.Range with int arguments excludes the maximum.
        /// That keeps every point ahead of BombEnd at 20.
        /// </summary>
        private void BombControlHandle()
        {
            if (!isBomb && timeCache == 40)
            {
                //毒弹来袭 防御值降低
                TipsUtils.ShowTips(GameData.getText("162"));
                Vector2 randomInSide = Random.insideUnitCircle * 135;

                bombPlaceCenterPoint = new Vector3(randomInSide.x, 0, randomInSide.y);
                RangerNetwork.InstantiateSceneObject(bombPlaceCirclePrefab.name, this.bombPlaceCenterPoint);
                if (RangerNetwork.IsMasterClient)
                {
                    for (int i = 0; i < 50; i++)
                    {
                        int timeDelay = UnityEngine.Random.Range(0, 20);
                        Invoke("SpawBombPoint", timeDelay);
                    }
                }
                Invoke("BombEnd", 20);
                isBomb = true;
            }
        }

        /// <summary>
        /// Places one point within 100 of the stored center. A unit sample of (0.6, 0.8) lands 60
        /// along x and 80 along z from it.
        /// </summary>
        private void SpawBombPoint()
        {
            Vector2 randomInSide = Random.insideUnitCircle * RoyaleController.DEFAULT_Bomb_RADIUS;
            Vector3 bombPointPos = this.bombPlaceCenterPoint + new Vector3(randomInSide.x, 0, randomInSide.y);
            RangerNetwork.InstantiateSceneObject(bombPointPrefab.name, bombPointPos);
        }

        /// <summary>
        /// Runs 20 seconds after the bomb event on each client that scheduled it. Only the local
        /// BombPlace object is removed, and isBomb stays true, so the event never repeats.
        /// </summary>
        private void BombEnd()
        {
            //毒素消失 防御值恢复
            TipsUtils.ShowTips(GameData.getText("163"));

            GameObject bombPlace = GameObject.FindGameObjectWithTag("BombPlace");
            if (bombPlace != null)
            {
                RangerNetwork.DestoryLocal(bombPlace);
            }
        }

        /// <summary>
        /// Only sets the state; Update handles GameOver on its next frame. At timeCache exactly 35
        /// the count still comes from the room property, and from 36 on it comes from tagged
        /// objects.
        /// </summary>
        private void ExecutePersonCount()
        {
            // 直升飞机降落后，开始计算人数多少
            if (timeCache >= PARACHUTE_END && royaleState != RoyaleState.End)
            {
                int personCount = GetPlayerAndAICount();
                if (personCount <= 1)
                {
                    royaleState = RoyaleState.GameOver;
                    isKing = true;
                }
            }
        }

        #region

        /// <summary>
        /// Reached through RoyaleUIController.ParachuteClick, which the Aircraft state also calls
        /// automatically from PARACHUTE_END. The tank spawns at the aircraft's current position
        /// with rate 1, or at the origin when no Aircraft-tagged object exists.
        /// </summary>
        public void Parachute()
        {
            GameObject airGo = GameObject.FindGameObjectWithTag("Aircraft");
            Vector3 pos = new Vector3();
            if (airGo != null)
            {
                pos = airGo.transform.position;
            }
            Tank tank = SpawPlayer(1, pos);
            // These handlers copy the tank's running counts into the HUD. onKill also stores the
            // count in totalKillCount, which later drives kill gold and the kill statistic.
            tank.onDead += (count) =>
            {
                ruc.deadCountText.text = count.ToString();
            };
            tank.onKill += (count) =>
            {
                ruc.killCountText.text = count.ToString();
                totalKillCount = count;
            };
            // Leaving Aircraft here is what stops Update from calling ParachuteClick again on
            // every frame.
            royaleState = RoyaleState.Battle;
        }

        /// <summary>
        /// Uses the first hero marked IsBattle. FirstOrDefault returns null when none is marked,
        /// and uhd.ID then throws, so one battle hero must exist. Rune buffs are applied to the
        /// tank data before spawning. The new object becomes character, which RoyaleUIController
        /// steers.
        /// </summary>
        public override Tank SpawPlayer(float rate, Vector3 pos)
        {
            UserData ud = GlobalManager.getUserData();
            UserHeroData uhd = ud.Heros.FirstOrDefault(a => a.IsBattle == true);

            TankData td = GlobalManager.ApplyRuneBuff(GameData.getSingleData<TankData>(uhd.ID));
            GameObject go = RangerNetwork.Instantiate(td.Prefabs, pos);
            character = go;

            var tank = go.GetComponent<Tank>();
            tank.setData(td, rate);

            // The camera's orthographic size, and with it how much of the map is visible, comes
            // from the chosen tank's ViewSize.
            Camera.main.GetComponent<Camera>().orthographicSize = (float)td.ViewSize;
            InitCameraFollow(go.transform);

            return tank;
        }
        #endregion

        public void SpawComputer()
        {

            UserData ud = GlobalManager.getUserData();
            List<LadderLevelData> lls = GameData.getAllData<LadderLevelData>();
            // The last ladder entry supplies the top rank used as the divisor below; an empty list
            // would make index -1 throw.
            LadderLevelData ladderData = lls[lls.Count - 1];

            // AI strength scales linearly with the user's rank, and the accuracy value scales
            // inversely. With rank 5 out of a top rank of 20 the ratio is 0.25, so the rate is MIN
            // + 0.25 × (MAX − MIN) and the accuracy value is 0.75 × MAX_SHOOT_ACCURACY.
            computerAblitityRate = ABILITY_RATE_MIN + ((float)ud.Rank / (float)ladderData.Rank) * (ABILITY_RATE_MAX - ABILITY_RATE_MIN);
            computerShootAccuracy = Enemy.MAX_SHOOT_ACCURACY - Enemy.MAX_SHOOT_ACCURACY * ((float)ud.Rank / (float)ladderData.Rank);

            if (RangerNetwork.room != null)
            {
                // AI fill the seats players did not take. With maxPlayerCount 20 and 3 players, 17
                // spawns are scheduled, each at a random float delay from 2 to 35 seconds. None
                // are scheduled when the room is full or missing.
                int needCount = maxPlayerCount - RangerNetwork.room.PlayerCount;
                if (needCount > 0)
                {
                    for (int i = 0; i < needCount; i++)
                    {
                        float spawTime = UnityEngine.Random.Range(RoyaleController.PARACHUTE_START, RoyaleController.PARACHUTE_END);
                        Invoke("SpawSingleComputer", spawTime);
                    }
                }

            }
        }


        /// <summary>
        /// Skipped once the match has ended. The AI drops 2 units below the aircraft, or at the
        /// origin if there is no aircraft. Its rate is the base rate jittered by up to 0.2 either
        /// way, so a base of 0.8 gives 0.6 to 1.0. It then joins enemys.
        /// </summary>
        public void SpawSingleComputer()
        {
            if (royaleState != RoyaleState.End)
            {
                GameObject airGo = GameObject.FindGameObjectWithTag("Aircraft");
                Vector3 pos = new Vector3();
                if (airGo != null)
                {
                    pos = airGo.transform.position - new Vector3(0, 2, 0);
                }
                //移动一下 计算机
                List<EnemyData> eds = GameData.getAllData<EnemyData>();
                int index = MathUtils.GetRandomNumber(0, eds.Count - 1);
                EnemyData ed = eds[index];
                GameObject computerGo = RangerNetwork.InstantiateSceneObject(ed.Prefabs, pos);

                Enemy enemy = computerGo.GetComponent<Enemy>();
                float rate = UnityEngine.Random.Range(computerAblitityRate - 0.2f, computerAblitityRate + 0.2f);
                enemy.setData(ed, rate);
                enemy.shootAccuracy = computerShootAccuracy;
                enemys.Add(enemy);
            }
        }

        /// <summary>
        /// BombControlHandle runs before the switch, so the bomb event is independent of the match
        /// phase.
        /// </summary>
        void Update()
        {
            BombControlHandle();
            switch (royaleState)
            {
                case RoyaleState.None:
                    {
                        // The first frame only moves to Start, so aircraft setup happens on the
                        // second Update.
                        royaleState = RoyaleState.Start;
                    }
                    break;
                case RoyaleState.Start:
                    {
                        //初始化
                        int index = 0;
                        // Always uses the first start and end pair, so both lists need at least
                        // one entry.
                        GameObject aircraftGO = GameObject.Instantiate(aircraftPrefab, aircraftStartPoints[index].transform.position, Quaternion.identity);
                        Aircraft aircraft = aircraftGO.GetComponent<Aircraft>();
                        aircraft.endPoint = aircraftEndPoints[index].transform.position;
                        ruc.ShowAircraftUI();
                        royaleState = RoyaleState.Aircraft;
                    }
                    break;
                case RoyaleState.Aircraft:
                    {
                        // Forces the jump once PARACHUTE_END is reached, for players who have not
                        // dropped yet.
                        if (timeCache >= PARACHUTE_END)
                        {
                            ruc.ParachuteClick();
                        }
                    }
                    break;
                case RoyaleState.Battle:
                    {
                        //战斗阶段
                        if (timeCache >= PARACHUTE_END)
                        {

                            // A player who parachuted early waits here until PARACHUTE_END before
                            // the timed rounds begin.
                            royaleState = RoyaleState.TipRefresh;
                        }
                    }

                    break;
                // Each tip time is matched with ==, so it fires on the frame whose timeCache
                // equals it and then hands over to Refresh. Every tip falls 20 before its zone
                // action in Refresh: 55 before 75, 95 before 115, and so on up to 215 before 235.
                case RoyaleState.TipRefresh:
                    {
                        if (timeCache == 55)
                        {
                            TipsUtils.ShowTips(GameData.getText("146"));
                            royaleState = RoyaleState.Refresh;
                        }
                        if (timeCache == 95)
                        {
                            TipsUtils.ShowTips(GameData.getText("147"));
                            royaleState = RoyaleState.Refresh;
                        }
                        if (timeCache == 135)
                        {
                            TipsUtils.ShowTips(GameData.getText("148"));
                            royaleState = RoyaleState.Refresh;
                        }
                        if (timeCache == 175)
                        {
                            TipsUtils.ShowTips(GameData.getText("148"));
                            royaleState = RoyaleState.Refresh;
                        }
                        if (timeCache == 215)
                        {
                            TipsUtils.ShowTips(GameData.getText("149"));
                            royaleState = RoyaleState.Refresh;
                        }

                    }
                    break;
                case RoyaleState.Refresh:
                    {

                        if (timeCache == 75)
                        {
                            TipsUtils.ShowTips(GameData.getText("150"));
                            // Only the radius field changes here, and it changes on every client.
                            // realSafePlaceRadius keeps its old value until 115.
                            safePlaceRadius = DEFAULT_SAFE_RADIUS;
                            //生成安全区 服务器生成安全区
                            if (RangerNetwork.IsMasterClient)
                            {
                                //随机生成半径135米以内的一个圆点
                                Vector2 randomInSide = Random.insideUnitCircle * 135;
                                Vector3 pos = new Vector3(randomInSide.x, 0, randomInSide.y);
                                // Only the master creates the zone, at a point within 135 of the
                                // origin.
                                RangerNetwork.InstantiateSceneObject(safePlaceCirclePrefab.name, pos);
                            }
                            royaleState = RoyaleState.TipRefresh;
                        }
                        if (timeCache == 115)
                        {
                            TipsUtils.ShowTips(GameData.getText("151"));
                            // Publishes the first-round radius of 120 to realSafePlaceRadius, 40
                            // seconds after the zone appeared.
                            realSafePlaceRadius = safePlaceRadius;
                            royaleState = RoyaleState.TipRefresh;
                        }

                        if (timeCache == 155)
                        {
                            TipsUtils.ShowTips(GameData.getText("152"));
                            safePlaceRadius = TwoRound_SAFE_RADIUS;
                            //生成安全区
                            GameObject safeGo = GameObject.FindGameObjectWithTag("SafePlace");
                            if (safeGo != null)
                            {
                                Vector3 pos = safeGo.transform.position;
                                RangerNetwork.DestoryLocal(safeGo);
                                GameObject goNew = GameObject.Instantiate(safePlaceCirclePrefab, pos, Quaternion.identity);
                                SafePlace sp = goNew.GetComponent<SafePlace>();
                                if (sp != null)
                                {
                                    sp.r = safePlaceRadius;
                                }
                            }
                            realSafePlaceRadius = safePlaceRadius;
                            royaleState = RoyaleState.TipRefresh;
                        }
                        if (timeCache == 195)
                        {
                            TipsUtils.ShowTips(GameData.getText("152"));
                            safePlaceRadius = ThreeRound_SAFE_RADIUS;
                            // Same swap as at 155, shrinking the zone to 40.
                            GameObject safeGo = GameObject.FindGameObjectWithTag("SafePlace");
                            if (safeGo != null)
                            {
                                Vector3 pos = safeGo.transform.position;
                                RangerNetwork.DestoryLocal(safeGo);
                                GameObject goNew = GameObject.Instantiate(safePlaceCirclePrefab, pos, Quaternion.identity);
                                SafePlace sp = goNew.GetComponent<SafePlace>();
                                if (sp != null)
                                {
                                    sp.r = safePlaceRadius;
                                }

                            }
                            realSafePlaceRadius = safePlaceRadius;
                            royaleState = RoyaleState.TipRefresh;
                        }
                        if (timeCache == 235)
                        {
                            // From here the zone is gone and realSafePlaceRadius is 0. TipRefresh
                            // matches no later time, so the state machine idles there unless
                            // GameOver is forced.
                            realSafePlaceRadius = 0;
                            isSafePlaceDisappear = true;
                            TipsUtils.ShowTips(GameData.getText("153"));
                            GameObject safeGo = GameObject.FindGameObjectWithTag("SafePlace");
                            if (safeGo != null)
                            {
                                GameObject.Destroy(safeGo);
                            }
                            royaleState = RoyaleState.TipRefresh;
                        }
                    }
                    break;
                case RoyaleState.GameOver:
                    {
                        // Runs once. Rewards are credited at once, the end panel shows 3 seconds
                        // later, and End stops further state actions, AI spawns and person counts.
                        CaluateResult();
                        Invoke("DelayShowGameOver", 3);//延迟
                        royaleState = RoyaleState.End;
                    }
                    break;

            }
        }

        private void DelayShowGameOver()
        {
            ruc.ShowGameEndDataPanel();
            RangerNetwork.LeaveRoom();
        }

        /// <summary>
        /// 获取玩家和电脑的总和
        /// </summary>
        /// <returns></returns>
        public int GetPlayerAndAICount()
        {
            int count = 0;
            // Up to and including PARACHUTE_END, the count comes from the room's ROOM_KILL_COUNT
            // property. For example, maxPlayerCount 20 with 3 recorded kills gives 17, and a
            // missing room or property counts as 0 kills. After that, live objects tagged Tank and
            // Enemy are counted.
            if (timeCache <= PARACHUTE_END)
            {
                //根据房间获取
                int killCount = 0;
                if (RangerNetwork.room != null)
                {
                    Hashtable roomHashTable = RangerNetwork.room.CustomProperties;
                    if (roomHashTable["ROOM_KILL_COUNT"] != null)
                    {
                        killCount = (int)roomHashTable["ROOM_KILL_COUNT"];
                    }
                }
                count = maxPlayerCount - killCount;
            }
            else
            {
                //开始计算count
                GameObject[] gos = GameObject.FindGameObjectsWithTag("Tank");
                GameObject[] goes = GameObject.FindGameObjectsWithTag("Enemy");
                count = gos.Length + goes.Length;
            }
            return count;
        }



        /// <summary>
        /// 计算排名 金币 星级
        /// </summary>
        private void CaluateResult()
        {
            int count = 0;
            int rank = 0;
            // Without isKing the rank is one more than the survivors, so 5 remaining gives rank 6;
            // isKing forces rank 1.
            if (!isKing)
            {
                count = GetPlayerAndAICount();
                rank = count + 1;
            }
            else
            {
                rank = 1;
            }
            // The rank maps to gold (including kill gold) and a star change of +1, 0 or -1, and
            // both are added to the global totals.
            int totalGold = GetSortGold(rank);
            int totalStar = GetSortRank(rank);
            //加入到全局
            GlobalManager.AddStar(totalStar);
            GlobalManager.AddGold(totalGold);
            GlobalManager.AddAdShowCount();
            GlobalManager.AddTotalPlay(rank == 1);
            if (rank == 1)
            {
                GlobalManager.AddMvpCount();
                GlobalManager.AddChickenCount(1);
            }
            GlobalManager.AddKillCount(totalKillCount);
            
            //增加经验
            GlobalManager.AddLevelExperience(GRADE_EXPERIENCE);

            UserData ud = GlobalManager.getUserData();
            // The end panel's texts are filled now, 3 seconds before DelayShowGameOver makes the
            // panel visible.
            RoyaleGameEndDataPanel regedp = ruc.gameEndDataPanel.GetComponent<RoyaleGameEndDataPanel>();

            regedp.txtName.text = ud.Name;
            if (rank == 1)
            {
                regedp.txtDes.text = GameData.getText("142");
            }
            else
            {
                regedp.txtDes.text = GameData.getText("143");
            }

            regedp.txtGetGold.text = totalGold.ToString();
            regedp.txtGetStar.text = totalStar.ToString();
            regedp.txtJuxian.text = GlobalManager.GetRankTitle(ud.Rank) + " Lv" + ud.Level;

            regedp.txtKill.text = string.Format(GameData.getText("30"), totalKillCount);
            // Shows the rank against maxPlayerCount, for example 6 of 20.
            regedp.txtRank.text = string.Format(GameData.getText("144"), rank, maxPlayerCount);

        }

        /// <summary>
        /// 根据排名获取金币
        /// 根据杀敌数判断 金币
        /// </summary>
        /// <param name="sort"></param>
        /// <returns></returns>
        public int GetSortGold(int sort)
        {
            // Rank 1 earns 60. Ranks 2 to 9 earn 50 − 5 × rank, so rank 2 earns 40 and rank 9
            // earns 5. Rank 10 and beyond earn 5. Ranks below 1 earn only kill gold. Rank 4 with 3
            // kills gives 30 + 3 × GOLD_PER_ONE_KILL.
            int gold = 0;
            if (sort == 1)
            {
                gold += 60;
            }
            else if (sort >= 2 && sort <= 9)
            {
                gold += 50 - sort * 5;
            }
            else if (sort >= 10)
            {
                gold += 5;
            }
            gold += totalKillCount * GOLD_PER_ONE_KILL;
            return gold;
        }

        /// <summary>
        /// Converts a rank into a star change: +1 for ranks 1 to 3, 0 for 4 to 8, and -1 for
        /// everything else, including 0 and negative values.
        /// </summary>
        public int GetSortRank(int sort)
        {
            int rank = 0;
            if (sort >= 1 && sort <= 3)
            {
                rank = 1;
            }
            else if (sort >= 4 && sort <= 8)
            {
                rank = 0;
            }
            else
            {
                rank = -1;
            }
            return rank;
        }


    }
}
