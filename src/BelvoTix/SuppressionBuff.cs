/*
 * Sets the unit's SuppressionCount to value and shows its effect while the buff is active; removal
 * sets the count back to 0 instead of subtracting, and hides the effect.
 */
namespace BelvoTix
{
    /// <summary>
    /// 炮火压制：持续期间每次开火后再打出value发炮弹
    /// </summary>
    public class SuppressionBuff : Buff
    {
        public override void execute(Unit unit)
        {
            unit.SuppressionCount = value;
            unit.GetComponent<TankFX>().ShowFX(FX.FireSuppression);
        }

        public override void removeFrom(Unit unit)
        {
            unit.SuppressionCount = 0;
            unit.GetComponent<TankFX>().HideFX(FX.FireSuppression);
        }
    }
}
