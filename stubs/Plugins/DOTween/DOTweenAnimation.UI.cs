// Stand-in for DOTween Pro's DOTweenAnimation (DG.Tweening): its Fade and Color animations, on the UI graphic
// (Image, Text ...) of its object.
using UnityEngine.UI;

namespace DG.Tweening
{
    public partial class DOTweenAnimation
    {
        partial void CreateGraphicTween(ref Tweener tween)
        {
            var graphic = GetComponent<Graphic>();
            if (graphic == null) return;
            tween = animationType == AnimationType.Fade ? graphic.DOFade(endValueFloat, duration) : graphic.DOColor(endValueColor, duration);
        }
    }
}
