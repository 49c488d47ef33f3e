namespace BelvoTix
{
    /// <summary>
    /// 狂暴：Params [移动速度与射速增加的基础值比例, 持续时间]
    /// </summary>
    public class ViolentAbility : Ability
    {
        public override void execute()
        {
            addBuff(new ViolentBuff(), Params[1]);
        }
    }
}
