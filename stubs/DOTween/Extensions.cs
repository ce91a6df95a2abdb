// Stand-in for DOTween's extension methods (DG.Tweening.ShortcutExtensions on Transform and Component,
// TweenSettingsExtensions for the fluent settings) as the game's scripts call them.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Kills the tweens made on this component or on its transform.
        /// </summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            // Besides tweens whose target is this component, this stub also kills those on its
            // transform; DOTween's DOKill kills only tweens whose target or id is the component
            // itself.
            if (ReferenceEquals(target, null)) return 0;
            Transform transform = target.gameObject == null ? null : target.transform;
            return TweenManager.Kill(t => ReferenceEquals(t.target, target) || (!ReferenceEquals(transform, null) && ReferenceEquals(t.target, transform)), complete);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, duration, endValue, snapping,
                () => target.localPosition.y,
                y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, duration, endValue, snapping,
                () => target.position.y,
                y => target.position = new Vector3(target.position.x, y, target.position.z));
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, duration, endValue, snapping, () => target.position, v => target.position = v, null);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, duration, endValue, false, () => target.localScale, v => target.localScale = v, null);
        }

        /// <summary>
        /// FastBeyond360 goes to the given angles as they are; LocalAxisAdd adds the given angles to the current ones.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            Func<Vector3, Vector3> endFromStart = null;
            if (mode == RotateMode.LocalAxisAdd) endFromStart = start => start + endValue;
            return Vector(target, duration, endValue, false, () => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v), endFromStart);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return DOShakePosition(target, duration, new Vector3(strength, strength, 0f), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            // vibrato and randomness are taken but never passed on in this stub, unlike DOTween,
            // where they set how often and how randomly the shake changes direction.
            ShakeTweener tween = new ShakeTweener();
            tween.transform = target;
            tween.duration = duration;
            tween.strength = strength;
            tween.snapping = snapping;
            tween.fadeOut = fadeOut;
            return On(target, tween);
        }

        /// <summary>
        /// Runs the tween on the target; one made on a destroyed target is killed at once, quietly, as DOTween does.
        /// </summary>
        static T On<T>(Transform target, T tween) where T : Tween
        {
            tween.target = target;
            tween.killed = target == null;
            return TweenManager.Add(tween);
        }

        static Tweener Axis(Transform target, float duration, float endValue, bool snapping, Func<float> getter, Action<float> setter)
        {
            FloatTweener tween = new FloatTweener();
            tween.duration = duration;
            tween.to = endValue;
            tween.snapping = snapping;
            tween.getter = getter;
            tween.setter = setter;
            return On(target, tween);
        }

        static Tweener Vector(Transform target, float duration, Vector3 endValue, bool snapping, Func<Vector3> getter, Action<Vector3> setter, Func<Vector3, Vector3> endFromStart)
        {
            VectorTweener tween = new VectorTweener();
            tween.duration = duration;
            tween.to = endValue;
            tween.snapping = snapping;
            tween.getter = getter;
            tween.setter = setter;
            tween.endFromStart = endFromStart;
            return On(target, tween);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T SetAs<T>(this T t, TweenParams tweenParams) where T : Tween
        {
            // Only ease and loops are copied from the params in this stub; DOTween's SetAs also
            // applies the other settings a TweenParams holds, such as id, delay and callbacks.
            if (tweenParams == null) return t;
            if (tweenParams.ease.HasValue) t.ease = tweenParams.ease.Value;
            if (tweenParams.loops.HasValue) t.loops = tweenParams.loops.Value;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            t.id = id;
            return t;
        }
    }
}
