// Stand-in for DOTween's (DG.Tweening) shortcuts on Camera and Material: orthographic size, texture offset.
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        public static Tweener DOOrthoSize(this Camera target, float endValue, float duration)
        { return Float(target, () => target.orthographicSize, v => target.orthographicSize = v, endValue, duration); }

        public static Tweener DOOffset(this Material target, Vector2 endValue, float duration)
        { return DOTween.To(() => target.mainTextureOffset, v => target.mainTextureOffset = v, endValue, duration).SetTarget(target); }
    }
}
