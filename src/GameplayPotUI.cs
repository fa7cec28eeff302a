/*
 * Shows the pot, tweened to each new total, and a bet label. The label holds either the min / max
 * range or the amount the raise slider points at.
 */
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class GameplayPotUI : UIGenericPanel
{
    [SerializeField]
    private UIDynamicAmountText pot;
    [SerializeField]
    private Text bet;

    void Awake()
    {
        pot.SetAmount(0.0f);
        bet.text = string.Empty;
    }
    public void UpdateAmounts(float pot, float bet)
    {
        this.pot.TweenAmount(pot);
    }
    public void UpdateMinMaxBet(float min, float max)
    {
        bet.text = min.ToString("N0") + " / " + max.ToString("N0");
    }

    public void ShowSliderBetAmout( float value )
    {
        int previousBetAmount = SessionManager.Instance.GetGamestate().GetPreviousBetAmount();

        // Example: MinBet 10, a previous bet of 40, a max of 1000 and a slider at 0.5 give 525.
        // GetMaxBet does not read its player argument, so an empty player is passed.
        bet.text = Mathf.RoundToInt(Mathf.Lerp(
            SessionManager.Instance.SessionSettings.MinBet + previousBetAmount,
            SessionManager.Instance.SessionSettings.GetMaxBet(new GameState.Player()),
            value)).ToString();
    }

}
