// Stand-in for DOTween's tween types (DG.Tweening.Tween, Tweener, TweenParams, the callbacks and enums):
// a tween waits its delay, runs over its duration on the player clock, sets its end value and calls back.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Advance subtracts the creation time and the delay from the given time, starts the tween once
    /// (Begin, then onStart), and passes the eased fraction of the current loop to the subclass's
    /// Apply; past the last loop it calls Complete, which marks the tween killed, starts it if it
    /// never started, writes the end value through ApplyEnd and calls onComplete.
    /// </summary>
    public delegate void TweenCallback();

    public delegate void TweenCallback<in T>(T value);

    /// <summary>
    /// This stub has four eases; DOTween's Ease enum has many more.
    /// </summary>
    public enum Ease
    {
        Linear,
        InOutSine,
        OutCubic,
        InOutCubic
    }

    public enum RotateMode
    {
        FastBeyond360,
        LocalAxisAdd
    }

    public enum LogBehaviour
    {
    }

    public interface IDOTweenInit
    {
    }

    public class TweenParams
    {
        internal Ease? ease;
        internal int? loops;

        public TweenParams SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public TweenParams SetLoops(int loops)
        {
            this.loops = loops;
            return this;
        }
    }

    /// <summary>
    /// Time counts from the moment the tween was made. The start value is read when the delay ends;
    /// loops of -1 repeat until the tween is killed.
    /// </summary>
    public abstract class Tween
    {
        internal const float Epsilon = 1e-4f;

        internal object id;
        internal UnityEngine.Object target;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        /// <summary>
        /// Tweens default to Linear here, whereas DOTween's default ease is OutQuad.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal float createdAt;
        internal bool started;
        internal bool killed;

        internal Tween()
        {
            createdAt = UnityEngine.Time.time;
        }

        internal bool TargetGone
        {
            get { return !ReferenceEquals(target, null) && target == null; }
        }

        internal virtual void Begin()
        {
        }

        internal virtual void Apply(float t, int loop)
        {
        }

        internal void Advance(float now)
        {
            float active = now - createdAt - delay;
            if (active < -Epsilon) return;
            if (!started)
            {
                started = true;
                Begin();
                TweenManager.Invoke(onStart);
                if (killed) return;
            }
            if (duration <= 0f)
            {
                Complete();
                return;
            }
            int loop = (int)Math.Floor((active + Epsilon) / duration);
            if (loops >= 0 && loop >= Math.Max(loops, 1))
            {
                Complete();
                return;
            }
            float t = Math.Max(0f, (active - loop * duration) / duration);
            Apply(Eased(Math.Min(t, 1f)), loop);
        }

        internal void Complete()
        {
            if (killed) return;
            killed = true;
            if (!started)
            {
                started = true;
                Begin();
                TweenManager.Invoke(onStart);
            }
            TweenManager.Run(ApplyEnd);
            TweenManager.Invoke(onComplete);
        }

        internal virtual void ApplyEnd()
        {
            int last = Math.Max(loops, 1) - 1;
            Apply(Eased(1f), last);
        }

        float Eased(float t)
        {
            switch (ease)
            {
                case Ease.InOutSine: return (float)(1 - Math.Cos(t * Math.PI)) / 2f;
                case Ease.OutCubic: return 1f - (1f - t) * (1f - t) * (1f - t);
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : 1f - 4f * (1f - t) * (1f - t) * (1f - t);
                default: return t;
            }
        }
    }

    public class Tweener : Tween
    {
        internal Tweener()
        {
        }
    }

    internal sealed class CallbackTween : Tween
    {
    }

    internal sealed class FloatTweener : Tweener
    {
        internal Func<float> getter;
        internal Action<float> setter;
        internal float from;
        internal float to;
        internal bool fromGiven;
        internal bool snapping;

        internal override void Begin()
        {
            if (!fromGiven) from = getter();
        }

        internal override void Apply(float t, int loop)
        {
            float value = from + (to - from) * t;
            setter(snapping ? (float)Math.Round(value) : value);
        }
    }

    internal sealed class VectorTweener : Tweener
    {
        internal Func<UnityEngine.Vector3> getter;
        internal Action<UnityEngine.Vector3> setter;
        internal UnityEngine.Vector3 from;
        internal UnityEngine.Vector3 to;
        internal Func<UnityEngine.Vector3, UnityEngine.Vector3> endFromStart;
        internal bool snapping;

        internal override void Begin()
        {
            from = getter();
            if (endFromStart != null) to = endFromStart(from);
        }

        internal override void Apply(float t, int loop)
        {
            UnityEngine.Vector3 value = UnityEngine.Vector3.LerpUnclamped(from, to, t);
            if (snapping) value = new UnityEngine.Vector3((float)Math.Round(value.x), (float)Math.Round(value.y), (float)Math.Round(value.z));
            setter(value);
        }
    }

    /// <summary>
    /// Moves its target to a fresh random offset each frame, the offset shrinking over the loop when
    /// fadeOut is set; back at the start position when a loop ends.
    /// </summary>
    internal sealed class ShakeTweener : Tweener
    {
        static readonly Random random = new Random();

        internal UnityEngine.Transform transform;
        internal UnityEngine.Vector3 strength;
        internal bool snapping;
        internal bool fadeOut;
        UnityEngine.Vector3 origin;

        internal override void Begin()
        {
            origin = transform.position;
        }

        internal override void ApplyEnd()
        {
            transform.position = origin;
        }

        internal override void Apply(float t, int loop)
        {
            float scale = fadeOut ? 1f - t : 1f;
            UnityEngine.Vector3 offset = new UnityEngine.Vector3(
                strength.x * scale * (float)(random.NextDouble() * 2 - 1),
                strength.y * scale * (float)(random.NextDouble() * 2 - 1),
                strength.z * scale * (float)(random.NextDouble() * 2 - 1));
            UnityEngine.Vector3 value = origin + offset;
            if (snapping) value = new UnityEngine.Vector3((float)Math.Round(value.x), (float)Math.Round(value.y), (float)Math.Round(value.z));
            transform.position = value;
        }
    }
}
