// Stand-in for DOTween's (DG.Tweening) UI module shortcuts: fading a UI Text.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Text target, float endValue, float duration)
        { return ShortcutExtensions.Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration); }
    }
}
