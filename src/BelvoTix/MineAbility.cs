/*
 * Starts a mine generator on the releasing tank with interval Params[0] and damage Params[1], and
 * has the tank remove it after Params[2] seconds.
 */
using System;

namespace BelvoTix
{
    /// <summary>
    /// 地雷：Params [放雷间隔, 地雷伤害, 持续时间]
    /// </summary>
    public class MineAbility : Ability
    {
        public override void execute()
        {
            Tank tank = (Tank)ReleaseUnit;
            tank.CreateMineGenerator(Convert.ToSingle(Params[0]), Convert.ToInt32(Params[1]));
            tank.Invoke("DestoryMineGenerator", Convert.ToSingle(Params[2]));
        }
    }
}
