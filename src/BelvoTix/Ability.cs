using System.Linq;

namespace BelvoTix
{
    /// <summary>
    /// 技能：一个技能分类的某一级
    /// </summary>
    public class Ability
    {
        public AbilityCategoryData AbilityCategory;
        public int Level;
        public double CoolingTime;
        //上次释放时间
        public float ReleaseTime;
        public Unit ReleaseUnit;

        public static Ability getSingle(int abilityCategoryID, int level)
        {
            AbilityData data = GameData.getAllData<AbilityData>().First(a => a.AbilityCategoryID == abilityCategoryID && a.Level == level);
            Ability ability = new Ability();
            ability.AbilityCategory = GameData.getSingleData<AbilityCategoryData>(abilityCategoryID);
            ability.Level = level;
            ability.CoolingTime = data.CoolingTime;
            return ability;
        }

        public virtual void execute()
        {
        }

        public virtual void execute(object[] targets)
        {
        }
    }
}
