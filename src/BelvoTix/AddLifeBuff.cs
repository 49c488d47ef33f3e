/*
 * A periodic buff that heals the unit by value on each interval.
 */
namespace BelvoTix
{
    /// <summary>
    /// 回血：每次间隔加血value
    /// </summary>
    public class AddLifeBuff : Buff
    {
        public override void executeInterval(Unit unit)
        {
            unit.AddLife(value);
        }
    }
}
