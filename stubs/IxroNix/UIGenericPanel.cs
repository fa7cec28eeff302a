// Stand-in for IxroNix's UIGenericPanel (a UI panel shown and hidden through tween-in/tween-out coroutines).
using System.Collections;
using UnityEngine;

namespace IxroNix
{
    /// <summary>
    /// SetActive(true) activates the GameObject, runs InitPanel once, OnTweenInBegin, then TweenInPanel as a
    /// coroutine; SetActive(false) runs TweenOutPanel, then deactivates the GameObject. IsTweening is true
    /// while either runs. Nothing here relies on the panel's own Awake or Update.
    /// </summary>
    public class UIGenericPanel : MonoBehaviour
    {
        private bool initialized;
        private bool tweening;
        private bool hiding;
        private int tweenVersion;
        private Coroutine tweenRoutine;
        private float alpha = 1f;

        public bool IsTweening
        {
            get { return tweening && gameObject.activeInHierarchy; }
        }

        /// <summary>The panel's opacity: 1 when shown, 0 when hidden; fade panels move it in between.</summary>
        public float Alpha
        {
            get { return alpha; }
            protected set { alpha = Mathf.Clamp01(value); }
        }

        public void SetActive(bool active)
        {
            if (active)
            {
                if (gameObject.activeSelf && !hiding)
                {
                    EnsureInitialized();
                    return;
                }
                if (!gameObject.activeSelf)
                {
                    Alpha = 0f;
                }
                StopTween();
                gameObject.SetActive(true);
                EnsureInitialized();
                OnTweenInBegin();
                if (gameObject.activeInHierarchy)
                {
                    RunTween(TweenInPanel(), false);
                }
                else
                {
                    Alpha = 1f;
                }
            }
            else
            {
                if (!gameObject.activeSelf || hiding)
                {
                    return;
                }
                StopTween();
                if (gameObject.activeInHierarchy)
                {
                    hiding = true;
                    RunTween(TweenOutPanel(), true);
                }
                else
                {
                    Alpha = 0f;
                    gameObject.SetActive(false);
                }
            }
        }

        public void SetActiveInstant(bool active)
        {
            StopTween();
            Alpha = active ? 1f : 0f;
            gameObject.SetActive(active);
            if (active)
            {
                EnsureInitialized();
            }
        }

        /// <summary>Called once, just before the panel is first shown.</summary>
        protected virtual void InitPanel()
        {
        }

        /// <summary>Called each time a show starts, after the GameObject is active and before TweenInPanel.</summary>
        protected virtual void OnTweenInBegin()
        {
        }

        protected virtual IEnumerator TweenInPanel()
        {
            Alpha = 1f;
            yield break;
        }

        protected virtual IEnumerator TweenOutPanel()
        {
            Alpha = 0f;
            yield break;
        }

        private void EnsureInitialized()
        {
            if (!initialized)
            {
                initialized = true;
                InitPanel();
            }
        }

        private void RunTween(IEnumerator tween, bool deactivateAtEnd)
        {
            int version = ++tweenVersion;
            tweening = true;
            Coroutine routine = StartCoroutine(Tweening(tween, deactivateAtEnd, version));
            if (tweening && version == tweenVersion)
            {
                tweenRoutine = routine;
            }
        }

        private IEnumerator Tweening(IEnumerator tween, bool deactivateAtEnd, int version)
        {
            while (tween.MoveNext())
            {
                yield return tween.Current;
            }
            if (version != tweenVersion)
            {
                yield break;
            }
            tweening = false;
            hiding = false;
            tweenRoutine = null;
            if (deactivateAtEnd)
            {
                Alpha = 0f;
                gameObject.SetActive(false);
            }
        }

        private void StopTween()
        {
            tweenVersion++;
            tweening = false;
            hiding = false;
            if (tweenRoutine != null)
            {
                StopCoroutine(tweenRoutine);
                tweenRoutine = null;
            }
        }
    }
}
