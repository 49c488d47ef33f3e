/*
 * Base of timed effects on a unit, with conversion to and from BuffStuct for sending. ToStuct
 * stores the runtime class name, the seconds still left, and the source ability's category and
 * level. StuctToBuff recreates the class by name, turns the seconds left back into an EndTime on
 * the local clock and rebuilds the Ability from the data tables.
 */
using System;
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// Unit.buffUpdate calls execute once, then executeInterval every IntervalTime while periodic,
    /// and removeFrom at EndTime.
    /// </summary>
    public class Buff
    {
        public Ability Ability;
        public float EndTime;
        public ExecuteCategory ExecuteCategory;
        public float IntervalTime;
        public float LastExecuteTime;
        //道具Buff的道具ID
        public int PropID;
        public bool isFirstExecute;
        public int value;

        public virtual void execute(Unit unit)
        {
        }

        public virtual void executeInterval(Unit unit)
        {
        }

        public virtual void removeFrom(Unit unit)
        {
        }

        public BuffStuct ToStuct()
        {
            BuffStuct stuct = new BuffStuct();
            stuct.Kind = GetType().FullName;
            stuct.Duration = EndTime - Time.time;
            stuct.IntervalTime = IntervalTime;
            stuct.ExecuteCategory = ExecuteCategory;
            stuct.PropID = PropID;
            stuct.Value = value;
            if (Ability != null)
            {
                stuct.AbilityCategoryID = Ability.AbilityCategory.ID;
                stuct.AbilityLevel = Ability.Level;
            }
            return stuct;
        }

        public static Buff StuctToBuff(BuffStuct stuct)
        {
            // Kind is the full type name written by ToStuct; LastExecuteTime and isFirstExecute
            // are not carried and start at their defaults.
            Buff buff = (Buff)Activator.CreateInstance(Type.GetType(stuct.Kind));
            buff.EndTime = Time.time + stuct.Duration;
            buff.IntervalTime = stuct.IntervalTime;
            buff.ExecuteCategory = stuct.ExecuteCategory;
            buff.PropID = stuct.PropID;
            buff.value = stuct.Value;
            // 0 marks a buff with no source ability, since ToStuct leaves both fields at their
            // defaults when Ability is null.
            if (stuct.AbilityCategoryID > 0)
            {
                buff.Ability = Ability.getSingle(stuct.AbilityCategoryID, stuct.AbilityLevel);
            }
            return buff;
        }
    }
}
