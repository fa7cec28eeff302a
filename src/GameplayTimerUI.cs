/*
 * Counts a turn timer down. The number and the fill both start at duration and tween to zero over
 * duration seconds. The fill's range is set to 0..duration so it drains from full to empty.
 */
using UnityEngine;
using IxroNix;

public class GameplayTimerUI : UIGenericPanel
{
    // Public    
    // ----------------------

    // Private
    // ----------------------
    [SerializeField]
    private UIDynamicAmount timerText;
    [SerializeField]
    private UIDynamicAmountFill timerBG;

    public void StartTimer(float duration)
    {
        timerText.TweenTime = duration;
        timerText.SetAmount(duration);
        timerText.TweenAmount(0.0f);

        timerBG.TweenTime = duration;
        timerBG.RangeMin = 0.0f;
        timerBG.RangeMax = duration;
        timerBG.SetAmount(duration);
        timerBG.TweenAmount(0.0f);
    }
}
