using System;

namespace BelvoTix
{
    /// <summary>
    /// Buff as sent in an RPC; Duration is the time left, as clocks differ between machines.
    /// </summary>
    [Serializable]
    public struct BuffStuct
    {
        public string Kind;
        public float Duration;
        public float IntervalTime;
        public ExecuteCategory ExecuteCategory;
        public int PropID;
        public int Value;
        public int AbilityCategoryID;
        public int AbilityLevel;
    }
}
