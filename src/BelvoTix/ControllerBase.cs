/*
 * Shared base for match scenes. It spawns the local player's tank and points the camera at it, and
 * it spawns computer enemies, experience cubes and crates through the networking layer. The fields
 * enemys, experienceCubes and character hold the state that the spawn methods and subclasses
 * update. SwitchMasterSpawHandle starts the repeating cube and crate timers, and
 * ComputerCountHandle is a coroutine that keeps players plus computers within maxPlayerCount every
 * five seconds. GetAllPlayerAndAiList gathers scoreboard entries and AddPlayerListSort gives them
 * ranks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RangerNet;
using System.Linq;
using System;

namespace BelvoTix
{
	public class ControllerBase : MonoBehaviour
	{
        public const int  GOLD_PER_ONE_KILL = 5;
        public const int EXPERIENCE_CUBE_COUNT = 50;
        public const float CUBE_SPAW_TIME = 1;
        public const float CRATE_SPAW_TIME = 20;
        public const float ABILITY_RATE_MIN = 0.55f;
        public const float ABILITY_RATE_MAX = 1.4f;
        public const float TEAM_CHANGE_RATE = 0.7f;
        const float timeBetweenSpawn = 5f;
        [System.NonSerialized]
        public int rommKillCount = 0;
        public Vector2 mapSize = new Vector2 (80, 80);

        //if max player in room and maxPlayerCount not equal,computer will in and out,maxPlayerCount is not be smaller than real player count
        public int maxPlayerCount = 6;
        public bool IsShowIamge = true;

        public GameObject ExperienceCubePrefabs;
        public GameObject CratePrefabs;

		[System.NonSerialized]
		public List<Enemy> enemys = new List<Enemy> ();
        [System.NonSerialized]
		public List<GameObject> experienceCubes = new List<GameObject> ();
        [System.NonSerialized]
		public int timeCache = 0;
        [System.NonSerialized]
        public GameState gameState;
        [System.NonSerialized]
        public GameObject character;
        [System.NonSerialized]
        public Sprite[] flags;

		/// <summary>
		/// Takes the first hero the user marks IsBattle, applies rune buffs to its tank data and
		/// creates the tank at a random map spot. That tank becomes character and the camera
		/// target. The camera's orthographic size is set from the tank's ViewSize, so larger values
		/// show more of the map.
		/// </summary>
		public virtual Tank SpawPlayer (float rate)
		{
			UserData ud = GlobalManager.getUserData ();
			UserHeroData uhd = ud.Heros.FirstOrDefault (a => a.IsBattle == true);
			TankData td = GlobalManager.ApplyRuneBuff (GameData.getSingleData<TankData> (uhd.ID));
			Vector3 pos = GetMapRandomPosition ();
			GameObject tankObj = RangerNetwork.Instantiate (td.Prefabs, pos);
			this.character = tankObj;
			Tank tank = tankObj.GetComponent<Tank> ();
			tank.setData (td, rate);
            Camera.main.GetComponent<Camera>().orthographicSize = (float)td.ViewSize;
			this.InitCameraFollow (tankObj.transform);
			return tank;
		}
			
       
		/// <summary>
		/// Same steps as the other overload, but the tank spawns at the given position instead of a
		/// random one.
		/// </summary>
		public virtual Tank  SpawPlayer (float rate, Vector3 pos)
		{
			UserData ud = GlobalManager.getUserData ();
			UserHeroData uhd = ud.Heros.FirstOrDefault (a => a.IsBattle == true);
			TankData td = GlobalManager.ApplyRuneBuff (GameData.getSingleData<TankData> (uhd.ID));
			GameObject tankObj = RangerNetwork.Instantiate (td.Prefabs, pos);
			this.character = tankObj;
			Tank tank = tankObj.GetComponent<Tank> ();
			tank.setData (td, rate);
            Camera.main.GetComponent<Camera>().orthographicSize = (float)td.ViewSize;
            this.InitCameraFollow (tankObj.transform);
			return tank;
		}

		/// <summary>
		/// Each value is multiplied by rate and truncated to an int. For example, LifeBase 100 at
		/// rate 0.55 becomes 55, and Life 101 also becomes 55 (55.55 truncated).
		/// </summary>
		public void ChangeTankAbility (Tank _playerModel, float rate)
		{
            
			_playerModel.LifeBase = (int)(_playerModel.LifeBase * rate);
			_playerModel.Life = (int)(_playerModel.Life * rate);
			_playerModel.Power = (int)(_playerModel.Power * rate);
			_playerModel.PowerBase = (int)(_playerModel.PowerBase * rate);
		}

		public void InitCameraFollow (Transform transform)
		{
			// The rig is looked up by object name, and the follow target is set only when the rig
			// carries a CameraFollow component.
			CameraFollow cf = GameObject.Find ("CameraRig").GetComponent<CameraFollow> ();
			if (cf != null) {
				cf.m_TankToFollowTransform = transform;
            }
		}

		public Vector3 GetMapRandomPosition ()
		{
			// Coordinates are drawn around the map centre: with the default 80 by 80 map the
			// bounds passed are -40 and 40 on both axes. The y value places the point just above
			// the ground plane.
			int x = MathUtils.GetRandomNumber ((int)-(mapSize.x / 2), (int)(mapSize.x / 2));
			int z = MathUtils.GetRandomNumber ((int)-(mapSize.y / 2), (int)(mapSize.y / 2));
			return new Vector3 (x, 0.01f, z);
		}

		public Enemy SpawSingleComputer (Vector3 pos,float abilityRate)
		{
			// Without a room nothing is spawned and null is returned, so callers must check the
			// result.
			if (RangerNetwork.room != null) {
				List<EnemyData> ed = GameData.getAllData<EnemyData> ();
				// One enemy type is chosen from all loaded EnemyData by an index drawn between 0
				// and Count - 1.
				int index = MathUtils.GetRandomNumber (0, ed.Count - 1);
				EnemyData enemyData = ed [index];
				GameObject enemyObj = RangerNetwork.InstantiateSceneObject (enemyData.Prefabs, pos);
				Enemy enemy = enemyObj.GetComponent<Enemy> ();
				enemy.setData (enemyData, abilityRate);
				this.enemys.Add (enemy);
				return enemy;
			}
			return null;
		}

		public IEnumerator ComputerCountHandle ()
		{
			while (true) {
				int playerCount = RangerNetwork.room.playerList.Count;
				int computerCount = this.enemys.Count;
				int totalCount = playerCount + computerCount;
				// Trims computers when players plus computers exceed maxPlayerCount. Example: max
				// 6, 4 players and 5 computers give a total of 9 and an excess of 3; since 3 is
				// less than 5, three computers are destroyed. With 8 players and 2 computers the
				// excess of 4 is not less than 2, so every computer is removed.
				if (totalCount > this.maxPlayerCount) {
					if (totalCount - maxPlayerCount < computerCount) {
						for (int i = 0; i < totalCount - maxPlayerCount; i++) {
							// Removing index 0 on each pass drops the earliest-added computers
							// first.
							Destroy (this.enemys [0].gameObject);
							this.enemys.RemoveAt (0);
						}
					} else {
						for (int i = 0; i < computerCount; i++) {
							Destroy (this.enemys [i].gameObject);
						}
						this.enemys.Clear ();
					}

				}
                if(GlobalManager.modeCategory== ModeCategory.Team)
                {
                    ChangeEnemyTeam();
                }
				yield return new WaitForSeconds (5f);
			}

		}

		/// <summary>
		/// masterclient handle enemy Data
		/// </summary>
		public void ChangeMasterEnemyHandle ()
		{	
			// Sends each computer's name and image to all clients, and in team mode its camp to
			// the other clients.
			foreach (Enemy e in enemys) {
				e.rangerView.RPC ("setNameRPC", CustomTarget.All, e.nicName.text,e.ImageName);
                if (GlobalManager.modeCategory == ModeCategory.Team)
                {
                    e.rangerView.RPC("SetCamp", CustomTarget.Others,e.Camp);
                }

            }
		}

		public void AddAllEnemysToStore ()
		{
			// Adds every object tagged Enemy without checking what enemys already holds, so
			// calling it twice adds each enemy twice.
			GameObject [] enemyInScene = GameObject.FindGameObjectsWithTag ("Enemy");
			foreach (GameObject enemyObj in enemyInScene) {
				Enemy enemy = enemyObj.GetComponent<Enemy> ();
				this.enemys.Add (enemy);

			} 
		}

		public void SwitchMasterSpawHandle ()
		{
			// The timers are started by method name, so renaming SceneExperienceCubeHande or
			// SpawSingleCrate breaks them. Cubes are checked every second from 2 seconds on, and
			// crates spawn every 20 seconds from 5 seconds on.
			this.InvokeRepeating ("SceneExperienceCubeHande", 2, CUBE_SPAW_TIME);
			this.InvokeRepeating ("SpawSingleCrate", 5, CRATE_SPAW_TIME);
		}

        public void ChangeEnemyTeam()
        {
        }

		public void SpawExperienceCubes ()
		{
			// Places EXPERIENCE_CUBE_COUNT cubes at once, without the room check or the spawn
			// effect used by the single-cube methods.
			for (int i = 0; i < EXPERIENCE_CUBE_COUNT; i++) {
				Vector3 pos = GetMapRandomPosition ();
				GameObject cube = RangerNetwork.InstantiateSceneObject (this.ExperienceCubePrefabs.name, pos);
				this.experienceCubes.Add (cube);

			}
		}

		public void SpawSingleExperienceCube ()
		{
			if (RangerNetwork.room != null) {
				Vector3 pos = GetMapRandomPosition ();
				GameObject cube = RangerNetwork.InstantiateSceneObject (this.ExperienceCubePrefabs.name, pos);
                cube.GetComponent<ExperienceCube>().showSpawnFX();
				this.experienceCubes.Add (cube);
			}

		}

		public void SpawSingleExperienceCube (Vector3 pos)
		{
			if (RangerNetwork.room != null) {
				GameObject cube = RangerNetwork.InstantiateSceneObject (this.ExperienceCubePrefabs.name, pos);
                cube.GetComponent<ExperienceCube>().showSpawnFX();
                this.experienceCubes.Add (cube);
			}

		}

		public void SceneExperienceCubeHande ()
		{
			// Adds at most one cube per timer tick, so the map refills gradually toward
			// EXPERIENCE_CUBE_COUNT.
			if (this.experienceCubes.Count < EXPERIENCE_CUBE_COUNT) {
				this.SpawSingleExperienceCube ();
			} 
		}

		public void SpawSingleCrate ()
		{
			if (RangerNetwork.room != null) {
				Vector3 pos = GetMapRandomPosition ();
				// Crates appear 10 units above a random map point.
				RangerNetwork.InstantiateSceneObject (this.CratePrefabs.name, pos + new Vector3 (0, 10, 0));
			}
		}

		public virtual void ResetPlayer ()
		{
		}

        public List<TopItem> GetAllPlayerAndAiList()
        {
            // Computers are added first and players after them; this method does not sort the
            // list.
            List<TopItem> list = new List<TopItem>();
            if (RangerNetwork.room != null)
            {
                RangerPlayer rmp = RangerNetwork.Master;
                if (rmp != null)
                {
                    // Computers are found through the views owned by the master player, keeping
                    // only objects tagged Enemy that carry an Enemy component.
                    List<RangerView> views = rmp.views;
                    foreach (RangerView rv in views)
                    {
                        if (rv.gameObject != null)
                        {
                            if (rv.gameObject.tag == "Enemy")
                            {
                                Enemy enemy = rv.GetComponent<Enemy>();
                                if (enemy != null)
                                {
                                    list.Add(new TopItem {Name= enemy.NickName, KillCount = enemy.KillCount,DeadCount= enemy.DeadCount,Score = enemy.TotalScore, Camp=enemy.Camp,PlayerObject= rv.gameObject });

                                }
                            }
                        }

                    }

                }
            }
            if (RangerNetwork.room != null)
            {
                List<RangerPlayer> players = RangerNetwork.room.playerList;
                if (players != null)
                {
                    foreach (RangerPlayer rp in players)
                    {
                        if (rp.playerObject != null)
                        {
                            Tank tank = rp.playerObject.GetComponent<Tank>();
                            if (tank != null)
                            {
                                // The local player's entry is marked IsMine; otherwise every
                                // player's entry is filled the same way.
                                if (tank.rangerView.isMine)
                                {
                                    list.Add(new TopItem { Name = tank.NickName, KillCount = tank.KillCount, DeadCount = tank.DeadCount, Score = tank.TotalScore, Camp = tank.Camp, IsMine = true,PlayerObject= rp.playerObject });

                                }
                                else
                                {
                                    list.Add(new TopItem { Name = tank.NickName, KillCount = tank.KillCount, DeadCount = tank.DeadCount, Score = tank.TotalScore, Camp = tank.Camp ,PlayerObject = rp.playerObject });

                                }
                            }

                        }

                    }
                }
            }
            return list; 
        }
        public List<TopItem> AddPlayerListSort(List<TopItem> list)
        {
            // Ranks make sense when the list is already ordered by descending score. Equal scores
            // share a rank, and the next lower score takes its position number: scores 30, 20, 20,
            // 10 get ranks 1, 2, 2, 4. An empty list is returned unchanged.
            if (list.Count >= 1)
            {
                list[0].Sort = 1;
                for (int i = 1; i < list.Count; i++)
                {
                    if (list[i].Score < list[i - 1].Score)
                    {
                        list[i].Sort = i+1;
                    }
                    else
                    {
                        list[i].Sort = list[i - 1].Sort;
                    }
                }
            }
            return list;
        }

        public void playSoundEffect(AudioClip clip)
        {
            // Plays the clip on the AudioSource of the object tagged Sound, replacing the clip it
            // held; nothing happens if no such object exists.
            GameObject audioObj = GameObject.FindGameObjectWithTag("Sound");
            if (audioObj != null)
            {
                AudioSource audio = audioObj.GetComponent<AudioSource>();
                audio.clip = clip;
                audio.Play();
            }
        }

    }
}
