/*
 * A periodic buff that deals value damage on each interval, with no attacker passed.
 */
namespace BelvoTix
{
    /// <summary>
    /// 毒：每次间隔扣血value
    /// </summary>
    public class PoisonBuff : Buff
    {
        public override void executeInterval(Unit unit)
        {
            unit.TakeDamage(value, null);
        }
    }
}
