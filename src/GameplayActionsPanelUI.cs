/*
 * Turns the betting buttons into calls on SessionManager and switches the panel between the base
 * actions (fold plus check or call) and a raise view with min, max and slider amounts. Awake wires
 * every button once. SetMode decides which roots and buttons show, and records the mode it
 * replaced so the raise view's back button can return to it. Call, check and raise presses are
 * dropped while the panel itself tweens. The slider only previews an amount through the pot
 * display until a raise button sends it.
 */
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class GameplayActionsPanelUI: UIGenericFadePanel
{
    public enum Mode
    {
        CHECK,
        CALL,
        RAISE
    }

    // Public
    // ----------------------

    // Private
    // ----------------------
    [SerializeField]
    private GameObject baseActionsRoot;
    [SerializeField]
    private GameObject raiseActionsRoot;
    [SerializeField]
    private GameObject requiredBetRoot;
    [SerializeField]
    private UIGenericPanel raiseExtrasActionsRoot;

    [SerializeField]
    private Button buttonFold;
    [SerializeField]
    private Button buttonCheck;
    [SerializeField]
    private Button buttonCall;    
    [SerializeField]
    private Button buttonRaise;
    [SerializeField]
    private Button buttonRaiseMin;
    [SerializeField]
    private Button buttonRaiseMax;
    [SerializeField]
    private Button buttonRaiseVar;
    [SerializeField]
    private Button buttonRaiseBack;
    [SerializeField]
    private Slider raiseSlider;
    [SerializeField]
    private Text requiredBetText;

    private Mode currentMode;
    /// <summary>
    /// previousMode starts as CHECK, the enum default, so a back press before two SetMode calls
    /// lands on CHECK.
    /// </summary>
    private Mode previousMode;

    private void Awake()
    {
        // Fold has no tween guard, so it goes through even while the panel fades.
        buttonFold.onClick.AddListener(() =>
        {
            SessionManager.Instance.OnUIBetFold();
        });
        buttonCall.onClick.AddListener(() =>
        {
            if (!IsTweening)
            {
                SessionManager.Instance.OnUIBetCall();
            }
        });
        buttonCheck.onClick.AddListener(() =>
        {
            if (!IsTweening)
            {
                SessionManager.Instance.OnUIBetCheck();
            }
        });
        buttonRaise.onClick.AddListener(() =>
        {
            SetMode(Mode.RAISE);
        });
        buttonRaiseBack.onClick.AddListener(() =>
        {
            if (!raiseExtrasActionsRoot.IsTweening)
            {
                GotoLastMode();
            }
        });
        // Raise amounts go out as a fraction of the allowed range: 1 for max, 0 for min, and the
        // slider's normalized value for a custom amount.
        buttonRaiseMax.onClick.AddListener(() =>
        {
            if (!IsTweening)
            {
                SessionManager.Instance.OnUIBetRaise(1.0f);
            }
        });
        buttonRaiseMin.onClick.AddListener(() =>
        {
            if (!IsTweening)
            {
                SessionManager.Instance.OnUIBetRaise(0.0f);
            }
        });
        buttonRaiseVar.onClick.AddListener(() =>
        {
            if (!IsTweening)
            {
                SessionManager.Instance.OnUIBetRaise(raiseSlider.normalizedValue);
            }
        });
        // This only previews the amount; the slider is read again when the custom raise button is
        // pressed.
        raiseSlider.onValueChanged.AddListener((a) =>
        {
            SessionUI.Instance.Pot.ShowSliderBetAmout(raiseSlider.normalizedValue);
        });
    }
    public void SetMode(Mode m)
    {
        // requiredBetRoot is set twice, and the later assignment stands, so it ends up shown only
        // in CALL mode.
        baseActionsRoot.SetActive(m != Mode.RAISE);
        raiseActionsRoot.SetActive(m == Mode.RAISE);
        raiseExtrasActionsRoot.SetActive(m == Mode.RAISE);
        requiredBetRoot.SetActive(m == Mode.RAISE);
        buttonCheck.gameObject.SetActive(m == Mode.CHECK);
        buttonCall.gameObject.SetActive(m == Mode.CALL);
        requiredBetRoot.SetActive(m == Mode.CALL);

        // Example: CALL and then RAISE leaves previousMode as CALL, so Back returns to CALL and
        // previousMode becomes RAISE.
        previousMode = currentMode;
        currentMode = m;
    }
    public void SetReqBetText(int reqbet)
    {
        // Zero or negative amounts leave the previous text in place. Amounts use the current
        // culture's grouping, so 12500 shows as 12,500 under en-US.
        if (reqbet > 0)
        {
            requiredBetText.text = "Required Bet: "+ reqbet.ToString("N0");
        }
    }
    void GotoLastMode()
    {
        SetMode(previousMode);
    }
    protected override void OnTweenInBegin()
    {
        base.OnTweenInBegin();
        // Each fade-in starts with the raise extras hidden at once, without their own tween.
        raiseExtrasActionsRoot.SetActiveInstant(false);
    }
}
