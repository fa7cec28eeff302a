/*
 * Fills the end-of-round panel for one player with that player's portrait and one of two messages.
 * A win shows the amount won. A loss shows the bet, plus the ante when the player's ball has a
 * non-zero position. The win amount is kept in lastWinnings so the share button can post it later.
 * Sharing is enabled only after a win and is switched off after one press.
 */
using UnityEngine;
using UnityEngine.UI;
using IxroNix;
using System.Globalization;

public class GameplayAlertUI : UIGenericPanel {

	// Public    
	// ----------------------

	// Private
	// ----------------------
    [SerializeField]
    private Button buttonOK;
    [SerializeField]
    private Button buttonShare;
    [SerializeField]
    private Text headerText;
    [SerializeField]
    private Text bodyText;
    [SerializeField]
    private Image winnerIconImage;
    /// <summary>
    /// This is set only on a win, so after a loss it still holds the previous win.
    /// </summary>
    private int lastWinnings;

    public void SetWinnerInfo(GameState.Player player, int nrOfWinners)
    {
        headerText.text = "End Of Round";
        string winner = string.Empty;
        if (player.won > 0)
        {
            winner = "WINNER! You have won ";
            if (nrOfWinners > 1)
            {
                winner += "a share of the hole: " + player.won.ToString("N0");
                lastWinnings = player.won;
            }
            else
            {
                winner += "the hole: " + player.won.ToString("N0");
                lastWinnings = player.won;
            }
            bodyText.text = winner;
            buttonShare.interactable = true;
        }
        else
        {
            // Example: a bet of 200 and an ante of 20 show a loss of 220 when the ball has moved
            // from the origin, and 200 when it sits at (0,0,0).
            if (player.ballPosition != new Vector3(0, 0, 0))
            {
                winner = "LOSS! You have lost: " + (player.bet + SessionManager.Instance.SessionSettings.Ante).ToString("N0");
            }
            else
            {
                winner = "LOSS! You have lost: " + (player.bet).ToString("N0");
            }
            bodyText.text = winner;
            buttonShare.interactable = false;
        }

        // The current sprite's name is read here, so a sprite must already be assigned. A new one
        // is loaded from Resources/Markers only when the name differs.
        if (winnerIconImage.sprite.name != player.portraitName)
        {
            winnerIconImage.sprite = Resources.Load<Sprite>("Markers/" + player.portraitName);
        }
    }

    public void ShareOnFacebook()
    {
        if(FacebookManager.Instance.IsLoggedIn)
        {
            // The amount uses en-US grouping whatever the device culture is.
            FacebookManager.Instance.PromptToShareLink("http://game.example/",
                "I won on No Limit Golf",
                string.Format("I just won {0} in chips! Come join me", lastWinnings.ToString("N0", CultureInfo.GetCultureInfo("en-US"))),
                "http://media.example/NLGSHARE/FBPIC.png");
        }
        // This is disabled whether or not the user was logged in, which allows one share attempt
        // per win.
        buttonShare.interactable = false;
    }
}
