/*
 * Builds one level of an ability category from the game data and lets the subclass buff the unit
 * that released it. getSingle finds the AbilityData row for the category and level, creates the
 * class named by the category's Library in this namespace, and copies the cooldown and Params into
 * it. The caller sets ReleaseUnit before execute runs.
 */
using System;
using System.Linq;
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 技能：一个技能分类的某一级，具体的类由分类的Library给出
    /// </summary>
    public class Ability
    {
        public AbilityCategoryData AbilityCategory;
        public int Level;
        public double CoolingTime;
        public object[] Params;
        //上次释放时间
        public float ReleaseTime;
        public Unit ReleaseUnit;

        public static Ability getSingle(int abilityCategoryID, int level)
        {
            // First throws if no row matches both the category and the level.
            AbilityData data = GameData.getAllData<AbilityData>().First(a => a.AbilityCategoryID == abilityCategoryID && a.Level == level);
            AbilityCategoryData category = GameData.getSingleData<AbilityCategoryData>(abilityCategoryID);
            Ability ability = (Ability)Activator.CreateInstance(Type.GetType(typeof(Ability).Namespace + "." + category.Library));
            ability.AbilityCategory = category;
            ability.Level = level;
            ability.CoolingTime = data.CoolingTime;
            ability.Params = data.Params;
            return ability;
        }

        public virtual void execute()
        {
        }

        public virtual void execute(object[] targets)
        {
        }

        /// <summary>
        /// 给释放者加上本技能的Buff，持续duration秒
        /// </summary>
        protected void addBuff(Buff buff, object duration)
        {
            buff.Ability = this;
            // duration comes from Params as an object and is converted to seconds; EndTime is
            // absolute game time, so duration 5 at Time.time 12 ends at 17.
            buff.EndTime = Time.time + Convert.ToSingle(duration);
            ReleaseUnit.addBuff(buff);
        }
    }
}
