/*
 * Describes one enemy type as a row that GameData.getAllData deserializes from the
 * language-specific JSON table named after the class. Its fields repeat TankData's combat stats
 * but leave out DisplayPrefabs and Cost.
 */
using System.Collections.Generic;

/// <summary>
/// LitJson fills these public settable properties by name, so each property name has to match a key
/// in the JSON rows. A key that a row lacks leaves the property at its default; for example,
/// Abilitys stays null and Life stays 0.
/// </summary>
public class EnemyData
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
    ///<Summary>
    ///技能
    ///</Summary>
    public List<int> Abilitys { set; get; }
}
