/*
 * Runs the in-game session HUD as a state machine over SessionUIState. Init ties each serialized
 * panel to the states it belongs to. EnterState then sets modes on the overview and bet panels for
 * the states that need one. Other code pushes data in through UpdateUI, which refreshes players,
 * hole info, pot, bet limits, required bet and overview from a single GameState, and through
 * UpdateChatMsg and ShowWinMessage. The properties expose the panels read-only.
 */
using IxroNix;
using UnityEngine;

public class SessionUI : UIGenericRootStateMachine<SessionUI, SessionUIState>
{
    [SerializeField]
    UIGenericPanel panelBackground;
    [SerializeField]
    GameplayActionsPanelUI  panelBet;
    [SerializeField]
    GameplayPotUI           panelPot;
    [SerializeField]
    GameplayHoleInfoUI      panelHoleInfo;
    [SerializeField]
    private GameplayTimerUI panelTimer;
    [SerializeField]
    GameplayOverviewUI      panelOverview;
    [SerializeField]
    GameplayPlayerPanelUI   panelPlayers;
    [SerializeField]
    GameplayBallInputUI   panelBallInput;
    [SerializeField]
    GameplayBallUI   panelBall;
    [SerializeField]
    GameplayChatPanelUI  panelChat;
    [SerializeField]
    GameplayAlertUI panelAlert;
    #region Properties

    public GameplayActionsPanelUI Bet { get { return panelBet; } }
    public GameplayPotUI Pot { get { return panelPot; } }
    public GameplayHoleInfoUI HoleInfo { get { return panelHoleInfo; } }
    public GameplayTimerUI Timer { get { return panelTimer; } }
    public GameplayOverviewUI Overview { get { return panelOverview; } }
    public GameplayPlayerPanelUI Players { get { return panelPlayers; } }
    public GameplayBallUI Ball { get { return panelBall; } }
    public GameplayChatPanelUI Chat { get { return panelChat; } }
    public GameplayAlertUI Alert { get { return panelAlert; } }

    #endregion Properties

    #region UIGenericRootStateMachine
    protected override void Init()
    {
        base.Init();
        // Each call lists the states a panel takes part in: pot and players appear in all six
        // states listed, ball input and ball only in SWING, and chat and alert are not registered
        // here.
        RegisterState( panelBackground, SessionUIState.OVERVIEW_ANTEUP, SessionUIState.OVERVIEW_WAIT );

        RegisterState( panelBet, SessionUIState.BETTING_CALL, SessionUIState.BETTING_CHECK );
        RegisterState( panelPot, SessionUIState.BETTING_CALL, SessionUIState.BETTING_CHECK, SessionUIState.OVERVIEW_ANTEUP, SessionUIState.OVERVIEW_WAIT, SessionUIState.SWING, SessionUIState.IDLE );
        RegisterState( panelHoleInfo, SessionUIState.BETTING_CALL, SessionUIState.BETTING_CHECK, SessionUIState.SWING, SessionUIState.IDLE );
        RegisterState( panelTimer, SessionUIState.BETTING_CALL, SessionUIState.BETTING_CHECK, SessionUIState.SWING );
        RegisterState( panelOverview, SessionUIState.OVERVIEW_ANTEUP, SessionUIState.OVERVIEW_WAIT );
        RegisterState( panelPlayers, SessionUIState.BETTING_CALL, SessionUIState.BETTING_CHECK, SessionUIState.OVERVIEW_ANTEUP, SessionUIState.OVERVIEW_WAIT, SessionUIState.SWING, SessionUIState.IDLE );
        RegisterState( panelBallInput, SessionUIState.SWING);
        RegisterState( panelBall, SessionUIState.SWING);
    }

    protected override void EnterState(SessionUIState state)
    {
        // Only the overview panel (ANTE_UP or IDLE mode) and the bet panel (CHECK or CALL mode)
        // get a mode here; IDLE and SWING add nothing beyond the base call.
        base.EnterState(state);

        switch (state)
        {
            case SessionUIState.IDLE:
                {

                }
                break;

            case SessionUIState.OVERVIEW_ANTEUP:
                {
                    panelOverview.SetMode(GameplayOverviewUI.Mode.ANTE_UP);
                }
                break;

            case SessionUIState.OVERVIEW_WAIT:
                {
                    panelOverview.SetMode(GameplayOverviewUI.Mode.IDLE);
                }
                break;

            case SessionUIState.SWING:
                {

                }
                break;

            case SessionUIState.BETTING_CHECK:
                {
                    panelBet.SetMode(GameplayActionsPanelUI.Mode.CHECK);
                }
                break;

            case SessionUIState.BETTING_CALL:
                {
                    panelBet.SetMode(GameplayActionsPanelUI.Mode.CALL);
                }
                break;
                
            default:
                break;
        }
    }
    #endregion

    public void UpdateUI(GameState gameState) {
        Players.SetPlayers(gameState);
        // The par text and current shot come from the HoleManager and GolfGame singletons, not
        // from gameState.
        HoleInfo.SetInfo(gameState.hole, HoleManager.Instance.parText, GolfGame.Instance._CurrentShot);
        // The second amount is always passed as zero.
        Pot.UpdateAmounts(gameState.pot, 0f);
        // The maximum bet is computed for the local player: PhotonNetwork.player.ID is mapped to
        // that player's index in gameState.playerList, then that entry is passed to GetMaxBet.
        Pot.UpdateMinMaxBet(SessionManager.Instance.SessionSettings.MinBet, SessionManager.Instance.SessionSettings.GetMaxBet(gameState.playerList[gameState.GetGameStatePlayerPos( PhotonNetwork.player.ID )]));
        Bet.SetReqBetText(gameState.GetPreviousBetAmount());
        Overview.UpdateOverview(gameState);
        
    }

    public void UpdateChatMsg(PhotonPlayer player, string msg){
        Players.UpdatePlayerChatMsg(player,msg);
    }

    public void ShowWinMessage(GameState.Player player, int nrOfWinners){
        // The alert is made active before it is filled with the winner and the number of winners.
        Alert.SetActive(true);
        Alert.SetWinnerInfo(player,nrOfWinners);
    }
}
