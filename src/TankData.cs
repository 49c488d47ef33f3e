/*
 * Defines the tank stat row loaded from bundled JSON and the save-file types that GameData reads
 * and writes with LitJson. A TankData row passes through GlobalManager.ApplyRuneBuff, which
 * changes Power, ShootSpeed, Life and MoveSpeed on a copy using the runes listed in UserData.Runes.
 * UserData is the whole profile: it is seeded from the bundled default, cached by
 * GlobalManager.getUserData and written back to UserData.json after each change. Rank, Wave and
 * ChickenCount are the figures recordData uploads, and AddLevelExperience advances Level and
 * Experience.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// LitJson maps JSON keys to these properties by name, and a key missing from a row leaves its
/// default. ShootSpeed and MoveSpeed are whole numbers, so a rune multiplier truncates: ShootSpeed
/// 7 with a 0.2 bonus becomes 8, since 7 * 1.2 is about 8.4. Life and Power take flat additions.
/// </summary>
public class TankData
{
    ///<Summary>
    ///ID
    ///</Summary>
    public int ID { set; get; }
    ///<Summary>
    ///名称
    ///</Summary>
    public string Title { set; get; }
    ///<Summary>
    ///描述
    ///</Summary>
    public string Description { set; get; }
    ///<Summary>
    ///生命值
    ///</Summary>
    public int Life { set; get; }
    ///<Summary>
    ///攻击力
    ///</Summary>
    public int Power { set; get; }
    ///<Summary>
    ///移动速度
    ///</Summary>
    public int MoveSpeed { set; get; }
    ///<Summary>
    ///爆炸范围
    ///</Summary>
    public double ExplosionRange { set; get; }
    ///<Summary>
    ///攻击距离
    ///</Summary>
    public double AttackRange { set; get; }
    ///<Summary>
    ///射击速度
    ///</Summary>
    public int ShootSpeed { set; get; }
    ///<Summary>
    ///磁力距离
    ///</Summary>
    public double MagneticRange { set; get; }
    ///<Summary>
    ///生命值回复
    ///</Summary>
    public int LifeRecovery { set; get; }
    ///<Summary>
    ///视野大小
    ///</Summary>
    public double ViewSize { set; get; }
    ///<Summary>
    ///攻击吸血
    ///</Summary>
    public double Vampire { set; get; }
    ///<Summary>
    ///护甲值
    ///</Summary>
    public int Armor { set; get; }
    ///<Summary>
    ///护甲穿透
    ///</Summary>
    public double ArmorPenetration { set; get; }
    ///<Summary>
    ///经验加速
    ///</Summary>
    public double ExperienceSpeed { set; get; }
    ///<Summary>
    ///碰撞伤害
    ///</Summary>
    public int CollisionDamage { set; get; }
    ///<Summary>
    ///闪避几率(0-1)
    ///</Summary>
    public float DodgeChance { set; get; }
    ///<Summary>
    ///暴击几率(0-1)
    ///</Summary>
    public float CritChance { set; get; }
    ///<Summary>
    ///模型
    ///</Summary>
    public string Prefabs { set; get; }
    /// <summary>
    /// 装饰外层模型
    /// </summary>
    public string DisplayPrefabs { set; get; }
    ///<Summary>
    ///技能
    ///</Summary>
    public List<int> Abilitys { set; get; }
    ///<Summary>
    ///价格
    ///</Summary>
    public int Cost { set; get; }
}

//PC端游戏存档数据
public class UserData
{
    /// <summary>
    /// ID
    /// </summary>
    public int ID { set; get; }
    ///<Summary>
    ///设备ID
    ///</Summary>
    public string DeviceID { set; get; }
    ///<Summary>
    ///用户名
    ///</Summary>
    public string Name { set; get; }
    ///<Summary>
    ///头像
    ///</Summary>
    public string ImageName { set; get; }
    ///<Summary>
    ///语音（1:简体中文，2:English, 3:日本語, 4:한국어）
    ///</Summary>
    public int Language { set; get; }
    ///<Summary>
    ///游戏进度
    ///</Summary>
    public int IsStart { set; get; }
    ///<Summary>
    ///是否背景音乐
    ///</Summary>
    public int IsMusic { set; get; }
    ///<Summary>
    ///是否音效
    ///</Summary>
    public int IsSound { set; get; }
    ///<Summary>
    ///主界面新手指引
    ///</Summary>
    public int MainGuided { set; get; }
    ///<Summary>
    ///战斗界面新手指引
    ///</Summary>
    public int BattleGuided { set; get; }
    ///<Summary>
    ///金币数量
    ///</Summary>
    public int Gold { set; get; }
    /// <summary>
    /// 经验
    /// </summary>
    public int Experience { set; get; }
    ///<Summary>
    ///钻石
    ///</Summary>
    public int CurrencyGem { set; get; }
    ///<Summary>
    ///英雄
    ///</Summary>
    public List<UserHeroData> Heros { set; get; }
    ///<Summary>
    ///颜色
    ///</Summary>
    public List<int> Colors { set; get; }
    ///<Summary>
    ///装饰
    ///</Summary>
    public List<int> Decorations { set; get; }
    ///<Summary>
    ///杆位
    ///</Summary>
    public int Rank { set; get; }

    /// <summary>
    /// 领主波数记录
    /// </summary>
    public int Wave { get; set; }
    /// <summary>
    /// 签到时间
    /// </summary>
    public string CheckinTime { get; set; }
    /// <summary>
    /// 广告展示次数
    /// </summary>
    public int AdsShowCount { get; set; }
    /// <summary>
    /// 是否展示过训练界面
    /// </summary>
    public int IsTraining { get; set; }
    /// <summary>
    /// 是否显示游戏礼包小旗子
    /// </summary>
    public int IsShowFlag { get; set; }
    /// <summary>
    /// 邀请码ID
    /// </summary>
    public int InvitationID { get; set; }
    /// <summary>
    /// 是否验证过邀请码
    /// </summary>
    public int IsInvitationVerification { get; set; }
    /// <summary>
    /// 广告到期时间
    /// </summary>
    public string AdsTime { get; set; }
    /// <summary>
    /// 总游戏次数
    /// </summary>
    public int TotalPlayCount { get; set; }
    /// <summary>
    /// 总胜利次数
    /// </summary>
    public int TotalSuccessCount { get; set; }
    /// <summary>
    /// 总失败的次数
    /// </summary>
    public int TotalFailureCount { get; set; }
    /// <summary>
    /// 总MVP成就数
    /// </summary>
    public int TotalMVPCount { get; set; }
    /// <summary>
    /// 击敌总数
    /// </summary>
    public int TotalKillCount { get; set; }
    /// <summary>
    /// 成就完成列表
    /// </summary>
    public List<int> CompletedAchievements { get; set; }
    /// <summary>
    /// 已领取奖励成就ID
    /// </summary>
    public List<int> RewardedAchievements { get; set; }
    /// <summary>
    /// 已经装备的符文
    /// </summary>
    public List<UserRune> Runes { get; set; }
    /// <summary>
    /// 玩家等级
    /// </summary>
    public int Level { get; set; }
    /// <summary>
    /// 符文库存
    /// </summary>
    public List<UserRuneCount> RunesAvaiable { get; set;  }
    /// <summary>
    /// 击杀僵尸总数
    /// </summary>
    public int ChickenCount { get; set; }
}

/// <summary>
/// One equipped rune slot in UserData.Runes. ApplyRuneBuff matches RuneID against RuneData.ID and
/// ignores Index, so the same rune in two slots gives its bonus twice.
/// </summary>
public class UserRune
{
    public int Index { set; get; }
    /// <summary>
    /// A RuneID with no RuneData row is dropped by the join and gives no bonus.
    /// </summary>
    public int RuneID { set; get; }
}

/// <summary>
/// Stock entry in UserData.RunesAvaiable that pairs a rune ID with how many are owned; it is kept
/// apart from the equipped list that ApplyRuneBuff reads.
/// </summary>
public class UserRuneCount
{
    public int RuneID { set;  get; }
    public int Count { set;  get; }
}

/// <summary>
/// Per-hero state saved inside UserData.Heros, keyed by ID. The chosen color and decoration are
/// stored as integer IDs next to two bool flags, and the whole entry is written again on every
/// saveUserData.
/// </summary>
public class UserHeroData
{
    ///<Summary>
    ///英雄ID
    ///</Summary>
    public int ID { set; get; }
    ///<Summary>
    ///出战状态
    ///</Summary>
    public bool IsBattle { set; get; }
    ///<Summary>
    ///当前颜色数据
    ///</Summary>
    public int CurrentColorID { set; get; }
    ///<Summary>
    ///当前装饰数据
    ///</Summary>
    public int CurrentDecorationID { set; get; }
    ///<Summary>
    ///已解锁状态 true:解锁 false:未解锁
    ///</Summary>
    public bool IsUnLocked { set; get; }
}
