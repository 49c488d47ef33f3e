/*
 * Runs a wave-based defence mode in which the player and a princess, both on the Red camp, hold
 * the map while waves of computer enemies spawn. Update drives a state machine: Start, StartWait,
 * OutMonster, OutingMonster, EndMonster and EndWait, then back to Start with Wave raised. It ends
 * in End once the player or the princess is gone. timeCache times each waiting step, and
 * generateCount counts the enemies still to spawn in the wave. At the end the best wave is saved
 * and a result panel appears after a delay, while Resurrection restarts the current wave.
 */
using System.Collections.Generic;
using UnityEngine;
using RangerNet;

namespace BelvoTix
{
    public class DefenseController : ControllerBase
    {
        [System.NonSerialized]
        public DefenseUIController duc;
        public GameObject princessPerfabs;
        [System.NonSerialized]
        public DefenseState defenseState;
        [System.NonSerialized]
        public int Wave = 1;
		public const int QuantityRateBase = 1;
		public const int QuantityRateMax = 10;
        public const int QuantityRate=1;
        public const float AbilityRateBase= 0.5f;
        public const float AbilityRate = 0.035f;
        public const float DelayTime = 4f;
        public const float StartWaitTime = 1f;
        public const float WaveWaitTime = 2f;
        public const int BaseMoveSpeed = 150;
        /// <summary>
        /// This float field hides the int timeCache inherited from ControllerBase, and the code in
        /// this class uses this one.
        /// </summary>
        float timeCache;
        int generateCount;
        public const float generateInterval = 1;
        GameObject princessGameObject;
        bool isResurrection;
        public int totalKillCount;

        // Use this for initialization
        void Start()
        {
            flags = Resources.LoadAll<Sprite>("Graphics/Flags");
            Tank tank = SpawPlayer(1f);
            // Each report from the tank replaces the stored total instead of adding to it.
            tank.onKill += (count) =>
            {
                totalKillCount = count;
            };
            tank.Camp = Camp.Red;
            this.SpawPrincess();
            this.duc = GameObject.Find("UI").GetComponent<DefenseUIController>();
            // Crates drop every 40 seconds, the first after 40 seconds. The first wave begins
            // DelayTime seconds after start, when DelayStart sets the Start state.
            InvokeRepeating("SpawSingleCrate", 40, 40);
            Invoke("DelayStart", DelayTime);
        }
        
        public void SpawPrincess()
        {
            List<EnemyData> ed = GameData.getAllData<EnemyData>();
            // The princess uses the first EnemyData entry at the top ability rate, with fixed
            // speed and no shooting, placed at the map centre.
            EnemyData enemyData = ed[0];
            GameObject princessObj = RangerNetwork.InstantiateSceneObject(this.princessPerfabs.name, new Vector3(0,0.1f,0));
            Enemy enemy = princessObj.GetComponent<Enemy>();
            enemy.setData(enemyData, ControllerBase.ABILITY_RATE_MAX);
            enemy.MoveSpeed = BaseMoveSpeed;
            enemy.ShootSpeed = 0;
            enemy.Camp = Camp.Red;
            princessGameObject = princessObj;
            enemy.isPrincess = true;
        }

        void DelayStart()
        {
            defenseState = DefenseState.Start;
        }


        void Update()
        {

            switch (defenseState)
            {
                case DefenseState.Start:
                    // Start lasts one frame: it shows the wave tip and records the time for the
                    // StartWait delay.
                    defenseState = DefenseState.StartWait;
					this.duc.ShowTips(string.Format(GameData.getText("55"), this.Wave.ToString()));
                  
                    timeCache = Time.time;
                    break;
                case DefenseState.StartWait:
                    if (Time.time - timeCache > StartWaitTime)
                    {
                        defenseState = DefenseState.OutMonster;
                    }
                    break;
                case DefenseState.OutMonster:
                    defenseState = DefenseState.OutingMonster;
                    timeCache = Time.time;
                    // Enemies per wave grow by one every two waves, capped at QuantityRateMax:
                    // wave 1 gives 1, wave 5 gives 3, and wave 18 and later give 10.
                    generateCount =QuantityRateBase + Wave/2;
					if (generateCount >= QuantityRateMax)
                    {
						generateCount = QuantityRateMax;
                    }
                    break;
                case DefenseState.OutingMonster:
                    // One enemy spawns per generateInterval seconds until generateCount reaches
                    // zero.
                    OutMonster();
                    if (generateCount <= 0)
                    {
                        defenseState = DefenseState.EndMonster;
                    }
                    break;
                case DefenseState.EndMonster:
                    // Unity reports destroyed objects as null, so losing the player or the
                    // princess ends the game. Wave - 1 is the last fully cleared wave, and it is
                    // saved only when it beats the stored best.
                    if (character == null || princessGameObject==null)
                    {
                        defenseState = DefenseState.End;
                        UserData ud = GlobalManager.getUserData();
                        if (ud.Wave < Wave-1)
                        {
                            ud.Wave = Wave-1;
                            GlobalManager.saveUserData(ud);
                        }
                        GlobalManager.recordData();
                        GlobalManager.AddKillCount(this.totalKillCount);
                        Invoke("DelayShowSuccess", 3);
                    }
                    else if (enemys.Count == 0)
                    {
                        timeCache = Time.time;
                        this.defenseState = DefenseState.EndWait;
                    }
                    break;
                case DefenseState.EndWait:
                    if (Time.time - timeCache > WaveWaitTime)
                    {
                        Wave++;
                        defenseState = DefenseState.Start;
                    }
                    break;
                case DefenseState.End:
                    break;
            }

        }

        void DelayShowSuccess()
        {
            duc.ShowSuccessPanel();
            DefenseSuccessPanel dsp = duc.defenseSuccessPanel.GetComponent<DefenseSuccessPanel>();
            // Waves cleared is Wave - 1, since the wave in progress at the end does not count.
            dsp.ShowResult(Wave - 1, totalKillCount);
        }

        void DelayShowAd()
        {
			// Accepting restarts the match through Resurrection; declining shows the result panel
			// after 3 seconds.
			this.duc.ShowConifrmPanel(GameData.getText ("93"), () => 
				{
					this.isResurrection = true;
					this.Resurrection();
					this.duc.ShowTips(GameData.getText ("94"));

				}, () => 
				{
					Invoke("DelayShowSuccess", 3);
				},true);
        }

        void OutMonster()
        {
            if (Time.time - timeCache > generateInterval)
            {
                Vector3 pos = GetMapRandomPosition();
                // Enemy strength rises by 0.035 per wave from 0.5, so wave 10 gives 0.85. Shooting
                // accuracy drops by one per wave from the maximum and is clamped at the minimum.
                Enemy enemy = this.SpawSingleComputer(pos, AbilityRateBase+Wave*AbilityRate);
                if (enemy != null)
                {
                    float accuracy = Enemy.MAX_SHOOT_ACCURACY - Wave;
                    if (accuracy < Enemy.MIN_SHOOT_ACCURACY)
                    {
                        accuracy = Enemy.MIN_SHOOT_ACCURACY;

                    }
                    enemy.shootAccuracy = accuracy;
                }
                timeCache = Time.time;
                generateCount--;
            }
        }
        void Resurrection()
        {
            if (character != null)
            {
                Destroy(character);
            }
            if (princessGameObject != null)
            {
                Destroy(princessGameObject);
            }
            // Every tracked enemy is destroyed before the list is cleared, so no computers from
            // the lost attempt remain.
            for (int i = 0; i < enemys.Count; i++)
            {

                if (enemys[i] != null)
                {
                    Destroy(enemys[i].gameObject);
                }
            }
            this.enemys.Clear();
            // Wave is not reset, so play resumes at the wave that was lost, 3 seconds later, when
            // DelayStart moves the state out of End.
            SpawPlayer(1f);
            Tank tank = character.GetComponent<Tank>();
            tank.Camp = Camp.Red;
            this.SpawPrincess();
            this.Invoke("DelayStart", 3);


        }
    }
}
