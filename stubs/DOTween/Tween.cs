// Stand-in for the DOTween tweening library: a tween sets its end value at once, so Kill has
// nothing left to complete. Not DOTween's code.
namespace DG.Tweening
{
    public enum Ease
    {
        OutCirc,
    }

    public class Tween
    {
        public void Kill(bool complete = false)
        {
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOLocalMove(this UnityEngine.Transform target, UnityEngine.Vector3 endValue, float duration, bool snapping = false)
        {
            target.localPosition = endValue;
            return new Tween();
        }

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            return tween;
        }
    }
}
