/*
 * Shows one player's row: name, portrait with a gradient background, bank, position, odds, dealer
 * icon and a turn indicator. The indicator is lit only during the BET phase for the current
 * player. A chat message takes over the position label for four seconds of Photon time. Meanwhile
 * UpdatePlayer keeps storing the newest position in positionTextBackup, which the coroutine or
 * OnDisable puts back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using IxroNix;

public class GameplayPlayerEntryUI : MonoBehaviour
{
    // Public    
    // ----------------------

    // Private
    // ----------------------
    [SerializeField]
    private Image portrait;
    [SerializeField]
    private UIGradientEffect portraitBG;
    [SerializeField]
    private Text displayName;
    [SerializeField]
    private UIDynamicAmountText bank;
    [SerializeField]
    private Text position;
    [SerializeField]
    private Text odds;
    [SerializeField]
    private GameObject dealerIcon;

    [SerializeField]
    private Image turnIndicatorRoot;
    [SerializeField]
    private Text turnIndicatorText;
    [SerializeField]
    private Sprite turnIndicatorSpriteOn;
    [SerializeField]
    private Sprite turnIndicatorSpriteOff;

    private bool waitForChatMsg;
    /// <summary>
    /// This holds the latest position text from UpdatePlayer. It is written even while a chat
    /// message shows, so the restored text is current.
    /// </summary>
    private string positionTextBackup;
    private Coroutine chatMsgCoroutine;

    public void SetPlayer(GameState gameState, GameState.Player player, Gradient colors)
    {
        displayName.text = player.name;
        // Only the gradient's two ends are used for the portrait background.
        portraitBG.FromColor = colors.Evaluate(0.0f);
        portraitBG.ToColor = colors.Evaluate(1.0f);
        UpdatePlayer(gameState, player);
    }
    public void UpdatePlayer(GameState gameState, GameState.Player player)
    {
        int nPlayerPos = gameState.GetGameStatePlayerPos(player.ID);
        if (gameState.gamePhase == SessionManager.GamePhase.BET)
        {
            turnIndicatorRoot.sprite = nPlayerPos == gameState.currentPlayer ? turnIndicatorSpriteOn : turnIndicatorSpriteOff;
        }
        else
        {
            turnIndicatorRoot.sprite = turnIndicatorSpriteOff;
        }
        turnIndicatorText.text = player.action.ToString();

        dealerIcon.SetActive(gameState.currentDealer == nPlayerPos);
        bank.SetAmount(player.bank);
        positionTextBackup = player.uiPosition;
        // While a chat message is up, the new position waits in the backup.
        if(!waitForChatMsg)
        {
            position.text = player.uiPosition;
        }
        odds.text = player.odds;

        // Portraits come from Resources/Markers and are reloaded only when the name changes.
        if (portrait.sprite == null || portrait.sprite.name != player.portraitName)
        {
            portrait.sprite = Resources.Load<Sprite>("Markers/" + player.portraitName);
        }
    }

    public void SetPlayerChatMsg(PhotonPlayer sender, string msg)
    {
        // A new message cancels the previous one, so it gets the full four seconds and the older
        // coroutine can't restore the text early.
        StopChatCoroutine();
        chatMsgCoroutine = StartCoroutine(SendChatMessageCoroutine(msg, sender));
    }
    IEnumerator SendChatMessageCoroutine(string msg, PhotonPlayer sender)
    {
        waitForChatMsg = true;
        position.text = msg;
        yield return new WaitForPhotonTime(4.0f);
        waitForChatMsg = false;
        position.text = positionTextBackup;
        chatMsgCoroutine = null;
        yield return null;
    }

    /// <summary>
    /// Deactivating the entry (the pool does) stops the message coroutine, so its end is done here.
    /// </summary>
    void OnDisable()
    {
        waitForChatMsg = false;
        position.text = positionTextBackup;
    }

    void StopChatCoroutine()
    {
        if(chatMsgCoroutine != null)
        {
            StopCoroutine(chatMsgCoroutine);
        }
    }
}
