/*
 * Runs a timed free-for-all tank match. On start it spawns the local player's tank and wires its
 * kill and death counters to the UI. The master client alone seeds the room kill counter, creates
 * the network manager and schedules AI tanks, experience cubes and crates. Update moves gameState
 * from None to Starting, and to GameOver once the timer runs out. The Failure, Success and
 * GameOver branches each grant rewards through GlobalManager, switch to End so they run only once,
 * and schedule a delayed panel that then leaves the room.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using SimpleLib;
using System.Collections.Generic;
using System;
using System.Linq;
using RangerNet;

namespace BelvoTix
{
    /// <summary>
    /// 混战模式控制器
    /// </summary>
    public class MeleeController : ControllerBase
    {
        /// <summary>
        /// 战斗时间
        /// </summary>
        public const int MELEE_TIME = 200;

        /// <summary>
        /// 战斗经验
        /// </summary>
        public const int GRADE_EXPERIENCE = 20;

        /// <summary>
        /// 混战模式UI控制器
        /// </summary>
        [NonSerialized]
        public MeleeUIController muc;

        private void Start()
        {
            flags = Resources.LoadAll<Sprite>("Graphics/Flags");
            // Needs a scene object named "UI" that carries a MeleeUIController; muc is
            // dereferenced by the tank callbacks below and by every result branch in Update.
            muc = GameObject.Find("UI").GetComponent<MeleeUIController>();
            // The local tank is spawned with a rate of 1.0, while AI tanks get a rate derived from
            // the player's rank in SpawComputer.
            Tank tank = SpawPlayer(1.0f);

            // Each callback receives the running count and just mirrors it into the HUD text, so
            // the counting itself happens inside Tank.
            tank.onDead += (count) => 
            {
                muc.deadCountText.text = count.ToString();
            };
            tank.onKill += (count) => {
                muc.killCountText.text = count.ToString();
            };
            // Room-wide setup happens only on the master client so the kill counter, manager and
            // AI are created once per room rather than once per client.
            if (RangerNetwork.IsMasterClient)
            {
                Hashtable roomKillCount = new Hashtable();
                roomKillCount.Add("ROOM_KILL_COUNT", 0);
                RangerNetwork.room.SetCustomProperties(roomKillCount, null, false);
                RangerNetwork.InstantiateSceneObject("RangerNetManager", Vector3.zero);
                // These are scheduled by method name, so renaming SpawComputer or the other
                // targets breaks them without a compile error; cubes start after 2 s and repeat
                // every CUBE_SPAW_TIME from 5 s, crates every CRATE_SPAW_TIME from 20 s.
                Invoke("SpawComputer", 1.0f);
                Invoke("SpawExperienceCubes",2.0f);
                InvokeRepeating("SceneExperienceCubeHande",5.0f,CUBE_SPAW_TIME);
                InvokeRepeating("SpawSingleCrate", 20.0f, CRATE_SPAW_TIME);
            }
            // Every client, the master included, joins the battle scene after its own setup.
            RangerNetwork.JoinBattleScene();
        }

        public override Tank SpawPlayer(float rate)
        {
            UserData userData = GlobalManager.getUserData();
            // Expects at least one hero flagged IsBattle; otherwise currentUserHeroData is null
            // and the ID lookup below throws.
            UserHeroData currentUserHeroData = userData.Heros.FirstOrDefault(a => a.IsBattle == true);
            // Rune buffs are folded into the tank data before it is applied, so setData sees the
            // buffed values.
            TankData tankData = GlobalManager.ApplyRuneBuff(GameData.getSingleData<TankData>(currentUserHeroData.ID));

            Vector3 pos = GetMapRandomPosition();
            
            GameObject chara = RangerNetwork.Instantiate(tankData.Prefabs, pos);

            // Stored on the base controller so ResetPlayer and MeleeUIController.playerControl can
            // reach the local tank.
            character = chara;
            Tank tank = chara.GetComponent<Tank>();
            tank.setData(tankData, rate);
            // The camera's orthographic size comes from the tank data, so the visible area differs
            // per tank type.
            Camera.main.GetComponent<Camera>().orthographicSize = (float)tankData.ViewSize;
            InitCameraFollow(chara.transform);
            return tank;
        }

        public void SpawComputer()
        {
            UserData userData = GlobalManager.getUserData();
            var ladderLevels = GameData.getAllData<LadderLevelData>();
            // The last ladder entry is taken as the top rank, which assumes the list is non-empty
            // and ordered by rank.
            LadderLevelData ladderLevel = ladderLevels[ladderLevels.Count - 1];
            // Linear blend between ABILITY_RATE_MIN and ABILITY_RATE_MAX by rank ratio: a user at
            // rank 5 of a top rank 10 gets the midpoint of the two.
            float rate= ABILITY_RATE_MIN + ((float)userData.Rank / (float)ladderLevel.Rank) * (ABILITY_RATE_MAX - ABILITY_RATE_MIN);
            // Scales down as the player climbs: at rank ratio 0 it is MAX_SHOOT_ACCURACY, at ratio
            // 1 it is 0.
            float accuracy = Enemy.MAX_SHOOT_ACCURACY - Enemy.MAX_SHOOT_ACCURACY * ((float)userData.Rank / (float)ladderLevel.Rank);
            if (RangerNetwork.room != null)
            {
                // AI fills the seats left empty by real players, up to maxPlayerCount.
                int needAddCount = maxPlayerCount - RangerNetwork.room.PlayerCount;
                if (needAddCount > 0)
                {
                    for (int i = 0; i < needAddCount; i++)
                    {
                        // Existing AI count toward the target. With 4 free seats and 1 enemy
                        // already present, the loop adds 3, because the fourth pass sees
                        // enemys.Count equal to 4.
                        if (enemys.Count<needAddCount)
                        {
                            Vector3 pos = GetMapRandomPosition();
                            var enemySrc = GameData.getAllData<EnemyData>();
                            int index = MathUtils.GetRandomNumber(0, enemySrc.Count - 1);
                            var src = enemySrc[index];
                            GameObject chara = RangerNetwork.InstantiateSceneObject(src.Prefabs, pos);
                            var enemy = chara.GetComponent<Enemy>();
                            // Spreads each AI's strength by up to 0.2 either way, e.g. a rate of
                            // 1.0 yields 0.8 to 1.2.
                            float offsetRate = UnityEngine.Random.Range(rate - 0.2f, rate + 0.2f);
                            enemy.setData(src, offsetRate);
                            enemy.shootAccuracy = accuracy;
                            enemys.Add(enemy);
                        }
                    }
                }
            }
        }

        public override void ResetPlayer()
        {
            // The position is chosen first so the same point is both sent to other clients and
            // applied locally below.
            Vector3 pos = GetMapRandomPosition();
            if (character != null)
            {
                Tank tank = character.GetComponent<Tank>();
                if (tank != null)
                {
                    tank.Life = tank.LifeBase;
                    tank.removeAllBuff();
                    tank.IsDead = false;
                    tank.IsStop = false;
                    tank.transform.GetComponent<TankHealth>().CurrentHealth = tank.LifeBase;
                    // Decoration is reapplied only when an ID above 0 is set.
                    if (tank.currentDecorationID> 0)
                    {
                        tank.SetDecoration(new object[] { tank.currentDecorationID });
                    }
                    // Other clients receive the new position, converted with VToSV, and the
                    // decoration ID, so they can mirror the reset.
                    tank.rangerView.RPC("ResetPlayerRPC", CustomTarget.Others, new object[] { pos.VToSV(), tank.currentDecorationID });
                }
                character.transform.position = pos;
                // Reactivated last, after health, flags and position are restored.
                character.SetActive(true);
            }
        }

        private void Update()
        {
            #region 游戏状态
            switch (gameState)
            {
                case GameState.None:
                    gameState = GameState.Starting;
                    break;
                case GameState.Starting:
                    if (GlobalManager.modeCategory == ModeCategory.Melee || GlobalManager.modeCategory == ModeCategory.OffLine)
                    {
                        // Remaining seconds: with timeCache at 200 this is 0 and the match ends.
                        // The timer only applies in Melee and OffLine mode categories.
                        int residueTime = MELEE_TIME - timeCache;
                        if (residueTime <= 0 && gameState != GameState.End)
                        {
                            gameState = GameState.GameOver;
                        }
                    }
                    break;
                case GameState.Failure:
                    // 挑战失败
                    {
                        // The kill line is text entry "30" formatted with the player's network
                        // score.
                        string killText = string.Format(GameData.getText("30"), ScoreExtensions.GetScore(RangerNetwork.player));
                        FailurePanel failurePanel = muc.failurePanel.GetComponent<FailurePanel>();
                        failurePanel.txtKill.text = killText;
                        // Gold is score times GOLD_PER_ONE_KILL; the double-gold button below is
                        // shown only when this is above 0.
                        int gold = ScoreExtensions.GetScore(RangerNetwork.player) * GOLD_PER_ONE_KILL;
                        failurePanel.txtGoldCount.text = "X" + gold.ToString();
                        failurePanel.adGoldCount = gold;
                        failurePanel.txtExpCount.text = "X" + 10.ToString();
                        failurePanel.doubleGoldButton.gameObject.SetActive(gold > 0);
                        // A loss costs one star and gives a fixed 10 experience, unlike
                        // GRADE_EXPERIENCE on success.
                        GlobalManager.AddStar(-1);
                        GlobalManager.AddGold(gold);
                        GlobalManager.AddAdShowCount();
                        GlobalManager.AddTotalPlay(false);
                        GlobalManager.AddKillCount(ScoreExtensions.GetScore(RangerNetwork.player));
                        GlobalManager.AddLevelExperience(10);
                        // Switching to End before the delayed call keeps rewards from being
                        // granted again on the next frame.
                        gameState = GameState.End;
                        Invoke("DelayShowFailure", 3.0f);
                    }
                    break;
                case GameState.Success:
                    {
                        string killText = string.Format(GameData.getText("30"), ScoreExtensions.GetScore(RangerNetwork.player));
                        SuccessPanel successPanel = muc.suceessPanel.GetComponent<SuccessPanel>();
                        successPanel.txtKill.text = killText;
                        int gold = ScoreExtensions.GetScore(RangerNetwork.player) * GOLD_PER_ONE_KILL;
                        successPanel.txtGoldCount.text = "X" + gold.ToString();
                        successPanel.adGoldCount = gold;
                        successPanel.txtExpCount.text = "X" + GRADE_EXPERIENCE.ToString();
                        successPanel.doubleGoldButton.gameObject.SetActive(gold > 0);
                        GlobalManager.AddStar(1);
                        GlobalManager.AddGold(gold);
                        GlobalManager.AddAdShowCount();
                        GlobalManager.AddTotalPlay(true);
                        GlobalManager.AddKillCount(ScoreExtensions.GetScore(RangerNetwork.player));
                        GlobalManager.AddLevelExperience(GRADE_EXPERIENCE);
                        gameState = GameState.End;
                        Invoke("DelayShowSuccess", 1.0f);
                    }
                    break;
                case GameState.GameOver:
                    // Rewards and end panels are filled in before the screenshot is taken.
                    CaluateResult();
                    if (character != null)
                    {
                        TankCapture capture = character.GetComponent<TankCapture>();
                        if (capture != null)
                        {
                            Debug.Log("截图");
                            capture.TakeCapture();
                        }
                    }
                    gameState = GameState.End;
                    Invoke("DelayShowGameOver", 1.0f);
                    break;
                default:
                    break;
            }
            #endregion
        }

        private void CaluateResult()
        {
            List<TopItem> playerList = GetAllPlayerAndAiList();
            // Sorted by descending score before AddPlayerListSort, whose returned list and Sort
            // values are used as ranks from here on.
            List<TopItem> playerSortList = playerList.OrderByDescending(a => a.Score).ToList();
            playerSortList = AddPlayerListSort(playerSortList);

            // Stays 0 when the local player is absent from the list; that maps to 5 gold and -1
            // star below.
            int mineSort = 0;
            TopItem mineItem = playerSortList.FirstOrDefault(a => a.IsMine);
            if (mineItem != null)
            {
                mineSort = mineItem.Sort;
            }
            // Every entry whose Sort is 1 is marked MVP, so more than one can be flagged.
            var mvpList = playerSortList.Where(a => a.Sort == 1);
            foreach(var item in mvpList)
            {
                item.IsMVP = true;
            }

            // 获取金币
            int gold = GetSortGold(mineSort);
            // 获取星星
            int star = GetSortRank(mineSort);
            GlobalManager.AddStar(star);
            GlobalManager.AddGold(gold);
            GlobalManager.AddAdShowCount();
            GlobalManager.AddTotalPlay(true);
            if (mineSort == 1)
            {
                GlobalManager.AddMvpCount();
            }
            // Falls back to 0 kills when the local entry was not found.
            GlobalManager.AddKillCount(mineItem != null ? mineItem.KillCount : 0);
            GlobalManager.AddLevelExperience(GRADE_EXPERIENCE);
            GameEndPanel gameEndPanel = muc.gameEndPanel.GetComponent<GameEndPanel>();
            // The gold label counts up to the earned amount instead of being set directly.
            gameEndPanel.txtGoldCount.GetComponent<CountTo>().countTo(gold);
            GameEndRankPanel gameEndRankPanel = muc.gameEndRankPanel.GetComponent<GameEndRankPanel>();
            gameEndRankPanel.ShowRank();
            GameEndDataPanel gameEndDataPanel = muc.gameEndDataPanel.GetComponent<GameEndDataPanel>();
            gameEndDataPanel.ShowSettle(playerSortList);
        }

        /// <summary>
        /// Maps rank to gold: 1 gives 50, 2 gives 30, 3 gives 15, and any other value, 0 included,
        /// gives 5.
        /// </summary>
        public int GetSortGold(int sort)
        {
            int gold = 0;
            if (sort == 1)
            {
                gold = 50;
            }
            else if (sort == 2)
            {
                gold = 30;
            }
            else if (sort == 3)
            {
                gold = 15;
            }
            else
            {
                gold = 5;
            }
            return gold;
        }
        /// <summary>
        /// Maps rank to stars: ranks 1 and 2 gain one, 3 and 4 keep even, and any other value, 0
        /// included, loses one.
        /// </summary>
        public int GetSortRank(int sort)
        {
            int star = 0;
            if (sort == 1)
            {
                star = 1;
            }
            else if (sort == 2)
            {
                star = 1;
            }
            else if (sort == 3)
            {
                star = 0;
            }
            else if (sort == 4)
            {
                star = 0;
            }else
            {
                star = -1;
            }
            return star;
        }


        /// <summary>
        /// Invoked by name from Update; the panel is shown before the room is left.
        /// </summary>
        private void DelayShowSuccess()
        {
            muc.ShowSuccessPanel();
            RangerNetwork.LeaveRoom();
        }

        private void DelayShowFailure()
        {
            muc.ShowFailurePanel();
            RangerNetwork.LeaveRoom();
        }

        private void DelayShowGameOver()
        {
            muc.ShowGameEndPanel();
            RangerNetwork.LeaveRoom();
        }
    }
}
