/*
 * Runs a networked red-versus-blue team match. Every client spawns its own tank at its camp's
 * base. Only the master client resets the room's score properties, fills the empty seats with AI
 * tanks, and schedules the experience cubes, crates and resource points. Update reads the shared
 * room properties until either team score reaches the win threshold. CalculateResult then scores
 * the local player and fills the end-game panels, and DelayShowGameOver shows them and leaves the
 * room. The room's custom properties are the state shared by every client: the master writes them
 * here, and this class and TeamUIController read them.
 */
using LitJson;
using System.Collections.Generic;
using System.Linq;
using RangerNet;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

namespace BelvoTix
{
    public class TeamController : ControllerBase
    {
        /// <summary>
        /// Experience granted for a victory in CalculateResult. A defeat grants 10 and a draw
        /// grants 15.
        /// </summary>
        public const int GRADE_EXPERIENCE = 20;
        public const string RED_TEAM_SCORE_PROP = "TeamRed";
        public const string BLUE_TEAM_SCORE_PROP = "TeamBlue";
        /// <summary>
        /// Team score that ends the match. Once either team's room property reaches 100, Update
        /// switches to GameOver.
        /// </summary>
        private const int TEAM_SUCCESS_KILL = 100;
        public GameObject redBirthPoint;
        public GameObject blueBirthPoint;

        /// <summary>
        /// Paired by index with resourcePointPrefabs in SpawResourcePoints, so the prefab list
        /// needs at least as many entries as this list.
        /// </summary>
        public List<GameObject> resourcePoints; //资源点
        public List<GameObject> resourcePointPrefabs;//资源点预制

        /// <summary>
        /// Not serialized, so any inspector value is ignored. Start fills it from the object named
        /// "UI".
        /// </summary>
        [System.NonSerialized]
        public TeamUIController tuc;

        void Start()
        {
            tuc = GameObject.Find("UI").GetComponent<TeamUIController>();
            flags = Resources.LoadAll<Sprite>("Graphics/Flags");

            // Runs on every client, so each player spawns only their own tank.
            SpawPlayer(1f);

            // Only the master client seeds the room state and spawns the shared scene objects, so
            // they are created once per room.
            if (RangerNetwork.IsMasterClient)
            {
                Hashtable ht = new Hashtable();
                ht.Add(RED_TEAM_SCORE_PROP, 0);
                ht.Add(BLUE_TEAM_SCORE_PROP, 0);
                ht.Add("ROOM_KILL_COUNT", 0);
                // Starts both team scores and the kill count at zero. Update and TeamUIController
                // skip their score reads until these keys exist.
                RangerNetwork.room.SetCustomProperties(ht, null, false);
                SpawComputer();
                // Calls SpawComputer again one second later. The enemys.Count guard inside it
                // means this call only tops the AI up to the current free-seat count and does not
                // double it.
                Invoke("SpawComputer", 1);
                Invoke("SpawExperienceCubes", 2);//生成经验箱
				Invoke("SpawResourcePoints",3);//生成资源点
                InvokeRepeating("SceneExperienceCubeHande", 5, CUBE_SPAW_TIME);
                InvokeRepeating("SpawSingleCrate", 20, CRATE_SPAW_TIME);
            }
            // Called after the local tank is spawned and, on the master, after the room state is
            // seeded.
            RangerNetwork.JoinBattleScene();
        }

        /// <summary>
        /// Spawns one networked scene object per marker at that marker's position. It passes the
        /// matching prefab's name rather than the object itself.
        /// </summary>
        public void SpawResourcePoints()
        {
            for (int i = 0; i < resourcePoints.Count;i++ )
            {
                RangerNetwork.InstantiateSceneObject(resourcePointPrefabs[i].name, resourcePoints[i].transform.position);
            }
        }

        /// <summary>
        /// Returns the camp's base position plus a random offset of up to 5 units on x and z, with
        /// y unchanged. Any camp other than Blue, None included, uses the red base. Example: blue
        /// base (10,0,20) with x=-3 and z=4.5 gives (7,0,24.5).
        /// </summary>
        public Vector3 GetBirthRandomPos(Camp camp)
        {
            Vector3 birthPos= new Vector3();
            float x = Random.Range(-5f, 5f);
            float z = Random.Range(-5f, 5f);
            if(camp == Camp.Blue)
            {
                birthPos = blueBirthPoint.transform.position;
            }else
            {
                birthPos = redBirthPoint.transform.position;
            }
            
            return birthPos + new Vector3(x, 0, z);
        }

        /// <summary>
        /// Spawns the local tank from the first hero flagged IsBattle, so the user data must
        /// contain such a hero. Rune buffs are applied to its TankData first. It returns null when
        /// there is no network player or the prefab has no Tank component. In the second case
        /// character is still set to the spawned object.
        /// </summary>
        public override Tank SpawPlayer(float rate)
        {
            UserData userData = GlobalManager.getUserData();
            UserHeroData currentHero = userData.Heros.FirstOrDefault(a => a.IsBattle == true);
            TankData tankData = GlobalManager.ApplyRuneBuff(GameData.getSingleData<TankData>(currentHero.ID));
            Tank tank = null;

            if (RangerNetwork.player != null)
            {
                Vector3 birthPos = this.GetBirthRandomPos(RangerNetwork.player.Camp);

                GameObject go = RangerNetwork.Instantiate(tankData.Prefabs, birthPos);
                // The base-class character field is what ResetPlayer and TeamUIController.Update
                // use as the local player.
                character = go;
                
                tank = go.GetComponent<Tank>();
                if (tank != null)
                {
                    tank.setData(tankData, rate);
                    tank.Camp = RangerNetwork.player.Camp;

                    //设置相机远近
                    Camera.main.GetComponent<Camera>().orthographicSize = (float)tankData.ViewSize;

                    //设置相机跟随
                    InitCameraFollow(go.transform);
                }
            }


            return tank;

        }

        /// <summary>
        /// Fills the free seats with AI tanks whose strength scales with the player's rank relative
        /// to the last LadderLevelData entry. Example: rank 5 against 20 gives a ratio of 0.25.
        /// abilityRate is then MIN + 0.25 × (MAX − MIN), and shootValue is 0.75 ×
        /// MAX_SHOOT_ACCURACY. The ranks are cast to float so the division does not truncate to
        /// zero.
        /// </summary>
        public void SpawComputer()
        {
            UserData userData = GlobalManager.getUserData();
            List<LadderLevelData> ladderLevelDatas = GameData.getAllData<LadderLevelData>();
            LadderLevelData ladderLevelData = ladderLevelDatas[ladderLevelDatas.Count - 1];
            float abilityRate = ABILITY_RATE_MIN + ((float)userData.Rank / (float)ladderLevelData.Rank) * (ABILITY_RATE_MAX - ABILITY_RATE_MIN);
            float shootValue = Enemy.MAX_SHOOT_ACCURACY - (Enemy.MAX_SHOOT_ACCURACY * ((float)userData.Rank / (float)ladderLevelData.Rank));
            if (RangerNetwork.room != null)
            {
                // Free seats are the room maximum minus the human players present.
                int computerCount = maxPlayerCount - RangerNetwork.room.PlayerCount;
                int redCount = 0;
                int blueCount = 0;
                // Counts the human players per camp, so the AI is used to even out the teams.
                foreach (var rp in RangerNetwork.room.playerList)
                {
                    if (rp.Camp == Camp.Red)
                    {
                        redCount++;
                    }
                    if (rp.Camp == Camp.Blue)
                    {
                        blueCount++;
                    }
                }
                for (int i = 0; i < computerCount; i++)
                {
                    // enemys holds the AI from earlier calls as well, so repeated calls never push
                    // the total past computerCount.
                    if (enemys.Count < computerCount)
                    {
                        // Each AI joins the smaller team, and ties go to Red. Example: red 2, blue
                        // 1 gives Blue. The next AI then sees 2 and 2 and goes to Red.
                        Camp camp = redCount <= blueCount ? Camp.Red : Camp.Blue;

                        Vector3 birthPos = this.GetBirthRandomPos(camp);

                        List<EnemyData> enemyDatas = GameData.getAllData<EnemyData>();
                        int index = MathUtils.GetRandomNumber(0, enemyDatas.Count - 1);
                        EnemyData enemyData = enemyDatas[index];

                        GameObject go = RangerNetwork.InstantiateSceneObject(enemyData.Prefabs, birthPos);
                        Enemy enemy = go.GetComponent<Enemy>();

                        // Each AI's ability is jittered by up to ±0.2 around the rank-based rate.
                        float ability = Random.Range(abilityRate - 0.2f, abilityRate + 0.2f);
                        enemy.setData(enemyData, ability);
                        enemy.shootAccuracy = shootValue;
                        enemy.Camp = camp;

                        enemys.Add(enemy);

                        // The counts are updated so the next AI in this loop balances against the
                        // new totals.
                        if (camp == Camp.Red)
                        {
                            redCount++;
                        }
                        if (camp == Camp.Blue)
                        {
                            blueCount++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Respawns the local tank. It restores full life, clears buffs and the dead and stopped
        /// flags, reapplies the decoration when its ID is above 0, and sends the new position and
        /// decoration to the other clients. If character has no Tank component, birthPos stays the
        /// zero vector and the object is placed at the origin.
        /// </summary>
        public override void ResetPlayer()
        {
            UserData userData = GlobalManager.getUserData();
            UserHeroData currentHero = userData.Heros.FirstOrDefault(a => a.IsBattle == true);
            Tank player = character.GetComponent<Tank>();
            Vector3 birthPos = new Vector3();
            if (player != null)
            {
                player.Life = player.LifeBase;
                player.removeAllBuff();
                player.IsDead = false;
                player.IsStop = false;
                player.transform.GetComponent<TankHealth>().CurrentHealth = player.LifeBase;
                if (currentHero.CurrentDecorationID > 0)
                {
                    player.SetDecoration(new object[] { currentHero.CurrentDecorationID });
                }

				birthPos = this.GetBirthRandomPos(player.Camp);
                // The position is converted with SVector3.VToSV before being sent to the other
                // clients.
                player.rangerView.RPC("ResetPlayerRPC", CustomTarget.Others, SVector3.VToSV(birthPos), currentHero.CurrentDecorationID);
            }
			character.transform.position = birthPos;
            character.SetActive(true);
        }

        /// <summary>
        /// Per-frame state machine. None moves to Starting on the first frame, and Starting reads
        /// the room scores each frame. Success and GameOver each switch to End at once, so their
        /// rewards and delayed panels run a single time.
        /// </summary>
        void Update()
        {
            switch (this.gameState)
            {
                case GameState.None:
                    this.gameState = GameState.Starting;
                    break;
                case GameState.Starting:
                    if (RangerNetwork.room != null)
                    {
                        Hashtable ht = RangerNetwork.room.CustomProperties;
                        int redScore = 0;
                        int blueScore = 0;

                        object redValue = ht[RED_TEAM_SCORE_PROP];
                        object blueValue = ht[BLUE_TEAM_SCORE_PROP];
                        // The score keys can be absent until the master's SetCustomProperties
                        // reaches this client, so the check waits instead of casting null.
                        if (redValue != null && blueValue != null)
                        {
                            redScore = (int)redValue;
                            blueScore = (int)blueValue;
                            if (redScore >= TEAM_SUCCESS_KILL || blueScore >= TEAM_SUCCESS_KILL)
                            {
                                gameState = GameState.GameOver;
                            }
                        }
                    }
                    break;
                case GameState.Success:
                    {
                        string killText = string.Format(GameData.getText("30"),RangerNetwork.player.GetScore());
                        TeamSuccessPanel successPanel = tuc.teamSuccessPanel.GetComponent<TeamSuccessPanel>();
                        successPanel.txtKill.text = killText;
                        // Gold equals the local player's score times GOLD_PER_ONE_KILL. It is
                        // shown as "X" followed by the amount and stored as the panel's
                        // adGoldCount.
                        int goldCount = RangerNetwork.player.GetScore() * GOLD_PER_ONE_KILL;
                        successPanel.txtGoldCount.text = "X" + goldCount.ToString();
                        successPanel.adGoldCount = goldCount;
                        this.Invoke("DelayShowSuccess", 3f);

                        GlobalManager.AddAdShowCount();
                        GlobalManager.AddTotalPlay(true);
                        GlobalManager.AddKillCount(RangerNetwork.player.GetScore());
                        gameState = GameState.End;
                    }
                    break;
                case GameState.GameOver:
                    // CalculateResult fills the end panels now, and DelayShowGameOver displays
                    // them one second later.
                    CalculateResult();
                    this.Invoke("DelayShowGameOver", 1f);
                    gameState = GameState.End;

                    break;
            }
        }


        /// <summary>
        /// Shows the success panel and then leaves the network room. It runs three seconds after
        /// the Success state via Invoke.
        /// </summary>
        void DelayShowSuccess()
        {
            tuc.ShowTeamSuccessPanel();
            RangerNetwork.LeaveRoom();
        }

        void DelayShowGameOver()
        {
            tuc.ShowGameEndPanel();
            RangerNetwork.LeaveRoom();
        }

        /// <summary>
        /// Ranks every player and AI by score. AddPlayerListSort assigns Sort positions, with 1 at
        /// the top. The method then decides win, loss or draw from the two team scores, grants the
        /// matching rewards, flags the winning team's MVPs, fills the end-game panels and updates
        /// the global statistics.
        /// </summary>
        public void CalculateResult()
        {
            List<TopItem> list = GetAllPlayerAndAiList();
            List<TopItem> sortList = list.OrderByDescending(a => a.Score).ToList();
            sortList = AddPlayerListSort(sortList);
            int ranking = 0;
            TopItem playerTopItem = sortList.FirstOrDefault(a => a.IsMine);
            if (playerTopItem != null)
            {
                ranking = playerTopItem.Sort;
            }

            if (RangerNetwork.room != null)
            {
                Hashtable ht = RangerNetwork.room.CustomProperties;
                // These direct casts expect the score keys to be present in the room properties.
                int redScore = (int)ht[RED_TEAM_SCORE_PROP];
                int blueScore = (int)ht[BLUE_TEAM_SCORE_PROP];

                // Unity's object truthiness treats destroyed objects as false, so a tank already
                // destroyed gets no result.
                if (character)
                {
                    Tank player = character.GetComponent<Tank>();
                    if (player)
                    {
                        PlayerGameResult result = GetPlayerGameResult(player.Camp, blueScore, redScore);
                        int gold = 0;
                        int star = 0;
                        int experience = 0;
                        string title = string.Empty;
                        // Reward table. Victory gives 35 gold, +1 star and 20 experience. Defeat
                        // gives 5 gold, −1 star and 10 experience. Draw gives 15 gold, 0 stars and
                        // 15 experience. A None result keeps zeros and an empty title.
                        switch (result)
                        {
                            case PlayerGameResult.Vitory:
                                title = GameData.getText("13");
                                gold = 35;
                                star = 1;
                                experience = TeamController.GRADE_EXPERIENCE;
                                break;
                            case PlayerGameResult.Defeat:
                                title = GameData.getText("14");
                                gold = 5;
                                star = -1;
                                experience = 10;
                                break;
                            case PlayerGameResult.Fair:
                                title = GameData.getText("18");
                                gold = 15;
                                star = 0;
                                experience = 15;
                                break;
                        }
                        GameEndPanel gep = tuc.gameEndPanel.GetComponent<GameEndPanel>();
                        gep.txtGoldCount.GetComponent<CountTo>().countTo(gold);
                        gep.txtTitle.text = title;

                        GameEndRankPanel gp = tuc.gameEndRankPanel.GetComponent<GameEndRankPanel>();
                        

                        TeamGameEndDataPanel gedp = tuc.gameEndDataPanel.GetComponent<TeamGameEndDataPanel>();

                        // The data panel receives the red list first and the blue list second,
                        // each in the unsorted order of the overall list.
                        List<List<TopItem>> twoList = new List<List<TopItem>>();
                        List<TopItem> redList = list.Where(a => a.Camp == Camp.Red).ToList();
                        List<TopItem> blueList = list.Where(a => a.Camp == Camp.Blue).ToList();
                        twoList.Add(redList);
                        twoList.Add(blueList);

                        // winCamp stays None on a tie, so a draw flags no MVP.
                        Camp winCamp = Camp.None;
                        if (redScore > blueScore)
                        {
                            winCamp = Camp.Red;
                        }
                        else if (redScore < blueScore)
                        {
                            winCamp = Camp.Blue;
                        }
                        if (winCamp == Camp.Red)
                        {
                            // The winning team is re-ranked on its own, and every item given Sort
                            // 1 in that team ranking is flagged MVP.
                            List<TopItem> sortRedList = redList.OrderByDescending(a => a.Score).ToList();
                            sortRedList = AddPlayerListSort(sortRedList);
                            var redMvps = sortRedList.Where(a => a.Sort == 1);
                            foreach (var rm in redMvps)
                            {
                                rm.IsMVP = true;
                            }
                        }
                        else if (winCamp == Camp.Blue)
                        {
                            List<TopItem> sortBlueList = blueList.OrderByDescending(a => a.Score).ToList();
                            sortBlueList = AddPlayerListSort(sortBlueList);
                            var blueMvps = sortBlueList.Where(a => a.Sort == 1);
                            foreach (var bm in blueMvps)
                            {
                                bm.IsMVP = true;
                            }
                        }
                        gedp.ShowList(twoList);
                        gedp.txtRedScore.text = redScore.ToString();
                        gedp.txtBlueScore.text = blueScore.ToString();

                        GlobalManager.AddStar(star);
                        gp.ShowRank();
                        GlobalManager.AddGold(gold);
                        GlobalManager.AddAdShowCount();
                        GlobalManager.AddTotalPlay(result == PlayerGameResult.Vitory);
                        // The MVP statistic uses the player's rank across all players and AI, not
                        // within the team, and it counts even when the team lost.
                        if (playerTopItem.Sort == 1)
                        {
                            GlobalManager.AddMvpCount();
                        }
                        GlobalManager.AddKillCount(playerTopItem.KillCount);
                        GlobalManager.AddLevelExperience(experience);
                    }
                }

            }
        }

        /// <summary>
        /// Maps a camp and the two team scores to a result. A higher own-team score wins, a lower
        /// one loses and equal scores draw. Any camp other than Red or Blue yields None. The
        /// parameters are blue then red, matching the call in CalculateResult.
        /// </summary>
        private PlayerGameResult GetPlayerGameResult(Camp camp, int blueScore, int redScore)
        {
            if (camp == Camp.Red)
            {
                if (redScore > blueScore)
                {
                    return PlayerGameResult.Vitory;
                }
                else if (redScore < blueScore)
                {
                    return PlayerGameResult.Defeat;
                }
                return PlayerGameResult.Fair;
            }
            else if (camp == Camp.Blue)
            {
                if (redScore > blueScore)
                {
                    return PlayerGameResult.Defeat;
                }
                else if (redScore < blueScore)
                {
                    return PlayerGameResult.Vitory;
                }
                return PlayerGameResult.Fair;
            }
            return PlayerGameResult.None;
        }
    }
}
