// Stand-in for DOTween's (DG.Tweening) audio module shortcuts: fading an AudioSource's volume.
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenModuleAudio
    {
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return ShortcutExtensions.Float(target, () => target.volume, v => target.volume = v, Mathf.Clamp01(endValue), duration);
        }
    }
}
