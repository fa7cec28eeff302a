/*
 * Drives the ball spin from one button. The first press after the panel tweens in starts the spin,
 * and later presses stop it; presses are ignored while the panel tweens. OnTweenInBegin clears the
 * flag for the next turn.
 */
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class GameplayBallInputUI : UIGenericPanel 
{
	// Public
	// ----------------------

	// Private
	// ----------------------
    [SerializeField]
    private Button button;
    private bool clicked;

    void Awake()
    {
        button.onClick.AddListener(() =>
        {
            if (!IsTweening)
            {
                if (!clicked)
                {
                    SessionUI.Instance.Ball.StartSpinning();
                    clicked = true;
                }
                else
                {
                    SessionUI.Instance.Ball.StopSpinning();
                }
            }
        });
    }
    protected override void OnTweenInBegin()
    {
        base.OnTweenInBegin();
        clicked = false;
    }
}
