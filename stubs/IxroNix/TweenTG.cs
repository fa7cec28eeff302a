// Stand-in for IxroNix's TweenTG tween handle, its property enums, TweenTGGroup and WaitForTween.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IxroNix
{
    public enum Axis2
    {
        X,
        Y
    }

    public enum RectTransformVector2
    {
        AnchoredPosition
    }

    public enum TransformVector3
    {
        Scale
    }

    /// <summary>
    /// One running tween, advanced by TweenTGManager each frame: onUpdate gets the 0..1 progress,
    /// onComplete runs once when it reaches 1. Stop ends it without onComplete.
    /// </summary>
    public class TweenTG
    {
        private readonly float duration;
        private readonly Action<float> onUpdate;
        private Action onComplete;
        private float elapsed;

        public bool IsDone { get; private set; }

        internal TweenTG(float duration, Action<float> onUpdate, Action onComplete)
        {
            this.duration = duration;
            this.onUpdate = onUpdate;
            this.onComplete = onComplete;
        }

        public void Stop()
        {
            IsDone = true;
            onComplete = null;
        }

        internal void Advance(float deltaTime)
        {
            if (IsDone)
            {
                return;
            }
            elapsed += deltaTime;
            float t = duration <= 0f ? 1f : Mathf.Clamp01(elapsed / duration);
            onUpdate?.Invoke(t);
            if (t >= 1f && !IsDone)
            {
                IsDone = true;
                Action complete = onComplete;
                onComplete = null;
                complete?.Invoke();
            }
        }

        internal void Begin()
        {
            onUpdate?.Invoke(0f);
        }

        public static TValue GetValue<TAxis, TProp, TValue>(RectTransform target, TProp property, TAxis axis)
        {
            RequireAnchoredPosition(property);
            return (TValue)(object)GetAxis(target.anchoredPosition, axis);
        }

        /// <summary>Tweens one axis of a RectTransform vector property from one value to another.</summary>
        public static TweenTG Tween<TAxis, TProp>(RectTransform target, TProp property, TAxis axis, float from, float to, float duration, Easing.Mode mode)
        {
            RequireAnchoredPosition(property);
            GetAxis(Vector2.zero, axis);
            TweenTG tween = null;
            tween = TweenTGManager.Instance.StartTween(duration, (t) =>
            {
                if (target == null)
                {
                    tween?.Stop();
                    return;
                }
                target.anchoredPosition = SetAxis(target.anchoredPosition, axis, EasingUtility.Interpolate(from, to, t, mode));
            }, null);
            return tween;
        }

        /// <summary>Tweens a Transform vector property from one value to another, then calls onComplete.</summary>
        public static TweenTG Tween<TProp>(Transform target, TProp property, Vector3 from, Vector3 to, float duration, Easing.Mode mode, Action onComplete = null)
        {
            RequireScale(property);
            TweenTG tween = null;
            tween = TweenTGManager.Instance.StartTween(duration, (t) =>
            {
                if (target == null)
                {
                    tween?.Stop();
                    return;
                }
                target.localScale = new Vector3(
                    EasingUtility.Interpolate(from.x, to.x, t, mode),
                    EasingUtility.Interpolate(from.y, to.y, t, mode),
                    EasingUtility.Interpolate(from.z, to.z, t, mode));
            }, onComplete);
            return tween;
        }

        /// <summary>Tweens a Transform vector property from its current value to the given one.</summary>
        public static TweenTG TweenTo<TProp>(Transform target, TProp property, Vector3 to, float duration, Easing.Mode mode)
        {
            RequireScale(property);
            return Tween(target, property, target.localScale, to, duration, mode, null);
        }

        private static float GetAxis<TAxis>(Vector2 value, TAxis axis)
        {
            if (!(axis is Axis2 a))
            {
                throw new ArgumentException("TweenTG: unsupported axis " + axis);
            }
            return a == Axis2.X ? value.x : value.y;
        }

        private static Vector2 SetAxis<TAxis>(Vector2 value, TAxis axis, float component)
        {
            if ((Axis2)(object)axis == Axis2.X)
            {
                value.x = component;
            }
            else
            {
                value.y = component;
            }
            return value;
        }

        private static void RequireAnchoredPosition<TProp>(TProp property)
        {
            if (!(property is RectTransformVector2 p) || p != RectTransformVector2.AnchoredPosition)
            {
                throw new ArgumentException("TweenTG: unsupported RectTransform property " + property);
            }
        }

        private static void RequireScale<TProp>(TProp property)
        {
            if (!(property is TransformVector3 p) || p != TransformVector3.Scale)
            {
                throw new ArgumentException("TweenTG: unsupported Transform property " + property);
            }
        }
    }

    /// <summary>Tweens kept together so they can be stopped at once.</summary>
    public class TweenTGGroup
    {
        private readonly List<TweenTG> tweens = new List<TweenTG>();

        public void Add(TweenTG tween)
        {
            tweens.RemoveAll(t => t.IsDone);
            if (tween != null)
            {
                tweens.Add(tween);
            }
        }

        public void Stop()
        {
            List<TweenTG> running = new List<TweenTG>(tweens);
            tweens.Clear();
            foreach (TweenTG tween in running)
            {
                tween.Stop();
            }
        }
    }

    /// <summary>Yields until the tween has finished or been stopped.</summary>
    public class WaitForTween : CustomYieldInstruction
    {
        private readonly TweenTG tween;

        public WaitForTween(TweenTG tween)
        {
            this.tween = tween;
        }

        public override bool keepWaiting
        {
            get { return tween != null && !tween.IsDone; }
        }
    }
}
