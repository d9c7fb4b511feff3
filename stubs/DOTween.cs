// Stand-in for DOTween (DG.Tweening): there is no renderer to animate, so a tween lands on its end
// state at once and a punch, which ends where it began, changes nothing.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static void DOScale(this Transform target, Vector3 endValue, float duration)
        {
            target.localScale = endValue;
        }

        public static void DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity) { }

        public static void DOKill(this Transform target, bool complete) { }
    }

    public static class DOTween
    {
        public static void Clear() { }
    }
}
