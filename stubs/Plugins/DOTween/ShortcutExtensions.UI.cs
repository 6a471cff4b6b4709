// Stand-in for DOTween (DG.Tweening): the shortcut tweens on UI graphics (Image, Text ...): fade and color.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensionsUI
    {
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.color.a;
                return e =>
                {
                    var c = target.color;
                    c.a = from + (endValue - from) * e;
                    target.color = c;
                };
            });
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return new Tweener(target, duration, () =>
            {
                var from = target.color;
                return e => target.color = new Color(
                    from.r + (endValue.r - from.r) * e,
                    from.g + (endValue.g - from.g) * e,
                    from.b + (endValue.b - from.b) * e,
                    from.a + (endValue.a - from.a) * e);
            });
        }
    }
}
