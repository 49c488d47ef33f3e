/*
 * Raises the unit's move and shoot speeds by a multiple of their base values and takes the bonus
 * back on removal; Ability must be set, since the rate comes from its Params.
 */
using System;

namespace BelvoTix
{
    /// <summary>
    /// 狂暴：移动速度与射速各加上基础值的Ability.Params[0]倍，移除时减回
    /// </summary>
    public class ViolentBuff : Buff
    {
        /// <summary>
        /// Holds the applied bonuses so removeFrom subtracts exactly what execute added.
        /// </summary>
        private int moveSpeed;
        private int shootSpeed;

        public override void execute(Unit unit)
        {
            float rate = Convert.ToSingle(Ability.Params[0]);
            // Truncated to int: rate 0.3 on base 25 adds 7.
            moveSpeed = (int)(rate * unit.MoveSpeedBase);
            shootSpeed = (int)(rate * unit.ShootSpeedBase);
            unit.MoveSpeed += moveSpeed;
            unit.ShootSpeed += shootSpeed;
            unit.GetComponent<TankFX>().ShowFX(FX.Violent);
        }

        public override void removeFrom(Unit unit)
        {
            unit.MoveSpeed -= moveSpeed;
            unit.ShootSpeed -= shootSpeed;
            unit.GetComponent<TankFX>().HideFX(FX.Violent);
        }
    }
}
