// Stand-in for DOTween's (DG.Tweening) shortcuts on Transform and RectTransform (move, rotate,
// scale, blendable, punch, shake, anchored position) and DOKill on components.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static partial class ShortcutExtensions
    {
        // ---- helpers ----
        internal static Tweener Vec3(object target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 end, float duration, bool snapping)
        {
            DOSetter<Vector3> set = snapping ? v => setter(Snap(v)) : setter;
            return DOTween.To(getter, set, end, duration).SetTarget(target);
        }

        internal static Tweener Float(object target, DOGetter<float> getter, DOSetter<float> setter, float end, float duration, bool snapping = false)
        {
            DOSetter<float> set = snapping ? v => setter(Mathf.Round(v)) : setter;
            return DOTween.To(getter, set, end, duration).SetTarget(target);
        }

        static Vector3 Snap(Vector3 v) { return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)); }

        internal static Tweener Offsets(object target, Action capture, Action<Vector3> apply, Vector3[] offsets, float duration)
        {
            return DOTween.Add(new OffsetPathTweener(capture, apply, offsets, duration)).SetTarget(target);
        }

        // Punch: out along the punch, back past the start by 'elasticity', shrinking, ending at the start.
        internal static Vector3[] PunchOffsets(Vector3 punch, float duration, int vibrato, float elasticity)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            elasticity = Mathf.Clamp01(elasticity);
            var o = new Vector3[n];
            for (int i = 0; i < n - 1; i++)
            {
                float decay = 1f - (float)i / n;
                o[i] = i % 2 == 0 ? punch * decay : -punch * (elasticity * decay);
            }
            o[n - 1] = Vector3.zero;
            return o;
        }

        // Shake: random directions (each turned from the opposite of the last by up to 'randomness'
        // degrees) scaled by the strength per axis, fading if asked, ending at the start.
        internal static Vector3[] ShakeOffsets(float duration, Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            randomness = Mathf.Clamp(randomness, 0f, 180f);
            var o = new Vector3[n];
            Vector3 dir = Vector3.zero;
            for (int i = 0; i < n - 1; i++)
            {
                if (i == 0) dir = RandomDirection(strength);
                else
                {
                    Vector3 back = -dir;
                    Vector3 side = RandomDirection(strength);
                    side = side - back * Vector3.Dot(side, back);
                    // This stub draws from a generator seeded with 7 and reseeded on reset, so
                    // shakes repeat from run to run; DOTween's shakes draw from
                    // UnityEngine.Random.
                    float angle = DOTween.RandomRange(-randomness, randomness) * Mathf.Deg2Rad;
                    dir = side.sqrMagnitude < 1e-6f ? back : (back * Mathf.Cos(angle) + side.normalized * Mathf.Sin(angle)).normalized;
                }
                float amp = fadeOut ? 1f - (float)i / n : 1f;
                o[i] = Vector3.Scale(dir, strength) * amp;
            }
            o[n - 1] = Vector3.zero;
            return o;
        }

        static Vector3 RandomDirection(Vector3 strength)
        {
            Vector3 v = new Vector3(strength.x != 0 ? DOTween.RandomRange(-1f, 1f) : 0f,
                strength.y != 0 ? DOTween.RandomRange(-1f, 1f) : 0f,
                strength.z != 0 ? DOTween.RandomRange(-1f, 1f) : 0f);
            if (v.sqrMagnitude < 1e-6f) v = strength.x != 0 ? Vector3.right : strength.y != 0 ? Vector3.up : Vector3.forward;
            return v.normalized;
        }

        static Tweener Rotate(Transform target, bool local, Vector3 end, float duration, RotateMode mode)
        {
            if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd)
                return RotateBy(target, local, end, duration, mode == RotateMode.LocalAxisAdd);
            DOGetter<Vector3> getter = local ? () => target.localEulerAngles : () => target.eulerAngles;
            DOSetter<Vector3> setter = local ? v => target.localRotation = Quaternion.Euler(v) : v => target.rotation = Quaternion.Euler(v);
            var t = (TweenerCore<Vector3>)DOTween.To(getter, setter, end, duration).SetTarget(target);
            if (mode == RotateMode.Fast)
                t.adjustEnd = (s, e) => s + new Vector3(Mathf.DeltaAngle(s.x, e.x), Mathf.DeltaAngle(s.y, e.y), Mathf.DeltaAngle(s.z, e.z));
            return t;
        }

        // Adds a rotation over time, frame by frame, so that other tweens on the same rotation add up.
        static Tweener RotateBy(Transform target, bool local, Vector3 by, float duration, bool aroundOwnAxes)
        {
            Vector3 last = Vector3.zero;
            return DOTween.To(() => last, v =>
            {
                Quaternion step = Quaternion.Inverse(Quaternion.Euler(last));
                last = v;
                Quaternion r = local ? target.localRotation : target.rotation;
                r = aroundOwnAxes ? r * step * Quaternion.Euler(v) : Quaternion.Euler(v) * step * r;
                if (local) target.localRotation = r; else target.rotation = r;
            }, by, duration).SetTarget(target);
        }

        // ---- Transform: move ----
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        { return Vec3(target, () => target.position, v => target.position = v, endValue, duration, snapping); }
        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        { return Float(target, () => target.position.x, x => { Vector3 p = target.position; p.x = x; target.position = p; }, endValue, duration, snapping); }
        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        { return Float(target, () => target.position.y, y => { Vector3 p = target.position; p.y = y; target.position = p; }, endValue, duration, snapping); }
        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        { return Float(target, () => target.position.z, z => { Vector3 p = target.position; p.z = z; target.position = p; }, endValue, duration, snapping); }
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        { return Float(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = x; target.localPosition = p; }, endValue, duration, snapping); }
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        { return Float(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration, snapping); }

        // ---- Transform: rotate and scale ----
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        { return Rotate(target, false, endValue, duration, mode); }
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        { return Rotate(target, true, endValue, duration, mode); }
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        { return Vec3(target, () => target.localScale, v => target.localScale = v, endValue, duration, false); }
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        { return DOScale(target, new Vector3(endValue, endValue, endValue), duration); }
        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        { return Float(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration); }

        // ---- Transform: blendable (adds its change each frame, so several combine) ----
        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            Vector3 last = Vector3.zero;
            return DOTween.To(() => last, v =>
            {
                Vector3 p = target.position + (v - last);
                last = v;
                target.position = snapping ? Snap(p) : p;
            }, byValue, duration).SetTarget(target);
        }
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            Vector3 last = Vector3.zero;
            return DOTween.To(() => last, v =>
            {
                Vector3 p = target.localPosition + (v - last);
                last = v;
                target.localPosition = snapping ? Snap(p) : p;
            }, byValue, duration).SetTarget(target);
        }
        public static Tweener DOBlendableRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        { return RotateBy(target, false, byValue, duration, mode == RotateMode.LocalAxisAdd); }
        public static Tweener DOBlendableLocalRotateBy(this Transform target, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        { return RotateBy(target, true, byValue, duration, mode == RotateMode.LocalAxisAdd); }

        // ---- Transform: punch and shake (oscillate, end where they began) ----
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            Vector3 start = Vector3.zero;
            return Offsets(target, () => start = target.localPosition, o => target.localPosition = snapping ? Snap(start + o) : start + o,
                PunchOffsets(punch, duration, vibrato, elasticity), duration);
        }
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            Vector3 start = Vector3.one;
            return Offsets(target, () => start = target.localScale, o => target.localScale = start + o,
                PunchOffsets(punch, duration, vibrato, elasticity), duration);
        }
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = Vector3.zero;
            return Offsets(target, () => start = target.localPosition, o => target.localPosition = snapping ? Snap(start + o) : start + o,
                ShakeOffsets(duration, strength, vibrato, randomness, fadeOut), duration);
        }
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            Quaternion start = Quaternion.identity;
            return Offsets(target, () => start = target.localRotation, o => target.localRotation = o == Vector3.zero ? start : start * Quaternion.Euler(o),
                ShakeOffsets(duration, strength, vibrato, randomness, fadeOut), duration);
        }

        // ---- RectTransform ----
        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        { return Float(target, () => target.anchoredPosition.y, y => { Vector2 p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration, snapping); }
        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
        {
            Vector2 start = Vector2.zero;
            return Offsets(target, () => start = target.anchoredPosition, o =>
            {
                Vector2 p = start + new Vector2(o.x, o.y);
                target.anchoredPosition = snapping ? new Vector2(Mathf.Round(p.x), Mathf.Round(p.y)) : p;
            }, PunchOffsets(punch, duration, vibrato, elasticity), duration);
        }

        // ---- any component ----
        public static int DOKill(this Component target, bool complete = false) { return DOTween.Kill(target, complete); }
    }
}
