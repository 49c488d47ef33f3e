/*
 * Restores Params[0] life to the releasing unit and shows the heal effect on its TankFX.
 */
using System;

namespace BelvoTix
{
    /// <summary>
    /// 治疗：Params [回复生命]
    /// </summary>
    public class HealAbility : Ability
    {
        public override void execute()
        {
            ReleaseUnit.AddLife(Convert.ToInt32(Params[0]));
            ReleaseUnit.GetComponent<TankFX>().ShowFX(FX.Heal);
        }
    }
}
