// Stand-in for IxroNix's TweenTGManager (the component that runs every TweenTG each frame).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IxroNix
{
    public class TweenTGManager : SingletonBehaviour<TweenTGManager>
    {
        private readonly List<TweenTG> running = new List<TweenTG>();

        /// <summary>Starts a tween of the given length: onUpdate gets 0 now, then the progress every frame up to 1.</summary>
        public TweenTG StartTween(float duration, Action<float> onUpdate)
        {
            return StartTween(duration, onUpdate, null);
        }

        internal TweenTG StartTween(float duration, Action<float> onUpdate, Action onComplete)
        {
            TweenTG tween = new TweenTG(duration, onUpdate, onComplete);
            running.Add(tween);
            tween.Begin();
            return tween;
        }

        private void Update()
        {
            foreach (TweenTG tween in running.ToArray())
            {
                tween.Advance(Time.deltaTime);
            }
            running.RemoveAll(t => t.IsDone);
        }
    }
}
