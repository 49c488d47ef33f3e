/*
 * Holds a tank unit's stats, life, experience, kill and death counts, buffs and abilities, and
 * keeps life in step across clients. TakeDamage checks for friendly fire and subtracts life
 * through AddLifeRPC. On a kill, it asks CalculateKill for a streak category kept in the room's
 * custom properties, calls Dead, and credits the attacker's Tank with a kill, score and
 * experience. Buffs enter through addBuff, which applies them locally and forwards a struct to
 * other clients; buffUpdate must be called repeatedly to run and expire them. The Life and
 * LifeBase setters mirror their values into the TankHealth component on the same GameObject.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using RangerNet;

namespace BelvoTix
{
		public class Unit : RangerMonoBehaviour
		{
				/// <summary>
				/// 击杀一辆坦克的经验值
				/// </summary>
				public const int TANK_EXPERIENCE = 40;
				/// <summary>
				/// 死一次的经验值
				/// </summary>
				public const int TANK_DEAD_EXPERIENCE = 80;

				// 升级所需经验 等级累积
				public int[] EXPERIENCE_STORE = new int[] {
						50,
						60,
						70,
						80,
						90,
						100,
						110,
						120,
						130,
						140,
						150,
						160,
						170,
						180,
						190,
						200,
						210,
						220,
						230
				};

				/// <summary>
				/// 杀死坦克回调
				/// </summary>
				public Action<int> onKill;
				/// <summary>
				/// 死亡回调
				/// </summary>
				public Action<int> onDead;

				public int ID{ get; set; }

				public int MoveSpeed{ get; set; }
				//坦克的移动速度基础值

				public int MoveSpeedBase{ get; set; }

				//坦克每发炮弹发出去造成的伤害
				public int  Power{ get; set; }

				public int  PowerBase{ get; set; }
				//坦克每发炮弹的发射速度，该值越大，炮弹越快发出
				public int ShootSpeed{ get; set; }

				public int ShootSpeedBase{ get; set; }
				//爆炸伤害范围
				public float ExplosionRange{ get; set; }

				public float ExplosionRangeBase{ get; set; }
				//坦克相互攻击的范围
				public float AttackRange{ get; set; }

				public float AttackRangeBase{ get; set; }
				//场景中坦克搜索磁性棒的范围
				public float MagneticRange{ get; set; }

				public float MagneticRangeBase{ get; set; }

				public int LifeRecovery{ get; set; }

				public int LifeRecoveryBase{ get; set; }

				public float ViewSize{ get; set; }

				public float ViewSizeBase{ get; set; }
				//吸血
				public float Vampire{ get; set; }

				public float VampireBase{ get; set; }
				//护甲
				public int Armor{ get; set; }

				public int ArmorBase{ get; set; }

				public float ArmorPenetration{ get; set; }

				public float ArmorPenetrationBase{ get; set; }

				public float ExperienceSpeed{ get; set; }//经验值获取加速度

				public float ExperienceSpeedBase{ get; set; }

				public int CollisionDamage{ get; set; }

				public int CollisionDamageBase{ get; set; }
				//闪避
				public float DodgeChance{ get; set; }

				public float DodgeChanceBase{ get; set; }
				//暴击
				public float CritChance{ get; set; }

				public float CritChanceBase{ get; set; }
				//灭火次数
				public int SuppressionCount{ get; set; }

				private int lifeBase;

				/// <summary>
				/// Setting LifeBase also writes TankHealth.m_StartingHealth, so a TankHealth
				/// component must be on this GameObject before assignment; AddLifeRPC uses LifeBase
				/// as the upper bound for Life.
				/// </summary>
				public int LifeBase {
						get {
								return lifeBase;
						}
						set {
								TankHealth tHealth = gameObject.GetComponent<TankHealth> ();
								tHealth.m_StartingHealth = value;
								lifeBase = value;
						}
				}

				private int life;

				/// <summary>
				/// Every write also goes to TankHealth.CurrentHealth, including the unclamped
				/// intermediate value that AddLifeRPC assigns before clamping.
				/// </summary>
				public int Life {
						get {
								return life;
						}
						set {
								TankHealth tHealth = gameObject.GetComponent<TankHealth> ();
								tHealth.CurrentHealth = value;
								life = value;
						}
				}

				public string NickName { get; set; }

				public string ImageName { get; set; }

				private bool isWalk = true;

				public bool IsWalk {
						get {
								return isWalk;
						}
						set {
								isWalk = value;
						}
				}

				[NonSerialized]
				public Camp Camp;

				private int killCount = 0;

				/// <summary>
				/// The setter passes the new total to onKill on every assignment, even when the
				/// value is unchanged; DeadCount does the same with onDead.
				/// </summary>
				public int KillCount {
						get {
								return killCount;
						}
						set {
								killCount = value;
								if (onKill != null) {
										onKill (value);
								}
						}
				}

				private int deadCount = 0;

				public int DeadCount {
						get {
								return deadCount;
						}
						set {
								deadCount = value;
								if (onDead != null) {
										onDead (value);
								}
						}
				}

				public int TotalScore { get; set; }

				public int Level{ get; set; }

				public int Experience{ get; set; }

				/// <summary>
				/// 杀戮间隔
				/// </summary>
				private const float KILL_INTERVAL = 13.0f;
				//上一次杀戮时间
				[NonSerialized]
				public float KillTime;
				//连续击杀数
				[NonSerialized]
				public int ContinuousKillCount;
				//Buff集合
				public List<Buff> Buffs = new List<Buff> ();

				[NonSerialized]
				public List<Ability> Abilitys = new List<Ability> ();

				/// <summary>
				/// A hit that leaves Life above zero is also sent to other clients as AddLifeRPC; a
				/// killing hit instead resolves the kill, the kill category and the attacker's
				/// rewards on this client.
				/// </summary>
				public void TakeDamage (int hurt, Unit attacker)
				{
						// Life of zero or less means the unit is already dead, so further hits are
						// ignored and the kill is not resolved twice.
						if (Life <= 0) {
								return;
						}

						if (attacker != null) {
								Tank tank = attacker.GetComponent<Tank> ();
								if (tank != null) {
										if (GlobalManager.modeCategory == ModeCategory.Team
										    || GlobalManager.modeCategory == ModeCategory.Defense) {
												// Only in Team and Defense modes, and only for a
												// Tank attacker, does a same-camp hit deal nothing;
												// in any other mode such hits still land.
												if (Camp == attacker.Camp) {
														// 同一阵营不受伤害
														return;
												}
										}
								}
						}
						// 减自身

						AddLifeRPC (new object[] {
								-hurt
						});

						// Example: Life 30 and hurt 50 gives -20, which AddLifeRPC clamps to 0, so
						// this branch runs.
						if (Life <= 0) {
								KillCategory killCategory = CalculateKill (attacker);

								string attackName = string.Empty;
								string tartgetName = string.Empty;

								if (attacker != null) {
										attackName = attacker.NickName;
								}
								tartgetName = NickName;
								Dead (attackName, tartgetName, killCategory);

								if (attacker != null) {
										Tank tank = attacker.GetComponent<Tank> ();
										if (tank != null) {

												// In Team mode the attacker is credited only against
												// another camp; in every other mode any kill counts.
												// Credit is one kill, 40 score and 40 experience,
												// sent to AddTankExperience for objects tagged
												// "Tank" and to AddExperience otherwise.
												if (GlobalManager.modeCategory == ModeCategory.Team) {
														if (Camp != attacker.Camp) {
																tank.KillCount += 1;
																tank.TotalScore += TANK_EXPERIENCE;
																if (tank.gameObject.tag == "Tank") {
																		tank.AddTankExperience (TANK_EXPERIENCE);
																} else {
																		tank.AddExperience (TANK_EXPERIENCE);
																}
														}
												} else {
														tank.KillCount += 1;
														tank.TotalScore += TANK_EXPERIENCE;
														if (tank.gameObject.tag == "Tank") {
																tank.AddTankExperience (TANK_EXPERIENCE);
														} else {
																tank.AddExperience (TANK_EXPERIENCE);
														}
												}
										}
								}
						} else {
								rangerView.RPC ("AddLifeRPC", CustomTarget.Others, new object[] {
										-hurt
								});
						}
				}

				/// <summary>
				/// Works only in Melee, Team and Royale with a room present; otherwise it returns
				/// None. Example: the room's first kill is FirstBlood. A kill more than 13 s after
				/// the attacker's previous one is ShutDown and resets the streak to 1. Within 13 s,
				/// a streak of 0 gives ShutDown, 1 DoubleKill, 2 TripleKill and 3 or more
				/// Unstoppable.
				/// </summary>
				KillCategory CalculateKill (Unit attacker)
				{

						KillCategory killCategory = KillCategory.None;

						if (GlobalManager.modeCategory == ModeCategory.Melee
						    || GlobalManager.modeCategory == ModeCategory.Team
						    || GlobalManager.modeCategory == ModeCategory.Royale) {
								if (RangerNetwork.room != null) {

										int currentKillCount = 0;

										Hashtable roomHashtable = RangerNetwork.room.CustomProperties;

										// A missing key counts as zero kills so far.
										if (roomHashtable ["ROOM_KILL_COUNT"] != null) {
												currentKillCount = (int)roomHashtable ["ROOM_KILL_COUNT"];
										}

										if (attacker != null) {
												if (currentKillCount == 0) {
														killCategory = KillCategory.FirstBlood;
														attacker.ContinuousKillCount++;

												} else {

														if (Time.time - attacker.KillTime > KILL_INTERVAL) {
																killCategory = KillCategory.ShutDown;
																attacker.ContinuousKillCount = 1;
														} else {
																if (attacker.ContinuousKillCount == 0) {
																		killCategory = KillCategory.ShutDown;
																} else if (attacker.ContinuousKillCount == 1) {
																		killCategory = KillCategory.DoubleKill;
																} else if (attacker.ContinuousKillCount == 2) {
																		killCategory = KillCategory.TripleKill;
																} else {
																		killCategory = KillCategory.Unstoppable;
																}
																attacker.ContinuousKillCount++;
														}
												}

												// KillTime is refreshed on every attributed kill, so
												// the 13 s window always runs from the attacker's
												// latest kill.
												attacker.KillTime = Time.time;
										}

										// The room counter rises even without an attacker, so a
										// later kill is no longer FirstBlood.
										currentKillCount++;

										roomHashtable ["ROOM_KILL_COUNT"] = currentKillCount;

										// The whole property table is written back to the room.
										RangerNetwork.room.SetCustomProperties (roomHashtable);
								}
						}

						return killCategory;
				}

				/// <summary>
				/// 被击毁时。通知
				/// </summary>
				/// <param name="attackName">Attack name.</param>
				/// <param name="tartgetName">Target name.</param>
				/// <param name="killCategory">Kill category.</param>
				public virtual void Dead (string attackName, string tartgetName, KillCategory killCategory)
				{

				}

				/// <summary>
				/// Does nothing in this class; Level only changes where a subclass overrides it.
				/// </summary>
				public virtual void LevelUp ()
				{

				}

				/// <summary>
				/// EXPERIENCE_STORE[Level - 1] is the experience needed to leave level Level, so
				/// Level must be at least 1; at Level 20 or above nothing is added. Example: Level
				/// 1, Experience 40, add 40 gives 80 ≥ 50, so LevelUp runs and Experience becomes
				/// 30, or 0 if Level is now 20. A single add crosses at most one threshold.
				/// </summary>
				public virtual void AddExperience (int add)
				{
						if (Level <= EXPERIENCE_STORE.Length) {
								int maxExperience = EXPERIENCE_STORE [Level - 1];
								if (Experience + add >= maxExperience) {

										LevelUp ();

										if (Level == EXPERIENCE_STORE.Length + 1) {
												Experience = 0;
										} else {
												Experience = Experience + add - maxExperience;
										}
								} else {

										Experience += add;
								}
						}
				}

				/// <summary>
				/// Buff更新
				/// </summary>
				public void buffUpdate ()
				{
						// Expired buffs are unapplied through removeFrom and dropped; i-- keeps
						// the index on the element that shifted into this slot.
						for (int i = 0; i < Buffs.Count; i++) {
								Buff buff = Buffs [i];
								// 超过时间，移除Buff
								if (Time.time >= buff.EndTime) {
										buff.removeFrom (this);
										Buffs.Remove (buff);
										i--;
								} else {
										// 执行Buff
										if (!buff.isFirstExecute) {
												// The first update after a buff is added runs
												// execute once and starts its interval clock.
												buff.execute (this);
												buff.isFirstExecute = true;
												//设置上次执行时间
												buff.LastExecuteTime = Time.time;
										}
										//检查间隔执行
										if (buff.ExecuteCategory == ExecuteCategory.周期) {
												// Periodic buffs run executeInterval each time more
												// than IntervalTime seconds have passed since the
												// last run, so ticks land on update boundaries.
												if (Time.time - buff.LastExecuteTime > buff.IntervalTime) {
														buff.executeInterval (this);
														buff.LastExecuteTime = Time.time;
												}
										}
								}
						}
				}

				/// <summary>
				/// Applies the buff locally first, then sends a BuffStuct to other clients, which
				/// rebuild it with Buff.StuctToBuff and apply it through addLocalBuff.
				/// </summary>
				public void addBuff (Buff buff)
				{
						addLocalBuff (buff);
						rangerView.RPC ("addBuffRPC", CustomTarget.Others, new object[] {
								buff.ToStuct ()
						});
				}

				[RunRPC]
				public void addBuffRPC (object[] param)
				{
						BuffStuct buffStuct = (BuffStuct)param [0];

						Buff buff = Buff.StuctToBuff (buffStuct);

						addLocalBuff (buff);
				}

				/// <summary>
				/// Keeps at most one buff per ability category ID and one per positive PropID: a
				/// matching older buff is unapplied and removed before the new one is added. Buffs
				/// with neither are simply appended.
				/// </summary>
				public void addLocalBuff (Buff buff)
				{
						// 当Buff有关联Ability时
						if (buff.Ability != null && buff.Ability.AbilityCategory != null) {
								Buff temp = null;

								//查找Buff集合中是否同类型Buff
								foreach (var b in Buffs) {
										if (b.Ability != null && b.Ability.AbilityCategory != null) {
												if (b.Ability.AbilityCategory.ID == buff.Ability.AbilityCategory.ID) {
														temp = b;
														break;
												}
										}
								}

								if (temp != null) {
										//清除重复Buff,将这次Buff选项替换上次
										temp.removeFrom (this);
										Buffs.Remove (temp);
								}
						}

						if (buff.PropID > 0) {
								Buff temp = null;

								//查找Buff集合中是否同类型Buff
								foreach (var b in Buffs) {
										if (b.PropID > 0) {
												if (b.PropID == buff.PropID) {
														temp = b;
														break;
												}
										}
								}

								if (temp != null) {
										//清除重复Buff,将这次Buff选项替换上次
										temp.removeFrom (this);
										Buffs.Remove (temp);
								}
						}
						Buffs.Add (buff);
				}

				/// <summary>
				/// Each buff is unapplied before the list is cleared; clearing after the loop
				/// avoids changing Buffs while it is being enumerated.
				/// </summary>
				public void removeAllBuff ()
				{
						foreach (var buff in Buffs) {
								buff.removeFrom (this);
						}
						Buffs.Clear ();
				}

				/// <summary>
				/// 执行技能
				/// </summary>
				/// <param name="triggerScene">Trigger scene.</param>
				public void executeAbility (TriggerScene triggerScene)
				{
						// Runs every ability whose category trigger scene matches; each ability
						// needs a non-null AbilityCategory.
						foreach (var ability in Abilitys) {
								if (ability.AbilityCategory.TriggerScene == triggerScene) {
										ability.execute ();
								}
						}
				}

				/// <summary>
				/// Same as the overload above, but passes targets to each matching ability.
				/// </summary>
				public void executeAbility (TriggerScene triggerScene, object[] targets)
				{
						foreach (Ability ability in Abilitys) {
								if (ability.AbilityCategory.TriggerScene == triggerScene) {
										ability.execute (targets);
								}
						}
				}

				/// <summary>
				/// 添加生命值
				/// </summary>
				/// <param name="value">Value.</param>
				public void AddLife (int value)
				{
						// Applies the change here and sends the same value to other clients, so
						// every copy clamps it the same way.
						AddLifeRPC (new object[] {
								value
						});
						rangerView.RPC ("AddLifeRPC", CustomTarget.Others, new object[] {
								value
						});
				}

				[RunRPC]
				public void AddLifeRPC (object[] param)
				{
						// Expects an int boxed in param[0]. Life is clamped to [0, LifeBase];
						// example: LifeBase 100, Life 90, value 30 gives 120, which is then set to
						// 100.
						int value = (int)param [0];

						Life += value;
						if (Life > LifeBase) {
								Life = LifeBase;
						}
						if (Life < 0) {
								Life = 0;
						}
				}
		}
}
