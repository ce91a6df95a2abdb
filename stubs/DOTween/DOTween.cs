// Stand-in for DOTween's entry points (DG.Tweening.DOTween, DOVirtual) and its tween runner: tweens
// advance once a frame from the engine's PlayerLoop.OnFrame; a restarted clock drops them all.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        sealed class Settings : IDOTweenInit
        {
        }

        /// <summary>
        /// This stub ignores all three arguments; DOTween's Init applies them as the recycling,
        /// safe-mode and log settings.
        /// </summary>
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            TweenManager.Hook();
            return new Settings();
        }

        /// <summary>
        /// Kills every tween whose id equals targetOrId or whose target is it; with complete, each
        /// finite tween first jumps to its end and calls OnComplete. Returns how many were killed.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            return TweenManager.Kill(t => TweenManager.Matches(t, targetOrId), complete);
        }
    }

    public static class DOVirtual
    {
        /// <summary>
        /// ignoreTimeScale is never read in this stub; in DOTween, true makes the delay run on
        /// unscaled time.
        /// </summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            CallbackTween tween = new CallbackTween();
            tween.delay = delay;
            tween.onComplete = callback;
            return TweenManager.Add(tween);
        }

        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float value = from;
            FloatTweener tween = new FloatTweener();
            tween.from = from;
            tween.to = to;
            tween.fromGiven = true;
            tween.duration = duration;
            tween.getter = () => value;
            tween.setter = x =>
            {
                value = x;
                if (onVirtualUpdate != null) onVirtualUpdate(x);
            };
            return TweenManager.Add(tween);
        }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;
        static float lastTime;
        static int lastFrame;

        internal static void Hook()
        {
            if (hooked) return;
            hooked = true;
            PlayerLoop.OnFrame += Update;
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            Hook();
            DropIfRestarted();
            tweens.Add(tween);
            return tween;
        }

        static void DropIfRestarted()
        {
            if (Time.time < lastTime || Time.frameCount < lastFrame) tweens.Clear();
            lastTime = Time.time;
            lastFrame = Time.frameCount;
        }

        static void Update()
        {
            DropIfRestarted();
            float now = Time.time;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.killed) continue;
                if (tween.TargetGone)
                {
                    tween.killed = true;
                    continue;
                }
                try
                {
                    tween.Advance(now);
                }
                catch (Exception ex)
                {
                    tween.killed = true;
                    Debug.LogException(ex);
                }
            }
            tweens.RemoveAll(t => t.killed);
        }

        internal static bool Matches(Tween tween, object targetOrId)
        {
            if (targetOrId == null) return false;
            if (targetOrId is UnityEngine.Object) return ReferenceEquals(tween.id, targetOrId) || ReferenceEquals(tween.target, targetOrId);
            return Equals(tween.id, targetOrId);
        }

        internal static int Kill(Func<Tween, bool> match, bool complete)
        {
            int count = 0;
            foreach (Tween tween in tweens.ToArray())
            {
                if (tween.killed || !match(tween)) continue;
                count++;
                if (complete && tween.loops >= 0 && !tween.TargetGone) tween.Complete();
                tween.killed = true;
            }
            tweens.RemoveAll(t => t.killed);
            return count;
        }

        internal static void Invoke(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        internal static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
    }
}
