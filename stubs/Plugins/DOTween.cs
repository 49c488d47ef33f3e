// Stand-in for the DOTween package (DG.Tweening), written from the game's callers: a tween changes nothing
// visible and completes after its duration of game time.
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tweener
    {
        internal TweenCallback m_OnComplete;

        public Tweener OnComplete(TweenCallback action)
        {
            m_OnComplete = action;
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            var t = new Tweener();
            Runtime.Schedule(target, duration, () =>
            {
                if (t.m_OnComplete != null)
                {
                    t.m_OnComplete();
                }
            });
            return t;
        }
    }
}
