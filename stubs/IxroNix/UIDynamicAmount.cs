// Stand-in for IxroNix's UIDynamicAmount, UIDynamicAmountFill and UIDynamicAmountText (numbers that count to a new value).
using UnityEngine;
using UnityEngine.UI;

namespace IxroNix
{
    /// <summary>
    /// An amount shown in the Text on the same GameObject (as a whole number); SetAmount shows a value at
    /// once, TweenAmount counts from the current value to a new one over TweenTime seconds.
    /// </summary>
    public class UIDynamicAmount : MonoBehaviour
    {
        [SerializeField]
        private float tweenTime = 0.5f;

        private float amount;
        private TweenTG tween;

        public float TweenTime
        {
            get { return tweenTime; }
            set { tweenTime = value; }
        }

        public float Amount
        {
            get { return amount; }
        }

        public void SetAmount(float value)
        {
            StopTween();
            amount = value;
            Refresh();
        }

        public void TweenAmount(float value)
        {
            StopTween();
            if (tweenTime <= 0f)
            {
                SetAmount(value);
                return;
            }
            float from = amount;
            tween = TweenTGManager.Instance.StartTween(tweenTime, (t) =>
            {
                if (this == null)
                {
                    StopTween();
                    return;
                }
                amount = Mathf.Lerp(from, value, t);
                Refresh();
            });
        }

        protected virtual void Refresh()
        {
            Text text = GetComponent<Text>();
            if (text != null)
            {
                text.text = FormatAmount(amount);
            }
        }

        protected virtual string FormatAmount(float value)
        {
            return Mathf.RoundToInt(value).ToString();
        }

        private void StopTween()
        {
            if (tween != null)
            {
                tween.Stop();
                tween = null;
            }
        }
    }

    /// <summary>Drives the fill of the Image on the same GameObject: RangeMin is empty, RangeMax is full.</summary>
    public class UIDynamicAmountFill : UIDynamicAmount
    {
        [SerializeField]
        private float rangeMin = 0f;
        [SerializeField]
        private float rangeMax = 1f;

        public float RangeMin
        {
            get { return rangeMin; }
            set { rangeMin = value; }
        }

        public float RangeMax
        {
            get { return rangeMax; }
            set { rangeMax = value; }
        }

        protected override void Refresh()
        {
            base.Refresh();
            Image image = GetComponent<Image>();
            if (image != null)
            {
                image.fillAmount = Mathf.InverseLerp(rangeMin, rangeMax, Amount);
            }
        }
    }

    /// <summary>Shows the amount with group separators and no decimals ("N0").</summary>
    public class UIDynamicAmountText : UIDynamicAmount
    {
        protected override string FormatAmount(float value)
        {
            return value.ToString("N0");
        }
    }
}
