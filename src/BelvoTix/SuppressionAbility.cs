/*
 * Gives the releasing unit a SuppressionBuff with Params[0] extra shells, lasting Params[1]
 * seconds.
 */
using System;

namespace BelvoTix
{
    /// <summary>
    /// 炮火压制：Params [每次开火追加的炮弹数, 持续时间]
    /// </summary>
    public class SuppressionAbility : Ability
    {
        public override void execute()
        {
            addBuff(new SuppressionBuff { value = Convert.ToInt32(Params[0]) }, Params[1]);
        }
    }
}
