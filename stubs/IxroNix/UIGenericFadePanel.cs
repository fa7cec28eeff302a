// Stand-in for IxroNix's UIGenericFadePanel (a UIGenericPanel that fades its alpha in and out).
using System.Collections;
using UnityEngine;

namespace IxroNix
{
    public class UIGenericFadePanel : UIGenericPanel
    {
        [SerializeField]
        private float fadeTime = 0.2f;

        protected override IEnumerator TweenInPanel()
        {
            yield return Fade(1f);
        }

        protected override IEnumerator TweenOutPanel()
        {
            yield return Fade(0f);
        }

        private WaitForTween Fade(float to)
        {
            float from = Alpha;
            return new WaitForTween(TweenTGManager.Instance.StartTween(fadeTime, (t) =>
            {
                Alpha = Mathf.Lerp(from, to, t);
            }));
        }
    }
}
