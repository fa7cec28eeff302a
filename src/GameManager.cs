/*
 * Runs the client side of a networked golf betting game, where every player client holds one
 * instance and all shared state lives in Photon room and player custom properties. A
 * once-per-second coroutine reads those properties into the four seat widgets and moves phase
 * changes into local state. Update then acts on that state through a phase machine (NEW, ANTE,
 * BET, SWING, RESOLVE), and each Goto method parks the client in WAIT and publishes its player
 * properties. The master client decides when every player has finished a phase, writes the next
 * phase to the room, and computes the hole winnings. Camera, marker and panel helpers redraw the
 * scene for whichever phase is active.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Facebook.Unity;
using System.Globalization;

public class GameManager : MonoBehaviour {

    public enum GameMode {
            NOLIMIT=0
    }
    
    /// <summary>
    /// The phase names are written to and read back from room and player properties as strings and
    /// turned back into values with Enum.Parse, so renaming a member would break the parsing of
    /// stored phases.
    /// </summary>
    public enum GamePhase {
        INITIALIZE=0,
        NEW=1,
        WAIT=2,
        ANTE=3,
        BET=4,
        SWING=5,
        RESOLVE=6
    }

    
	public bool _Debug;
	public bool _DebugShowGreen;
	public GameManager.GameMode _CurrentMode;
	public GameManager.GamePhase _CurrentPhase;
	/// <summary>
	/// The last phase this client finished, recorded by SetPhasePrevious. SetPhaseCurrent compares
	/// the room phase against this value, so a phase that has already been handled here is not
	/// started again.
	/// </summary>
	public GameManager.GamePhase _PreviousPhase;
	/// <summary>
	/// The phase last read from the room's _CurrentPhase property. The master client compares it
	/// against each player's _PreviousPhase to decide when to advance.
	/// </summary>
	public GameManager.GamePhase _ServerPhase;
	/// <summary>
	/// Set by ValidatePhaseServerBetOver and ValidatePhaseServerGameOver and cleared by
	/// SetPhaseCurrent.
	/// </summary>
	bool _ServerPhaseChangePending;
	public bool _IsInitialized;
	public bool _IsInRound;
	/// <summary>
	/// While true, Update runs the handler for _CurrentPhase every frame. The handler clears it
	/// once a frame ends with the phase unchanged.
	/// </summary>
	public bool _IsActionNecessary;
	public bool _IsMyTurn;
	public RawImage _OverviewRenderer;
	/// <summary>
	/// Seat numbers here run from 1 to 4, matching the room keys _Player1 to _Player4. A value of 0
	/// means no seat.
	/// </summary>
	public int _CurrentPlayer;
	public int _MyPosition;
	public int _CurrentDealer;
	public int _CurrentBlindBig;
	public int _CurrentBlindSmall;
	/// <summary>
	/// Counts calls to ValidateBetEnd since the hole started. The first call never ends betting.
	/// </summary>
	public int _BetRound;
	/// <summary>
	/// Cleared when a BET phase begins and set by GotoNextPlayer. GotoBet uses it to choose between
	/// the Check and Call labels.
	/// </summary>
	bool _HasBet;
	public int _MaxHoles=9;
	public int _CurrentHole=1;
	public int _DebugCurrentHole=1;
	public int _CourseHolesRemaining=0;
	public int _MinPlayersRequired=2;
	public string _CurrentMarker="H1-Tee";
	public string _PreviousMarker="H1-Tee";
	public string _HoleOutcome="pending";
	public bool _IsUpdateRoom=true;
	public bool _IsChatting=true;
	public bool _ShowOverview=true;
	public MovePanel _PanelAction;
	public MovePanel _PanelAlert;
	public MovePanel _PanelAnte;
	public MovePanel _PanelBlind;
	public MovePanel _PanelChat;
	public MovePanel _PanelConfirm;
    public MovePanel _PanelInfobox;
	public MovePanel _PanelNew;
	public MovePanel _PanelOverview;
	public MovePanel _PanelPlayers;
	public MovePanel _PanelPosition;
	public MovePanel _PanelRaise;
	public MovePanel _PanelWait;
	public BallManager _BallManager;
	public GolferManager _GolferManager;
	GameObject _CameraMain;
	GameObject _CameraGolfer;
	public Sprite _SpritePlayerActive;
	public Sprite _SpritePlayerAction;
	public Sprite _SpritePlayerIdle;
	public Sprite _SpritePlayerOffline;
	public Sprite _SpritePlayerFrame;
	public Text _OvrvwTextType;
	public Text _PlayerName0;
	public Text _PlayerBank0;
	public Text _PlayerPosition0;
	public Text _PlayerOdds0;
	public Image _PlayerActionBg0;
	public Text _PlayerAction0;
	public Image _PlayerBG0;
	public Image _PlayerFrame0;
	public Image _PlayerRing0;
	public Image _PlayerDealer0;
	public Text _PlayerName1;
	public Text _PlayerBank1;
	public Text _PlayerPosition1;
	public Text _PlayerOdds1;
	public Image _PlayerActionBg1;
	public Text _PlayerAction1;
	public Image _PlayerBG1;
	public Image _PlayerFrame1;
	public Image _PlayerRing1;
	public Image _PlayerDealer1;
	public Text _PlayerName2;
	public Text _PlayerBank2;
	public Text _PlayerPosition2;
	public Text _PlayerOdds2;
	public Image _PlayerActionBg2;
	public Text _PlayerAction2;
	public Image _PlayerBG2;
	public Image _PlayerFrame2;
	public Image _PlayerRing2;
	public Image _PlayerDealer2;
	public Text _PlayerName3;
	public Text _PlayerBank3;
	public Text _PlayerPosition3;
	public Text _PlayerOdds3;
	public Image _PlayerActionBg3;
	public Text _PlayerAction3;
	public Image _PlayerBG3;
	public Image _PlayerFrame3;
	public Image _PlayerRing3;
	public Image _PlayerDealer3;
	public Text _AlertText;
	public Text _AlertTitle;
	public Image _AlertChip;
	public Text _ConfirmText;
	public Text _ConfirmTitle;
	public Text _PanelTextAnte;
	public Text _PanelTextBlind;
	public Text _PanelTextCall;
	public Text _PanelTextNew;
	public Text _PanelTextWait;
	public ManipulateBall _Ball;
	List<Text> _PlayerUIName;
	List<Text> _PlayerUIBank;
	List<Text> _PlayerUIPosition;
	List<Text> _PlayerUIOdds;
	List<Image> _PlayerUIActionBg;
	List<Text> _PlayerUIAction;
	List<Image> _PlayerUIBG;
	List<Transform> _PlayerUIProgress;
	List<Image> _PlayerUIFrame;
	List<Image> _PlayerUIRing;
	List<GameObject> _PlayerUIOverhead;
	List<GameObject> _PlayerUIOverheadGreen;
	List<SpriteRenderer> _PlayerUIOverheadMarker;
	List<SpriteRenderer> _PlayerUIOverheadGreenMarker;
	List<Image> _PlayerUIDealer;
	/// <summary>
	/// Per-seat countdown, in report ticks, during which a chat line stays in the seat's position
	/// text instead of the position and odds.
	/// </summary>
	List<int> _PlayerChatting;
	public MovePanel _NewButton;
    public MovePanel _LockRoomButton;
	string _CurrentStance;
	public int _CurrentXML;
	IEnumerator _RoomReportCoroutine;
    public RectTransform _FBShareButtonObject;

	/// <summary>
	/// Cached by the Instance getter after the first scene lookup.
	/// </summary>
	static GameManager instance;

    public static GameManager Instance
	{
		// Looks the component up in the scene on first use only. It returns null when no
		// GameManager exists.
		get
		{
			if (instance == null) {
				instance = FindObjectOfType(typeof(GameManager)) as GameManager;
			} 
			return instance; 
		}
	}

	/// <summary>
	/// Creates the Photon and PlayFab manager objects from Resources prefabs when none are found by
	/// name. Each one is renamed because Instantiate adds a "(Clone)" suffix, and later
	/// GameObject.Find calls by the plain name would otherwise miss it.
	/// </summary>
	void Start () {

	    if (GameObject.Find("_PhotonManager") == null) {
	        GameObject _pm = Instantiate(Resources.Load("_PhotonManager")) as GameObject;
	        _pm.name = "_PhotonManager";
	    }

	    if (GameObject.Find("_PlayfabManager") == null)
	    {
	        GameObject _pm = Instantiate(Resources.Load("_PlayfabManager")) as GameObject;
	        _pm.name = "_PlayfabManager";
	    }

		// Both cameras must be found before InitializeGame, because CameraMain and CamerasOff use
		// them.
		_CameraMain=GameObject.Find("MainCamera");
		_CameraGolfer=GameObject.Find("GolferCamera");
		InitializeGame();

		// Any wallet change raises the PhotonManager flag that tells it to republish this player's
		// properties.
		WalletManager.Instance.RegisterOnChangedWallet(delegate ()
		{
		    PhotonManager.Instance._UpdateCustomPlayer = true;
		});
	}

	void Update () {
		// Debug-only keys: T tees the ball, O shows the overview with green markers for
		// _DebugCurrentHole, and the bracket keys swap the overview texture.
		if (_Debug) {
			if (Input.GetKeyDown(KeyCode.T)) {
				TeeBall();
			}
			if (Input.GetKeyDown(KeyCode.O)) {
				CameraOverview(false);
				SetOverheadMarker("H"+_DebugCurrentHole+"-PinFlag/GreenMarkers/Flag-1/green-50-1", "Marker_Green_0", true);
				SetOverheadMarker("H"+_DebugCurrentHole+"-PinFlag/GreenMarkers/Flag-2/green-50-2", "Marker_Green_1", true);
				SetOverheadMarker("H"+_DebugCurrentHole+"-PinFlag/GreenMarkers/Flag-3/green-50-3", "Marker_Green_2", true);
				SetOverheadMarker("H"+_DebugCurrentHole+"-PinFlag/GreenMarkers/Flag-4/green-50-4", "Marker_Green_3", true);
			}
			if (Input.GetKeyDown(KeyCode.LeftBracket)) {
				CameraOverviewTexture("Cam-Green-H"+_DebugCurrentHole.ToString());
			}
			if (Input.GetKeyDown(KeyCode.RightBracket)) {
				CameraOverviewTexture("Cam-H"+_DebugCurrentHole.ToString());
			}
		}
		// CameraOverviewShow only raises this flag. The overview is drawn here on the first frame
		// once HoleManager has hole data, and CameraOverview then clears the flag.
		if (_ShowOverview) {
			if (HoleManager.Instance._Hole.ContainsKey("hole")) {
				CameraOverview(false);
			}
		}
		if (_IsActionNecessary == true) {
			Debug.Log("An action is necessary. _CurrentPhase="+_CurrentPhase);
			// Saves the phase being handled so the end of the method can tell whether a Goto call
			// changed it.
			GameManager.GamePhase _checkEndPhase=_CurrentPhase;
			if (_CurrentPhase == GameManager.GamePhase.WAIT) {
				// Wait. No Action.
			}
			else if (_CurrentPhase == GameManager.GamePhase.NEW) {
				GotoNew();
			}
			else if (_CurrentPhase== GameManager.GamePhase.ANTE) {
				// SetDealer only takes effect on the master client.
				SetDealer();
				if (!_IsInRound) {
					GotoWait();
				}
				else {
					// A player whose credit balance is below the hole's ante is alerted and
					// removed. For example, with a balance of 40 and an ante of 50, this calls
					// BootPlayer.
					int _ante= HoleManager.Instance._Hole["ante"];
					if ( (WalletManager.Instance.GetCreditsBalance()) < _ante) {
						BootPlayer("You cannot afford to ante.\nYou are being removed from the room."
                            , "Game Over");
					}
					else {
						GotoAnte();
					}
				}
			}
			else if (_CurrentPhase== GameManager.GamePhase.BET) {
				GolfGame.Instance.ReportShot(); // required to process Raise()
				if (!_IsInRound) {
					GotoNextPlayer();
				}
				else {
					if (GolfGame.Instance._CurrentAction != GolfGame.BetActions.FOLD) { // enable movement around the greens
						CameraSelect();
					}
					// The master picks the next seat to act when no seat is set yet, or when
					// betting resumes after a swing.
					if (PhotonNetwork.isMasterClient) {
						if (_CurrentPlayer == 0 || _PreviousPhase == GameManager.GamePhase.SWING) {
							SetPlayerCurrent();
						}
					}
					if (_IsMyTurn) {
						Debug.Log("It is my turn to place a bet.");
						// ValidateBetEnd returns false only when betting is finished, so this
						// branch calls, moves on and waits for the swing phase.
						bool _canIBet=ValidateBetEnd();
						if (_canIBet == false) {
							Debug.Log("Nope. No more bets! Time to swing a club");
							_IsMyTurn= false;
							GolfGame.Instance.SetCall();
							bool _isBetOver=Boolean.Parse(PhotonNetwork.room.customProperties["_IsBetOver"].ToString());
							GotoNextPlayer();
							GotoWait();
						}
						else if (GolfGame.Instance._CurrentAction == GolfGame.BetActions.FOLD) {
							Debug.Log("Nope. I have folded. Someone else's turn");
							GotoNextPlayer();
						}
						else if (GolfGame.Instance._IsAllIn) { // Player has all in but still hasn't swung			
							Debug.Log("Nope. I am already all in");
							GolfGame.Instance.BetAllIn();
                            if (ValidateAllIn() == true) { // Betting is complete, no need to wait for new input
                                GotoNextPlayer();
                                GotoWait();
                            }
                            else
                            {
                                GotoNextPlayer();
                            }
						}
						else {
							Debug.Log("Maybe. First I should see if others have all folded");
							bool _isGameOver = ValidateFold();
							if (_isGameOver == true) {
								Debug.Log("I am going to tell the server Game Over.");                                
							}
							else {
								Debug.Log("I am going to bet now.");
								GotoBet();
							}
						}
					}
				}
			}
			else if (_CurrentPhase == GameManager.GamePhase.SWING) {
				if (!_IsInRound) {
					GotoWait();
				}
				else {
					Debug.Log("I am going to swing.");
					if (GolfGame.Instance._CurrentAction != GolfGame.BetActions.FOLD) {
						CameraSelect(); // enable movement around the greens
					}
					if (GolfGame.Instance._CurrentAction == GolfGame.BetActions.FOLD) {
						Debug.Log("No swing for me. I have folded.");
						GotoWait();
					}
					else {
						GotoSwing();
					}
				}
			}
			else if (_CurrentPhase == GameManager.GamePhase.RESOLVE) {
				if (!_IsInRound) {
					GotoWait();
				}
				else {
					// ResolveHole only computes winnings on the master client. Other clients do
					// nothing here.
					ResolveHole();
				}
				// Points the debug overview keys at the hole after the one just played.
				_DebugCurrentHole=_CurrentHole+1;
			}	
			// Goto methods put _CurrentPhase into WAIT, so the flag survives this frame. On the
			// next frame the WAIT branch does nothing, the phase matches the saved value, and the
			// flag is cleared. If another code path moved the phase to something other than WAIT,
			// the flag stays set and the new phase is handled next frame.
			if (_CurrentPhase == _checkEndPhase) {
				Debug.Log("I have taken my action. Ending action round now.");
				_IsActionNecessary=false;
			}				
			else if (_CurrentPhase != GameManager.GamePhase.WAIT) {
				Debug.Log("Hey! Someone changed phase on me, so I'm taking another turn!");
			}
		}
	}

    /// <summary>
    /// Only prompts when the user is logged in. The amount is formatted with en-US grouping
    /// whatever the device culture is, so 12500 appears as 12,500.
    /// </summary>
    public void ShareOnFacebook()
    {
        if (FacebookManager.Instance.IsLoggedIn)
        {
            FacebookManager.Instance.PromptToShareLink(
                "http://play.example/",
                "I won on No Limit Golf",
                string.Format(
                    "I just won {0} in chips! Come join me",
                    _lastWinnings.ToString("N0", CultureInfo.GetCultureInfo("en-US"))),
                    "http://www.share-images.example/NLGSHARE/FBPIC.png"
                );
        }
    }

	/// <summary>
	/// Reads the hole from the room before incrementing it, so every client counts from the shared
	/// value. With _MaxHoles 9, hole 9 wraps to 1, and hole 4 leaves 5 holes remaining. Debug mode
	/// always restarts at hole 1. The result is written back to the room.
	/// </summary>
	public void AdvanceHole () {
		SetHoleCurrentFromPhoton();
		_CurrentHole++;
		if (_CurrentHole > _MaxHoles) { 
			_CurrentHole=1;
		}
		if (_Debug) {
			_CurrentHole=1;
		}
		_DebugCurrentHole=_CurrentHole;
		_CourseHolesRemaining=_MaxHoles-_CurrentHole;
		PhotonManager.Instance.SetRoomProperty("_CurrentHole", _CurrentHole);
	}

	public void AdvanceHoleRandom() {
		int _numhole=_MaxHoles+1;
		// Random.Range with int arguments excludes the upper bound, so this picks 1 through
		// _MaxHoles inclusive.
		_CurrentHole=UnityEngine.Random.Range(1,_numhole);
		_DebugCurrentHole=_CurrentHole;
	}

	/// <summary>
	/// A null chip clears the alert's chip image.
	/// </summary>
	public void AlertPlayer (string _str, string _title="Hole Over", Sprite _chip=null) {
		_AlertTitle.text=_title;
		_AlertText.text=_str;
		_AlertChip.sprite=_chip;
		_PanelAlert.MoveOn();
	}

    /// <summary>
    /// Shows the message first, then leaves the room through QuitGame.
    /// </summary>
    void BootPlayer(string _str, string _title)
    {
        AlertPlayer(_str, _title);
        QuitGame();
    }

	/// <summary>
	/// Hides every action panel. The position panel is snapped off rather than animated.
	/// </summary>
	public void BtnsHide () {
		_PanelAction.MoveOff();
		_PanelAlert.MoveOff();
		_PanelAnte.MoveOff();
		_PanelBlind.MoveOff();
		_PanelConfirm.MoveOff();
		_PanelInfobox.MoveOff();
		_PanelNew.MoveOff();
		_PanelRaise.MoveOff();
		_PanelWait.MoveOff();
		_PanelPosition.SnapOff();
	}

	/// <summary>
	/// Rebuilds the pot as the ante times the number of players who are both in the round and have
	/// paid. For example, an ante of 50 with three paying players gives a pot of 150. Every player
	/// must carry parseable _IsInRound and _IsAntePaid properties, or Boolean.Parse throws.
	/// </summary>
	void CalculateAnte () {
		int _totalAnte=0;
		foreach ( PhotonPlayer _player in PhotonNetwork.playerList ) {
			bool _isInRound=Boolean.Parse(_player.customProperties["_IsInRound"].ToString());
			bool _isAntePaid=Boolean.Parse(_player.customProperties["_IsAntePaid"].ToString());
			if (_isInRound == true && _isAntePaid == true) {
				_totalAnte += 1;
			}
		}
		
		int _indAnte= HoleManager.Instance._Hole["ante"];
		int _newPot=_indAnte * _totalAnte;
		
		PhotonManager.Instance.UpdateCustomRoomPot(_newPot);
	} 
	
	/// <summary>
	/// CamerasOff also disables the golfer camera, so the golfer camera has to be enabled after
	/// that call.
	/// </summary>
	public void CameraGolfer() {
		Debug.Log("turning on golfer camera");
		CamerasOff();
		_CameraGolfer.GetComponent<Camera>().enabled=true;
		_CameraMain.GetComponent<Camera>().enabled=false;
		_PanelWait.MoveOff();
	}

	/// <summary>
	/// Uses the cup camera when BallManager asks for it, and otherwise uses the hole's
	/// "Hole{n}-Camera". The hole number falls back to 1 when HoleManager has no "hole" entry.
	/// </summary>
	public void CameraHole () {
		if (_BallManager._IsHoleCamera) {
			CameraCup();
		}
		else {
			int _hole=1;
			if (HoleManager.Instance._Hole.ContainsKey("hole")) {
				_hole=HoleManager.Instance._Hole["hole"];
			} 
			Debug.Log("turning on a camera for hole="+_hole);
			CamerasOff();
			_CameraMain.GetComponent<Camera>().enabled=false;
			GameObject _cameraLook=GameObject.Find("Hole"+_hole+"-Camera");
			_cameraLook.GetComponent<Camera>().enabled=true;
			SaveCameraPosition("green");
		}
	}

	public void CameraCup () {
		int _hole=1;
		if (HoleManager.Instance._Hole.ContainsKey("hole")) {
			_hole=HoleManager.Instance._Hole["hole"];
		} 
		Debug.Log("turning on camera for looking down at hole="+_hole);
		CamerasOff();
		_CameraMain.GetComponent<Camera>().enabled=false;
		GameObject _cameraLook=GameObject.Find("Hole"+_hole+"-Hole-Camera");
		_cameraLook.GetComponent<Camera>().enabled=true;
		SaveCameraPosition("cup");
	}
	
	/// <summary>
	/// The main camera is enabled before CamerasOff because CamerasOff never touches it.
	/// </summary>
	public void CameraMain () {
		Debug.Log("turning on main camera");
		_CameraMain.GetComponent<Camera>().enabled=true;
		_PanelWait.MoveOff();
		CamerasOff();
		SaveCameraPosition("course");
	}

	/// <summary>
	/// Turns off the golfer camera and all four camera types for holes 1 to _MaxHoles. Names with
	/// no matching scene object are skipped.
	/// </summary>
	void CamerasOff () {
		_PanelOverview.MoveOff();
		for (int _hole=1; _hole<=_MaxHoles; _hole++) {
			_CameraGolfer.GetComponent<Camera>().enabled=false;
			GameObject _cameraLookup=GameObject.Find("Hole"+_hole+"-Camera");
			if (_cameraLookup != null) {
				_cameraLookup.GetComponent<Camera>().enabled=false;
			}
			_cameraLookup=GameObject.Find("Hole"+_hole+"-Overview-Camera");
			if (_cameraLookup != null) {
				_cameraLookup.GetComponent<Camera>().enabled=false;
			}
			_cameraLookup=GameObject.Find("Hole"+_hole+"-Overview-Camera-Green");
			if (_cameraLookup != null) {
				_cameraLookup.GetComponent<Camera>().enabled=false;
			}
			_cameraLookup=GameObject.Find("Hole"+_hole+"-Hole-Camera");
			if (_cameraLookup != null) {
				_cameraLookup.GetComponent<Camera>().enabled=false;
			}
		}
	}

	/// <summary>
	/// With no override, the hole comes from HoleManager, falling back to _DebugCurrentHole. With
	/// the override, _DebugCurrentHole is always used. For hole 3 while on the green, this enables
	/// "Hole3-Overview-Camera-Green" and loads the texture "Cam-Green-H3".
	/// </summary>
	void CameraOverview (bool _holeOverride=false) {
		int _ovrImgNum=_DebugCurrentHole;
		if (_holeOverride == false) {
			if (HoleManager.Instance._Hole.ContainsKey("hole")) {
				_ovrImgNum=HoleManager.Instance._Hole["hole"];
			}
		} 
		CamerasOff();
		string _cameraName="Hole"+_ovrImgNum.ToString()+"-Overview-Camera";
		string _texFile="Cam-H"+_ovrImgNum.ToString();
		if (GolfGame.Instance._IsOnGreen == true || (_Debug == true && _DebugShowGreen == true)) {
			_cameraName=_cameraName+"-Green";
			_texFile="Cam-Green-H"+_ovrImgNum.ToString();
		}
		GameObject _cameraLookup=GameObject.Find(_cameraName);
		_cameraLookup.GetComponent<Camera>().enabled=true;
		CameraOverviewTexture(_texFile);
		// Opening the overview also stops the round timer.
		PhotonRoundTimer.Instance.StopRoundNow();
		string _thisMarker="H"+_ovrImgNum.ToString()+"-Tee";
		SetOverheadMarker(_thisMarker, "Marker_tee");
		_thisMarker="H"+_ovrImgNum.ToString()+"-PinFlag";
		SetOverheadMarker(_thisMarker, "Marker_pin");
		SetOverheadMarker(_thisMarker, "Marker_Green_pin");
		_PanelOverview.MoveOn();
		// Cleared so that Update does not rebuild the overview on every frame.
		_ShowOverview=false;
		SaveCameraPosition("overview");
	}

	/// <summary>
	/// Loads from Resources under OverviewMaps. A missing file leaves the renderer with a null
	/// texture.
	/// </summary>
	void CameraOverviewTexture (string _newtex) {
		Texture _loadtex= Resources.Load("OverviewMaps/"+_newtex) as Texture;
		_OverviewRenderer.texture=_loadtex;
	}

	public void CameraOverviewShow () {
		_ShowOverview=true;
	}

	public void CameraOverviewShowOverride () {
		CameraOverview(true);
	}

	/// <summary>
	/// Uses the green camera when the ball is on the green, and otherwise the camera behind the
	/// golfer.
	/// </summary>
	void CameraSelect () {
		if (GolfGame.Instance._IsOnGreen == true) {
			CameraHole();
		}
		else {
			CameraGolfer();
		}
	}

	public void DelayAction(string _callback, int _seconds) {
		StartCoroutine( DelayActionTimer(_callback, _seconds) );
	}

    /// <summary>
    /// Type.GetMethod(string) finds only public methods, and the method is invoked with no
    /// arguments. The callback must therefore name a public parameterless method of this class,
    /// such as "GotoWait"; any other name makes theMethod null and the invoke throws.
    /// </summary>
    private IEnumerator DelayActionTimer(string _callback, int _seconds) {
		yield return new WaitForSeconds( _seconds );
		Type thisType = this.GetType();
		System.Reflection.MethodInfo theMethod = thisType.GetMethod( _callback );
		theMethod.Invoke( this, new object[]{} );
	}

	/// <summary>
	/// Called with the new current seat after a disconnect, so that this client takes the turn if
	/// the seat is its own during betting.
	/// </summary>
	public void DisconnectCheck(int _newCurrentPosition) {
		if ( _newCurrentPosition == _MyPosition && _CurrentPhase == GameManager.GamePhase.BET ) {
			Debug.Log("Someone has disconnected: PhotonManager says it is my turn");
			TakeATurn();
		}
	}

	public void GotoBet () {
		Debug.Log("GotoBet called");
		bool _blindBetActive=false;
		string _blindBetStr=String.Empty;
		// The room's required bet is copied into GolfGame first, because the Check or Call label
		// compares it with this player's current bet.
		int _newRequired=PhotonRoomToInt("_RequiredBet");
		GolfGame.Instance.SetRequiredBet(_newRequired);
		// Check is offered only when this player already matches the required bet and has not
		// acted in this betting phase. For example, required 100 and current 100 with no bet yet
		// gives Check.
		if (GolfGame.Instance._RequiredBet == GolfGame.Instance._CurrentBet && _HasBet == false) {
			_PanelTextCall.text="Check";
		}
		else {
			_PanelTextCall.text="Call";
		}
		BtnsHide();
        if (GolfGame.Instance._OwedBet != 0) { // There is an active _Required bet
            _PanelInfobox.MoveOn();
        }
		if (_blindBetActive == true) {
			_PanelTextBlind.text=_blindBetStr;
			_PanelBlind.MoveOn();
		}
		else {
			// Restarts the turn timer when the action panel opens.
			PhotonRoundTimer.Instance.ResetElapsedTime();
			_PanelAction.MoveOn();
		}
		// Cleared so the BET branch in Update does not show the panel again on later frames.
		_IsMyTurn=false;
	}

	public void GotoAnte () {
		BtnsHide();
		_PanelTextAnte.text="Ante: "+HoleManager.Instance._Hole["ante"];
		GolfGame.Instance.PayAnte();
	}
	
	/// <summary>
	/// The master reopens the room between holes, and LockRoomAndPlay closes it again.
	/// </summary>
	public void GotoNew () {
		if (PhotonNetwork.isMasterClient) {
			PhotonNetwork.room.open=true;
		}
        else
        {
            _LockRoomButton.MoveOff();
        }
		BtnsHide();
		MarkersHide();
		// Below _MinPlayersRequired the start and lock buttons are hidden and only the waiting
		// text shows. For example, with the default of 2, a lone player sees "Waiting for
		// Players".
		if (PhotonNetwork.room.playerCount < _MinPlayersRequired) {
			_PanelTextNew.text="Waiting for Players";
			_NewButton.MoveOff();
            _LockRoomButton.MoveOff();
		}
		else {
			_PanelTextNew.text="Ante Up & Tee Off";
			_NewButton.MoveOn();
		}
		_PanelNew.MoveOn();
		CameraOverviewShow();
	}

	public void GotoNextPlayer () {
		_HasBet=true;
		BtnsHide();
	}

	public void GotoRaise () {
		BtnsHide();
		_PanelRaise.MoveOn();
        GolfGame.Instance.BetRaiseAdjust();
	}

	public void GotoResolve () {
		BtnsHide();
		SetPhasePrevious ();
	}

	public void GotoSwing () {
		BtnsHide();
		GolfGame.Instance.SwingClubResult();
		ManualBallShow();
	}

	/// <summary>
	/// The swing phase turned off seat text updates. This turns them back on, shows the overview,
	/// and drops to WAIT after 3 seconds through DelayAction.
	/// </summary>
	public void GotoSwingWait () {
		Debug.Log ("swing complete, showing overview");
		_IsUpdateRoom=true;
		CameraOverviewShow();
		BtnsHide();
		DelayAction("GotoWait",3);
	}
	
	/// <summary>
	/// Stops the timer, then records the finished phase and moves this client to WAIT.
	/// </summary>
	public void GotoWait () {
		Debug.Log("action complete, going to wait");
		PhotonRoundTimer.Instance.StopRoundNow();
		BtnsHide();
		SetPhasePrevious();
	}

	/// <summary>
	/// The order matters. PlayerLoadUI must fill the seat lists before ReportRoomPlayers starts,
	/// because that coroutine indexes them on its first tick. _IsChatting starts true, so the
	/// toggle here hides the chat panel.
	/// </summary>
	void InitializeGame () {
		_IsInitialized=false;
		if (_CurrentMode == GameManager.GameMode.NOLIMIT) {
			_OvrvwTextType.text="No Limit";
		}
		else {
			_OvrvwTextType.text=_CurrentMode.ToString();
		}
		PlayerManager.Instance.LoadPlayer();
		CameraMain();
		PlayerLoadUI();
		LoadFromPhoton();
		BtnsHide();
		ToggleChatWindow();
		_RoomReportCoroutine=ReportRoomPlayers();
		StartCoroutine(_RoomReportCoroutine);
		PhotonManager.Instance.UpdateCustomPlayer();
		PhotonChatManager.Instance.SubmitStringAsMessage(PlayerManager.Instance._Name+" has joined the room.");
	}
	
	void LoadFromPhoton () { 
		SetHoleCurrentFromPhoton();
	}
	
	public void ManualBallHide () {
		_PanelPosition.TweenOff();
		_Ball.DenyManipulate();
	}
	
	public void ManualBallShow () {
		_PanelPosition.TweenOn();
		_Ball.AllowManipulate();
	}
	
	/// <summary>
	/// Parks the overhead markers of seats 1 to 4 at local height 100.
	/// </summary>
	void MarkersHide () {
		for (int _n=1; _n < 5; _n++) {
			_PlayerUIOverhead[_n].transform.localPosition=new Vector3(0,100,0);
		}
	}

	/// <summary>
	/// _CurrentShot is decremented here, so the shot index passed on is one less. For example,
	/// TeeBallTest sets _CurrentShot to 1, which sends shot 0.
	/// </summary>
	public void MoveCamera () {
		int _hole=1;
		if (HoleManager.Instance._Hole.ContainsKey("hole")) {
			_hole=HoleManager.Instance._Hole["hole"];
		}
		int _shot=GolfGame.Instance._CurrentShot-1;
		int _outcome=GolfGame.Instance._CurrentOutcome;
		int _roll=GolfGame.Instance._CurrentRoll;
		Debug.Log("MoveCamera() called to move ball to "+_hole+", "+_shot+", "+_outcome+", "+_roll);
		_BallManager.BallFlyToPosition(_hole, _shot, _outcome, _roll);
	}
	
	/// <summary>
	/// Each list holds five entries and is indexed by seat number 1 to 4. Entry 0 repeats the first
	/// widget so that seat n maps to the widget suffixed n-1. For example, seat 1 maps to
	/// _PlayerName0 and seat 4 to _PlayerName3.
	/// </summary>
	void PlayerLoadUI () {
		_PlayerUIName=new List<Text>();
		_PlayerUIName.Add(_PlayerName0);
		_PlayerUIName.Add(_PlayerName0);
		_PlayerUIName.Add(_PlayerName1);
		_PlayerUIName.Add(_PlayerName2);
		_PlayerUIName.Add(_PlayerName3);
		_PlayerUIBank=new List<Text>();
		_PlayerUIBank.Add(_PlayerBank0);
		_PlayerUIBank.Add(_PlayerBank0);
		_PlayerUIBank.Add(_PlayerBank1);
		_PlayerUIBank.Add(_PlayerBank2);
		_PlayerUIBank.Add(_PlayerBank3);
		_PlayerUIPosition=new List<Text>();
		_PlayerUIPosition.Add(_PlayerPosition0);
		_PlayerUIPosition.Add(_PlayerPosition0);
		_PlayerUIPosition.Add(_PlayerPosition1);
		_PlayerUIPosition.Add(_PlayerPosition2);
		_PlayerUIPosition.Add(_PlayerPosition3);
		_PlayerUIOdds=new List<Text>();
		_PlayerUIOdds.Add(_PlayerOdds0);
		_PlayerUIOdds.Add(_PlayerOdds0);
		_PlayerUIOdds.Add(_PlayerOdds1);
		_PlayerUIOdds.Add(_PlayerOdds2);
		_PlayerUIOdds.Add(_PlayerOdds3);
		_PlayerUIActionBg=new List<Image>();
		_PlayerUIActionBg.Add(_PlayerActionBg0);
		_PlayerUIActionBg.Add(_PlayerActionBg0);
		_PlayerUIActionBg.Add(_PlayerActionBg1);
		_PlayerUIActionBg.Add(_PlayerActionBg2);
		_PlayerUIActionBg.Add(_PlayerActionBg3);
		_PlayerUIAction=new List<Text>();
		_PlayerUIAction.Add(_PlayerAction0);
		_PlayerUIAction.Add(_PlayerAction0);
		_PlayerUIAction.Add(_PlayerAction1);
		_PlayerUIAction.Add(_PlayerAction2);
		_PlayerUIAction.Add(_PlayerAction3);
		_PlayerUIBG=new List<Image>();
		_PlayerUIBG.Add(_PlayerBG0);
		_PlayerUIBG.Add(_PlayerBG0);
		_PlayerUIBG.Add(_PlayerBG1);
		_PlayerUIBG.Add(_PlayerBG2);
		_PlayerUIBG.Add(_PlayerBG3);
		_PlayerUIFrame=new List<Image>();
		_PlayerUIFrame.Add(_PlayerFrame0);
		_PlayerUIFrame.Add(_PlayerFrame0);
		_PlayerUIFrame.Add(_PlayerFrame1);
		_PlayerUIFrame.Add(_PlayerFrame2);
		_PlayerUIFrame.Add(_PlayerFrame3);
		_PlayerUIRing=new List<Image>();
		_PlayerUIRing.Add(_PlayerRing0);
		_PlayerUIRing.Add(_PlayerRing0);
		_PlayerUIRing.Add(_PlayerRing1);
		_PlayerUIRing.Add(_PlayerRing2);
		_PlayerUIRing.Add(_PlayerRing3);
		_PlayerUIDealer=new List<Image>();
		_PlayerUIDealer.Add(_PlayerDealer0);
		_PlayerUIDealer.Add(_PlayerDealer0);
		_PlayerUIDealer.Add(_PlayerDealer1);
		_PlayerUIDealer.Add(_PlayerDealer2);
		_PlayerUIDealer.Add(_PlayerDealer3);
		_PlayerUIOverhead=new List<GameObject>();
		_PlayerUIOverhead.Add(GameObject.Find("Marker_0"));
		_PlayerUIOverhead.Add(GameObject.Find("Marker_0"));
		_PlayerUIOverhead.Add(GameObject.Find("Marker_1"));
		_PlayerUIOverhead.Add(GameObject.Find("Marker_2"));
		_PlayerUIOverhead.Add(GameObject.Find("Marker_3"));
		_PlayerUIOverheadMarker=new List<SpriteRenderer>();
		_PlayerUIOverheadMarker.Add(GameObject.Find("Marker_0_portrait").GetComponent<SpriteRenderer>());
		_PlayerUIOverheadMarker.Add(GameObject.Find("Marker_0_portrait").GetComponent<SpriteRenderer>());
		_PlayerUIOverheadMarker.Add(GameObject.Find("Marker_1_portrait").GetComponent<SpriteRenderer>());
		_PlayerUIOverheadMarker.Add(GameObject.Find("Marker_2_portrait").GetComponent<SpriteRenderer>());
		_PlayerUIOverheadMarker.Add(GameObject.Find("Marker_3_portrait").GetComponent<SpriteRenderer>());
		_PlayerUIOverheadGreen=new List<GameObject>();
		_PlayerUIOverheadGreen.Add(GameObject.Find("Marker_Green_0"));
		_PlayerUIOverheadGreen.Add(GameObject.Find("Marker_Green_0"));
		_PlayerUIOverheadGreen.Add(GameObject.Find("Marker_Green_1"));
		_PlayerUIOverheadGreen.Add(GameObject.Find("Marker_Green_2"));
		_PlayerUIOverheadGreen.Add(GameObject.Find("Marker_Green_3"));
		_PlayerUIOverheadGreenMarker=new List<SpriteRenderer>();
		_PlayerUIOverheadGreenMarker.Add(GameObject.Find("Marker_Green_0_portrait").GetComponent<SpriteRenderer>());
		_PlayerUIOverheadGreenMarker.Add(GameObject.Find("Marker_Green_0_portrait").GetComponent<SpriteRenderer>());
		_PlayerUIOverheadGreenMarker.Add(GameObject.Find("Marker_Green_1_portrait").GetComponent<SpriteRenderer>());
		_PlayerUIOverheadGreenMarker.Add(GameObject.Find("Marker_Green_2_portrait").GetComponent<SpriteRenderer>());
		_PlayerUIOverheadGreenMarker.Add(GameObject.Find("Marker_Green_3_portrait").GetComponent<SpriteRenderer>());
		_PlayerChatting=new List<int>();
		_PlayerChatting.Add(0);
		_PlayerChatting.Add(0);
		_PlayerChatting.Add(0);
		_PlayerChatting.Add(0);
		_PlayerChatting.Add(0);
	}

	/// <summary>
	/// The report coroutine is stopped before leaving, because it reads room properties every
	/// second.
	/// </summary>
	public void QuitGame () {
		StopCoroutine(_RoomReportCoroutine);
		_IsInitialized=false;
		PhotonNetwork.LeaveRoom();
	}

	/// <summary>
	/// Needs at least _MinPlayersRequired players. The master only swaps the start button for the
	/// lock button and starts through LockRoomAndPlay. Other clients join the round at once.
	/// </summary>
	public void ReadyForNewHole () {
		if (PhotonNetwork.room.playerCount >= _MinPlayersRequired) {
		    if (PhotonNetwork.isMasterClient)
		    {
                _NewButton.MoveOff();
                _LockRoomButton.MoveOn();
		        print("SHOW LOCK BUTTON");
		    }
		    else
		    {
		        Debug.Log("ReadyForNew() called");
		        _BetRound = 0;
		        _IsMyTurn = false;
		        _IsInRound = true;
		        _CurrentPlayer = 0;
		        GolfGame.Instance.ActionReady();
		        GolfGame.Instance.NewHole();
		        _BallManager.ResetBall();
		        GotoWait();
		        CameraOverviewShow();
		    }
		}
	}

    /// <summary>
    /// Does the same round reset as ReadyForNewHole, and also closes the room so no one can join
    /// during the hole.
    /// </summary>
    public void LockRoomAndPlay()
    {
        if (PhotonNetwork.room.playerCount >= _MinPlayersRequired)
        {
            Debug.Log("ReadyForNew() called");
            _BetRound = 0;
            _IsMyTurn = false;
            _IsInRound = true;
            _CurrentPlayer = 0;
            PhotonNetwork.room.open = false;
            _LockRoomButton.MoveOff();
            GolfGame.Instance.ActionReady();
            GolfGame.Instance.NewHole();
            _BallManager.ResetBall();
            GotoWait();
            CameraOverviewShow();
        }
    }

	/// <summary>
	/// Reads each seat's _Player and _Outcome keys from the room. Other players who won are
	/// collected by name, and Dictionary.Add throws if two winners share a name. The chip shows
	/// this player's marker when it won, and otherwise the marker of a winning opponent.
	/// </summary>
	public void ReportHoleResolution () {
		string _totalWon=String.Empty;
		int _playerWon=0;
		Dictionary<string, int> _playersWon=new Dictionary<string, int>();
		Sprite _chip=null;
		for (int _n=1;_n<5;_n++) {
			string _key="_Player"+_n.ToString();
			int _thisPlayerID=PhotonRoomToInt(_key);
			string _wonKey="_Outcome"+_n.ToString();
			int _haveWon=PhotonRoomToInt(_wonKey);
			if (_thisPlayerID == PhotonManager.Instance._MyRoomID) {
				_playerWon=_haveWon;
				if (_playerWon > 0) {
					string _chipStr=PlayerManager.Instance._Marker;
					_chip=Resources.Load<Sprite>("Markers/"+_chipStr);
				}
			}
			else {
				if (_haveWon > 0) {
					PhotonPlayer _player=PhotonPlayer.Find(_thisPlayerID);
					Debug.Log("_thisPlayerID="+_thisPlayerID+"; _player.customProperties[_Name]="+_player.customProperties["_Name"]);
					_playersWon.Add(_player.customProperties["_Name"].ToString(), _haveWon);
					if (_playerWon == 0) {
						string _chipStr=_player.customProperties["_Marker"].ToString();
						_chip=Resources.Load<Sprite>("Markers/"+_chipStr);
					}
				}
			}
		}
        bool showFB = false;
		// Winning text example: a win of 1500 shared with one other winner reads "WINNER! You have
		// won a share of the hole: 1,500", using "#,0" grouping in the current culture.
		if (_playerWon > 0) {
			_HoleOutcome="winner";
			_totalWon="WINNER! You have won ";
            showFB = true;
			int _numWinners=_playersWon.Count;
			if (_numWinners > 0) {
				_totalWon += "a share of ";
			}
			_totalWon += "the hole:";
		        string _playerWonString = string.Format("{0:#,0}", _playerWon);
            _totalWon += " " + _playerWonString;
			AudioManager.Sound("win_hole_clap", false);
			PlayerManager.Instance.IncrementHolesWon();
		}
		else {
			_HoleOutcome="loser";
			_totalWon="LOSS! You have lost:";
            showFB = false;
			if (GolfGame.Instance._CurrentBet == 0) {
				_totalWon += " your ante";
			}
			else {
		        string _playerWonString = string.Format("{0:#,0}", GolfGame.Instance._CurrentBet);
                _totalWon+=" "+_playerWonString+" (+ ante)";
			}
			_totalWon += "\n";
			int _numWinners=_playersWon.Count;
			int _winCount=0;
			foreach (KeyValuePair<string, int> _winner in _playersWon) {
				_winCount++;
				
		        string _amount = string.Format("{0:#,0}", _winner.Value);
				_totalWon += _winner.Key+" won "+_amount;
				if (_winCount < _numWinners) {
					_totalWon += "; ";
				}
			}
		}		
		AlertPlayer (_totalWon, "Hole Over", _chip);
		_lastWinnings = _playerWon;
        if (_FBShareButtonObject != null)
        {
            _FBShareButtonObject.gameObject.SetActive(showFB && FacebookManager.Instance.IsLoggedIn);
        }
		// The bank gains the amount won, which is 0 on a loss. The local pot is then cleared and
		// the player properties are republished.
		PlayerManager.Instance.AdjustBank(_playerWon);
		GolfGame.Instance._CurrentPot=0;
		PhotonManager.Instance.UpdateCustomPlayer();
		PlayerManager.Instance.IncrementHolesFinished();
	}

	/// <summary>
	/// Finds the seat whose room player ID matches and shows the chat line there. The countdown of
	/// 5 is decremented once per report tick, so the line stays for about 5 seconds.
	/// </summary>
	public void ReportPlayerChat (int _id, string _txt) {
		for (int _n=1;_n<5;_n++) {
			string _key="_Player"+_n.ToString();
			int _thisPlayerID=PhotonRoomToInt(_key);
			if (_thisPlayerID == _id) {
				_PlayerUIPosition[_n].text=_txt;
				_PlayerChatting[_n]=5;
				break;
			}
		}
	}

	/// <summary>
	/// Runs for as long as the client is in the room, once per second, for seats 1 to 4. Empty
	/// seats, or players without a _Name property, are reset. Filled seats get their name, marker,
	/// position, odds, bank, dealer badge and action label from player and room properties. After
	/// the seat pass, the phase is refreshed.
	/// </summary>
	public IEnumerator ReportRoomPlayers () {
		while (true) {
			string _prefix="_Player";
			int _antecount=0;
			bool _isInHole=false;
			for (int _n=1;_n<5;_n++) {
				string _key=_prefix+_n.ToString();
				int _thisPlayerID=PhotonRoomToInt(_key);
				// This is the only place _MyPosition is set. It is taken from the seat key that
				// holds this client's room ID.
				if (_thisPlayerID == PhotonManager.Instance._MyRoomID) {
					_MyPosition=_n;
				}
				bool _continue=true;
				if (_thisPlayerID == 0) _continue=false;
				if (_continue == true) {
					PhotonPlayer player=PhotonPlayer.Find(_thisPlayerID);
					if (player == null || player.customProperties.ContainsKey("_Name") == false) {
						_continue=false;
					}
				}
				if (_continue == true) {
					PhotonPlayer _player=PhotonPlayer.Find(_thisPlayerID);
					// Set once any seat reports _IsInHole, and used for the swing-phase wait text.
					if (_player.customProperties["_IsInHole"].ToString().ToLower() == "true") {
						_isInHole=true;
					}
					_PlayerUIBG[_n].sprite=_SpritePlayerIdle;
					_PlayerUIBG[_n].color=new Color(1f,1f,1f,1.0f);
					_PlayerUIRing[_n].gameObject.SetActive(true);
					_PlayerUIName[_n].text=_player.customProperties["_Name"].ToString();
					string _myMarker=_player.customProperties["_CurrentMarker"].ToString();
					// During NEW the markers are not moved, so they stay where MarkersHide left
					// them.
					if (_PreviousPhase != GameManager.GamePhase.NEW) {					
						SetOverheadMarker(_myMarker, _PlayerUIOverhead[_n].name, true);
						SetOverheadMarker(_myMarker, _PlayerUIOverheadGreen[_n].name, true);
					}
					string _mySprite=_player.customProperties["_Marker"].ToString();
					SetOverheadMarkerSprites(_n, _mySprite);
					string _chance=_player.customProperties["_GreenChance"].ToString();
					string _position=String.Empty;
					string _odds=String.Empty;
					bool _isInitialized=Boolean.Parse(_player.customProperties["_IsInitialized"].ToString());
					if (_isInitialized == false) {
						_position="Joining Room";
					}
					else {
						_position=CultureInfo.CurrentCulture.TextInfo.ToTitleCase(_player.customProperties["_CurrentPosition"].ToString());
					}
					if (_PreviousPhase != GameManager.GamePhase.NEW && _isInitialized == true) {
						if (_isInHole == true) {
							_odds="In the cup!";
						}
						else if (String.IsNullOrEmpty(_chance) == false) {
							string tmpColS = "#ffffffff";
							float fChance = float.Parse(_player.customProperties["_GreenChance"].ToString());
							// An exact "100" shows the distance to the hole instead of a
							// percentage. Other values choose one of three colour tags by range:
							// above 66, above 33, or 33 and below. A value such as "100.0" fails
							// the string check and falls into the above-66 tag.
							if (_chance == "100") {
								string _myDist=_player.customProperties["_CurrentDistance"].ToString();
								if (String.IsNullOrEmpty(_myDist) == false) {
									_odds=CultureInfo.CurrentCulture.TextInfo.ToTitleCase(_myDist)+" to Hole";
								}
							}
							else if (fChance > 66f) {
								tmpColS = "#bdff6eff";
							}
                            else if(fChance > 33f) {
                                tmpColS = "#e6ff86ff";
                            }
							else if (fChance <= 33f) {
								tmpColS = "#ffc06eff";
							}
							_odds="<color=#bcbcbc>Green Chance: </color><color="+tmpColS+">"+_chance+" %</color>";
						}
					}
					// Position and odds text is written only while room updates are on and no chat
					// line is counting down.
					if (_IsUpdateRoom == true && _PlayerChatting[_n] == 0) {
						_PlayerUIPosition[_n].text=_position+"\n"+_odds;
					}
					string _numStr=_player.customProperties["_Bank"].ToString();
					_PlayerUIBank[_n].text=GolfGame.Instance.StringToNumWithCommas(_numStr);
					
					_CurrentDealer= PhotonRoomToInt("_CurrentDealer");
					_PlayerUIDealer[_n].gameObject.SetActive(false);
					if (_n == _CurrentDealer) {
						_PlayerUIDealer[_n].gameObject.SetActive(true);
					}

					_CurrentBlindSmall = PhotonRoomToInt("_CurrentBlindSmall");

					_CurrentBlindBig = PhotonRoomToInt("_CurrentBlindBig");

					string _thisAction=_player.customProperties["_CurrentAction"].ToString();
					// Action label rules: during ANTE only ANTE is shown and counted, during BET
					// READY is hidden, during NEW READY shows only if this client is in the round,
					// and any other phase shows whatever the player's action is.
					if (_thisAction != "PENDING") {
						if (_ServerPhase == GameManager.GamePhase.ANTE) {
							if (_thisAction == "ANTE") {
								_PlayerUIActionBg[_n].enabled=true;
								_PlayerUIAction[_n].text="ANTE";
								_antecount++;
							}
						}
						else if (_ServerPhase == GameManager.GamePhase.BET) {
							ReportRoomPlayerAllIn(_n, _player, false);
						}
						else if (_ServerPhase == GameManager.GamePhase.NEW) {
							if (_IsInRound == true) {
								_PlayerUIActionBg[_n].enabled=true;
								_PlayerUIAction[_n].text="READY";
							}
						}
						else {
							ReportRoomPlayerAllIn(_n, _player);
						}
					}
					else {
						_PlayerUIActionBg[_n].enabled=false;
						_PlayerUIAction[_n].text=String.Empty;
					}
					// During betting, the seat named in the room's _CurrentPlayer gets the active
					// background sprite.
					if (_CurrentPhase == GameManager.GamePhase.BET) {
						if (_n == PhotonRoomToInt("_CurrentPlayer")) {
							_PlayerUIActionBg[_n].enabled=true;
							_PlayerUIActionBg[_n].sprite=_SpritePlayerActive;
						}
						else {
							_PlayerUIActionBg[_n].sprite=_SpritePlayerAction;
						}
					}
				}
				else {
					RoomPlayerReset(_n);
				} 
				if (_PlayerChatting[_n] > 0) _PlayerChatting[_n]--;
			}
			if (PhotonManager.Instance._IsMasterClient == true) {
				// solves timing problem, HoleManager loads before game phase is updated on server
				if (_ServerPhase == GameManager.GamePhase.ANTE && HoleManager.Instance._Hole.ContainsKey("ante") == false ) {
					SetHoleCurrentFromPhoton();
					HoleManager.Instance.LoadHole(false);
				}
			}
			// On the first tick after start, this client marks itself initialized and reads the
			// room phase. If the room is still in INITIALIZE, GotoWait records INITIALIZE as the
			// previous phase, which also shows the overview.
			if (_CurrentPhase == GameManager.GamePhase.INITIALIZE && _IsInitialized == false) {
				_IsInitialized=true;
				SetPhaseCurrent();
				if (_ServerPhase == GameManager.GamePhase.INITIALIZE) {
					GotoWait();
				}
			}
			else if (_CurrentPhase == GameManager.GamePhase.SWING) {
				if (_isInHole == true) {
					_PanelTextWait.text="Resolve Hole?";
				}
				else {
					_PanelTextWait.text="Continue to Next Shot?";
				}
			}
			else if (_CurrentPhase == GameManager.GamePhase.NEW) {
				// GotoNew is called again on every tick during NEW, so the lobby text and buttons
				// follow players joining and leaving.
				GotoNew();	
			}			
			yield return new WaitForSeconds (1);
		}
	}
	
	/// <summary>
	/// ALL IN takes priority. Otherwise the raw action is shown, except READY when _showReady is
	/// false. When nothing is shown, the label keeps its previous content.
	/// </summary>
	void ReportRoomPlayerAllIn (int n, PhotonPlayer _player, bool _showReady=true) {
		string _thisAction=_player.customProperties["_CurrentAction"].ToString();
		bool _isAllIn=Boolean.Parse(_player.customProperties["_IsAllIn"].ToString());
		if (_isAllIn == true) {
			_PlayerUIActionBg[n].enabled=true;
			_PlayerUIAction[n].text="ALL IN";
		}
		else if (_showReady == true) {
			_PlayerUIActionBg[n].enabled=true;
			_PlayerUIAction[n].text=_thisAction;
		}
		else if (_thisAction != "READY") {
			_PlayerUIActionBg[n].enabled=true;
			_PlayerUIAction[n].text=_thisAction;
		}
	}
	
	/// <summary>
	/// Master only. If exactly one player has not folded, that player takes the whole pot.
	/// Otherwise the winners are the players in the cup. An all-in winner takes their bet plus the
	/// ante, and the rest of the pot is split among the others. For example, with a pot of 1000 and
	/// two players in the cup, one all in for 200 with an ante of 50: that player gets 250 and the
	/// other gets 750.
	/// </summary>
	public void ResolveHole () {
		if (PhotonNetwork.isMasterClient) {
			Debug.Log("ResolveHole called. The game must be over. Do we know who won?");
			bool _isGameOver=false;
			List<int> _idWalletWinners=new List<int>();
			List<int> _idWalletWinAmounts=new List<int>();
			Dictionary<int, int> _idOverdrawWinners=new Dictionary<int, int>();
			int _roomPot=PhotonRoomToInt("_CurrentPot");
			foreach ( PhotonPlayer _player in PhotonNetwork.playerList ) {
				string _action=_player.customProperties["_CurrentAction"].ToString();
				if (_action != "FOLD") {
					_idWalletWinners.Add(_player.ID);
				}
			}
			if (_idWalletWinners.Count == 1) {
				_isGameOver=true;
			}
			if (_isGameOver == false) { // nobody has folded. compare board.
				_idWalletWinners=new List<int>();
				foreach ( PhotonPlayer _player in PhotonNetwork.playerList ) {
					bool _isInHole=Boolean.Parse(_player.customProperties["_IsInHole"].ToString());
					if (_isInHole == true) {
						_isGameOver=true;
						_idWalletWinners.Add(_player.ID);
						bool _isPlayerAllIn=Boolean.Parse(_player.customProperties["_IsAllIn"].ToString());
						if (_isPlayerAllIn == true) {
							int _playerAllInBet=int.Parse(_player.customProperties["_CurrentBet"].ToString());
							int _anteAmount=HoleManager.Instance._Hole["ante"];
							int _indWinAmt=_playerAllInBet + _anteAmount;
							_idOverdrawWinners.Add(_player.ID, _indWinAmt);
						}
					}
				}
			}
			// A single winner gets the full room pot, even when all in.
			if (_idWalletWinners.Count == 1) {
				for (int _n=1;_n<5;_n++) {
					string _key="_Player"+_n.ToString();
					int _thisPlayer=PhotonRoomToInt(_key);
					if (_thisPlayer == _idWalletWinners[0]) {
						_idWalletWinAmounts.Add (_roomPot);
					} 
					else {
						_idWalletWinAmounts.Add(0);
					} 
				}
			} 
			else {
				if (_idOverdrawWinners.Count > 0) {
					foreach (var _plyr in _idOverdrawWinners) {
						_roomPot=_roomPot-_plyr.Value;
					} 
				}
				// The divisor is at least 1, so the split never divides by zero. When every winner
				// is all in, or nobody is in the cup, no seat takes the even share.
				int _winnerCount=1;
				if (_idWalletWinners.Count > _idOverdrawWinners.Count) {
					_winnerCount=_idWalletWinners.Count - _idOverdrawWinners.Count;
				} 
				int _indWinAmt=Mathf.FloorToInt(_roomPot/_winnerCount);
				// Builds exactly one amount per seat, 1 to 4, in seat order, which is the order
				// SetRoomWinnings expects.
				for (int _n=1;_n<5;_n++) {
					string _key="_Player"+_n.ToString();
					int _thisPlayer=PhotonRoomToInt(_key);
					if (_idWalletWinners.Contains(_thisPlayer)) {
				 		if (_idOverdrawWinners.ContainsKey(_thisPlayer)) {
							_idWalletWinAmounts.Add(_idOverdrawWinners[_thisPlayer]);
						} 
						else {
							_idWalletWinAmounts.Add(_indWinAmt);
						} 
					}
					else {
						_idWalletWinAmounts.Add(0);
					}
				}
			}
			PhotonManager.Instance.SetRoomWinnings(_idWalletWinAmounts[0], _idWalletWinAmounts[1], _idWalletWinAmounts[2], _idWalletWinAmounts[3]);
		}
	}
	
	void RoomPlayerReset (int _n) {
		_PlayerUIBG[_n].sprite=_SpritePlayerOffline;
		_PlayerUIBG[_n].color=new Color(1f,1f,1f,0.0f);
		_PlayerUIFrame[_n].sprite=_SpritePlayerFrame;
		_PlayerUIFrame[_n].color=new Color(1f,1f,1f,0.0f);
		_PlayerUIName[_n].text=String.Empty;
		_PlayerUIBank[_n].text=String.Empty;
		_PlayerUIActionBg[_n].enabled=false;
		_PlayerUIAction[_n].text=String.Empty;
		_PlayerUIDealer[_n].gameObject.SetActive(false);
		_PlayerUIRing[_n].gameObject.SetActive(false);
		// A seat's chat line survives its reset until its countdown reaches zero.
		if (_PlayerChatting[_n] == 0) {
			_PlayerUIPosition[_n].text=String.Empty;
		}
		_PlayerUIOdds[_n].text=String.Empty;
	}

	/// <summary>
	/// Stores the last view as "course", "green", "cup" or "overview" in PlayerPrefs.
	/// </summary>
	void SaveCameraPosition (string _pos) {
		PlayerPrefs.SetString("_LastCameraPosition", _pos);
	}
	
	public void SetCurrentMarker (string _marker) {
		_PreviousMarker=_CurrentMarker;
		_CurrentMarker=_marker;
	}
	
	/// <summary>
	/// Master only. It collects the seats in the round, then either assigns dealer, small blind and
	/// big blind to the first three seats, or moves each one forward to the next seat in the round.
	/// Seat numbers wrap after the room's player count rather than after 4. The results are stored
	/// only in the local fields.
	/// </summary>
	public void SetDealer () {
		if (PhotonNetwork.isMasterClient) {
			List<int> _playersInRound=new List<int>();
			for (int _n=1;_n<5;_n++) {
				string _key="_Player"+_n.ToString();
				int _thisPlayer=PhotonRoomToInt(_key);
				if (_thisPlayer != 0) {
					PhotonPlayer _pp=PhotonPlayer.Find(_thisPlayer);
					if (_pp != null) {
						if (Boolean.Parse(_pp.customProperties["_IsInRound"].ToString()) == true) {
							_playersInRound.Add(_n);
						}
					}
				}
			}
			int _newCurrentDealer=PhotonRoomToInt("_CurrentDealer");
			int _newCurrentBlindSmall=PhotonRoomToInt("_CurrentBlindSmall");
			int _newCurrentBlindBig=PhotonRoomToInt("_CurrentBlindBig");
			// No dealer is stored yet, so this needs at least one seat in the round, or indexing
			// the empty list throws. With seats [1,3,4], the dealer is 1, the small blind 3 and
			// the big blind 4.
			if (_newCurrentDealer == 0) {
				int _counter=0;
				_newCurrentDealer=_playersInRound[_counter];
				_counter++;
				if (_counter < _playersInRound.Count) {
					_newCurrentBlindSmall=_playersInRound[_counter];
				}
				_counter++;
				if (_counter < _playersInRound.Count) {
					_newCurrentBlindBig=_playersInRound[_counter];
				}
			}
			else {
				// Steps forward up to 4 times to find the next seat in the round. For example,
				// with 4 players and seats [1,3,4] in the round, dealer 4 wraps to 1.
				for (int _n=0;_n<4;_n++) {
					_newCurrentDealer++;
					if (_newCurrentDealer > PhotonNetwork.room.playerCount) {
						_newCurrentDealer=1;
					}
					if (_playersInRound.Contains(_newCurrentDealer)) {
						break;
					}
				}
				if (_newCurrentBlindBig == 0) { // advance to Small then Big from previous game
					_newCurrentBlindBig=_newCurrentBlindSmall+1;
				}
				for (int _n=0;_n<4;_n++) {
					_newCurrentBlindSmall++;
					if (_newCurrentBlindSmall > PhotonNetwork.room.playerCount) {
						_newCurrentBlindSmall=1;
					}
					if (_playersInRound.Contains(_newCurrentBlindSmall)) {
						break;
					}
				}
				// With two or fewer players in the round there is no big blind. With more, the big
				// blind is dropped if it lands on a seat not in the round or on the dealer or
				// small-blind seat.
				if (_playersInRound.Count > 2) {
					for (int _n=0;_n<4;_n++) {
						_newCurrentBlindBig++;
						if (_newCurrentBlindBig > PhotonNetwork.room.playerCount) {
							_newCurrentBlindBig=1;
						}
						if (_playersInRound.Contains(_newCurrentBlindBig)) {
							break;
						}
					}
					if (_playersInRound.Contains(_newCurrentBlindBig) == false) {
						_newCurrentBlindBig=0;
					}
					else if ( (_newCurrentBlindBig == _newCurrentDealer) || (_newCurrentBlindBig == _newCurrentBlindSmall) ) { 
						_newCurrentBlindBig=0;
					}
				} 
				else { // in case people have been added
					_newCurrentBlindBig=0;
				}
			}
			_CurrentDealer=_newCurrentDealer;
			_CurrentBlindSmall=_newCurrentBlindSmall;
			_CurrentBlindBig=_newCurrentBlindBig;
		}
	}
	
	/// <summary>
	/// Reads 0 when the room has no _CurrentHole.
	/// </summary>
	public void SetHoleCurrentFromPhoton () {
		_CurrentHole=PhotonRoomToInt("_CurrentHole");
	}
	
	/// <summary>
	/// Moves a marker over a scene object at a fixed height of 15. With randomizing on, a marker
	/// already within 20 units of the target on an axis keeps its current offset on that axis.
	/// Otherwise it gets a new offset between -2 and 2. For example, with the target at x 100, a
	/// marker at 110 keeps an offset of 10, while one at 130 is jittered.
	/// </summary>
	void SetOverheadMarker (string _currentPosition, string _thisMarker, bool _randomize=false) {
		Transform _positionTransform=GameObject.Find(_currentPosition).transform;
		float _newY=15;
		float _randX=0.0f;
		float _randZ=0.0f;
		Transform _markerTransform=GameObject.Find(_thisMarker).transform;
		if (_randomize) {
			float _rangeAccept=20;
			if (_markerTransform.position.x > (_positionTransform.position.x + _rangeAccept) || _markerTransform.position.x < (_positionTransform.position.x - _rangeAccept)) {
				_randX+=UnityEngine.Random.Range(-2f,2f);
			}
			else {
				_randX=(_markerTransform.position.x - _positionTransform.position.x);
			}
			if (_markerTransform.position.z > (_positionTransform.position.z + _rangeAccept) || _markerTransform.position.z < (_positionTransform.position.z - _rangeAccept)) {
				_randZ+=UnityEngine.Random.Range(-2f,2f);
			}
			else {
				_randZ=(_markerTransform.position.z - _positionTransform.position.z );
			}
		}
		_markerTransform.position=new Vector3(_positionTransform.position.x+_randX, _newY, _positionTransform.position.z+_randZ);	
		SetOverheadMakerLayers();		
	}
	
	/// <summary>
	/// Sorts Marker_0 to Marker_3 by x and assigns sorting layers from Marker_Position_4 for the
	/// smallest x down to Marker_Position_1 for the largest. For example, x values of 5, -3, 12 and
	/// 0 give Marker_1 layer 4 and Marker_2 layer 1. The matching green marker gets the same layer.
	/// </summary>
	void SetOverheadMakerLayers () {
		List<float> _sorter=new List<float>();
		string[] _positions={ "0", "1", "2", "3" };
		foreach (string _position in _positions) {
			Transform _markerTransform=GameObject.Find("Marker_"+_position).transform;
			_sorter.Add(_markerTransform.position.x);
		}
		
		_sorter.Sort();
		
		int _counter=_positions.Length;
		foreach (float _sortedX in _sorter) {
			foreach (string _position in _positions) {	
				GameObject _checker=GameObject.Find("Marker_"+_position);
				if (_checker.transform.position.x == _sortedX) {
					int _children=_checker.transform.childCount;
					for (int _child=0; _child < _children; _child++) {
						_checker.transform.GetChild(_child).GetComponent<SpriteRenderer>().sortingLayerName="Marker_Position_"+_counter.ToString();
					}
					if (_position != "tee") {	
						GameObject _checkerGreen=GameObject.Find("Marker_Green_"+_position);
						_children=_checkerGreen.transform.childCount;
						for (int _child=0; _child < _children; _child++) {
							_checkerGreen.transform.GetChild(_child).GetComponent<SpriteRenderer>().sortingLayerName="Marker_Position_"+_counter.ToString();
						}
					}
					_counter--;
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// One marker sprite, loaded from Resources/Markers, is used for the course marker, the green
	/// marker and the seat frame, and the frame is made fully opaque.
	/// </summary>
	void SetOverheadMarkerSprites (int _n, string _mySprite) {
		Sprite _loadtex= Resources.Load<Sprite>("Markers/"+_mySprite);
		_PlayerUIOverheadMarker[_n].sprite=_loadtex;
		_PlayerUIOverheadGreenMarker[_n].sprite=_loadtex;
		_PlayerUIFrame[_n].sprite=_loadtex;
		_PlayerUIFrame[_n].color=new Color(1f,1f,1f,1f);
	}
	
	/// <summary>
	/// Enum.Parse throws if the room's _CurrentPhase is not a GamePhase name. Only a phase
	/// different from the one last finished starts an action. In round, ANTE and SWING start the
	/// timer, SWING pauses seat text updates, and BET snaps the golfer to the ball and resets
	/// _HasBet.
	/// </summary>
	public void SetPhaseCurrent () {
		if (PhotonNetwork.inRoom) {
			string _serverPhase=PhotonNetwork.room.customProperties["_CurrentPhase"].ToString();
			_ServerPhase=(GameManager.GamePhase)System.Enum.Parse(typeof(GameManager.GamePhase),_serverPhase);			
		}
		_ServerPhaseChangePending=false;
		if (_ServerPhase != _PreviousPhase) {
			_CurrentPhase=_ServerPhase;
			Debug.Log("The round has changed, so I should take an action");
			_IsActionNecessary=true;
			if (_IsInRound == true) {
				GolfGame.Instance.ActionPendingIfAble();
				if (_CurrentPhase==GameManager.GamePhase.ANTE || _CurrentPhase==GameManager.GamePhase.SWING) {
					PhotonRoundTimer.Instance.StartRoundNow();
					if (_CurrentPhase==GameManager.GamePhase.SWING) {
						_IsUpdateRoom=false;
					}
				}
				if (_CurrentPhase==GameManager.GamePhase.BET) {	
					_GolferManager.SnapToBall(GolfGame.Instance._CurrentShot);
					_HasBet=false;
				}
			}
		}
	}

	void SetPhasePrevious () {
		_PreviousPhase = _CurrentPhase;
		_CurrentPhase = GameManager.GamePhase.WAIT;
		Debug.Log ("My previous phase was "+_PreviousPhase+". I am now "+_CurrentPhase);
		PhotonManager.Instance.UpdateCustomPlayer();
		// After a swing, or right after start-up, the overview is shown on the next frame.
		if (_PreviousPhase == GameManager.GamePhase.SWING || _PreviousPhase == GameManager.GamePhase.INITIALIZE) {
			CameraOverviewShow();
		}
	}

	/// <summary>
	/// The first bettor is the dealer seat, or seat 1 with no dealer. After that, the turn goes to
	/// the next seat, wrapping after the room's player count. For example, with 3 players, seat 3
	/// is followed by seat 1.
	/// </summary>
	public void SetPlayerCurrent () {
		int _prev=PhotonRoomToInt("_PreviousPlayer");
		if (_prev == 0) {
			_CurrentPlayer=PhotonRoomToInt("_CurrentDealer");
			if (_CurrentPlayer == 0) {
				_CurrentPlayer=1; 
			}
		} 
		else {
			_CurrentPlayer=_prev+1;
			if (_CurrentPlayer > PhotonNetwork.room.playerCount) {
				_CurrentPlayer=1;
			}
		}
	}

	public void SwingClub () {
		// The time spent on the swing is passed on to the player's statistics.
		double _elapsedTime = PhotonRoundTimer.Instance.StopRoundNow();
		ManualBallHide();
		_GolferManager.PlaySwing();
        PlayerManager.Instance.IncrementBallsHit(_elapsedTime);
	}

	/// <summary>
	/// The BET branch of Update picks this up on the next frame, and the round timer starts
	/// counting this turn.
	/// </summary>
	public void TakeATurn () {
		Debug.Log("It is my turn to take an action");
		_IsActionNecessary=true;
		_IsMyTurn=true;
		PhotonRoundTimer.Instance.StartRoundNow();
	}

	public void TeeBall () {
        Debug.Log("TeeBall called");
		int _hole=1;
		if (HoleManager.Instance._Hole.ContainsKey("hole")) {
			_hole=HoleManager.Instance._Hole["hole"];
		}
		_BallManager.BallSnapToPosition(_hole, 0, 1, 1, 0);
		_CurrentStance="drive";
		_GolferManager.SnapToBall(1);
	}

    /// <summary>
    /// Sets up a fixed putting position on hole 1 at shot 3, with 24 feet remaining. _CurrentShot
    /// becomes 4, so a later MoveCamera sends shot 3.
    /// </summary>
    public void TeeBallGreen()
    {
        Debug.Log("TeeBallGreen called");
        int _hole = 1;
        _CurrentHole = _hole;
        HoleManager.Instance.LoadHole(true);
        int _shot = 3;
        int _outcome = 5;
        int _roll = 18;
        GolfGame.Instance._CurrentMeasure = "feet";
        GolfGame.Instance._CurrentRemaining = "24";
        _CurrentMarker = "H1-PinFlag/GreenMarkers/Flag-1/green-24-1";
        _PreviousMarker = "H1-PinFlag/GreenMarkers/Flag-1/green-24-1";
        _BallManager.BallSnapToPosition(_hole, _shot, 5, 18, 1);
        _BallManager._IsBallOnGreen = true;
        _CurrentStance = "putt";
        _GolferManager.SnapToBall(_shot);
        CameraSelect();
        GolfGame.Instance._CurrentShot = _shot + 1;
        GolfGame.Instance._CurrentOutcome = _outcome;
        GolfGame.Instance._CurrentRoll = _roll;
        Debug.Log("TeeBallGreen finished");
    }

	public void TeeBallChip () {
		_CurrentStance="chip";
		_GolferManager.StanceForChip();
	}

	public void TeeBallPutt () {
		_CurrentStance="putt";
		_GolferManager.StanceForPutt();
	}

	public void TeeBallTest () {
        Debug.Log("TeeBallTest called");
		int _hole=1;
		_CurrentHole=_hole;
		HoleManager.Instance.LoadHole(true);
		int _shot=0;
		int _outcome=1;
		int _roll=1;
		_BallManager.BallSnapToPosition(_hole, 0, 1, 1, 0);
		_CurrentStance="drive";
		_GolferManager.SnapToBall(1);
		CameraSelect();
		GolfGame.Instance._CurrentShot=_shot+1;
		GolfGame.Instance._CurrentOutcome=_outcome;
		GolfGame.Instance._CurrentRoll=_roll;
        Debug.Log("TeeBallTest finished");
	}

	/// <summary>
	/// Does nothing while this client is in WAIT. On timeout in BET, this client folds only if its
	/// seat is the current one. In SWING it swings automatically. In the other phases it takes no
	/// action.
	/// </summary>
	public void TimeOut () {
		Debug.Log("Timeout triggered");
		if (_CurrentPhase != GameManager.GamePhase.WAIT) {
			if (_ServerPhase == GameManager.GamePhase.INITIALIZE || _ServerPhase == GameManager.GamePhase.NEW || _ServerPhase == GameManager.GamePhase.RESOLVE) {
			}
			else if (_ServerPhase == GameManager.GamePhase.ANTE && GolfGame.Instance._IsAntePaid == false) {
			}
			else if (_ServerPhase == GameManager.GamePhase.BET) {
				if (_CurrentPlayer == _MyPosition) {
					GolfGame.Instance.BetFold();
				}
			}
			else if (_ServerPhase == GameManager.GamePhase.SWING && _CurrentPhase != GameManager.GamePhase.WAIT) {
				SwingClub();
			}
		}
	}

	/// <summary>
	/// Each call flips the chat panel and _IsChatting together.
	/// </summary>
	public void ToggleChatWindow () {
		if (_IsChatting==true) {
			_PanelChat.MoveOff();
			_IsChatting=false;
		}
		else {
			_PanelChat.MoveOn();
			_IsChatting=true;
		}
	}

	/// <summary>
	/// Reads the current seat from the room, and starts a turn when it is this client's seat during
	/// betting.
	/// </summary>
	public void UpdatePlayerCurrent () {
		_CurrentPlayer=PhotonRoomToInt("_CurrentPlayer");
		if (_CurrentPhase == GameManager.GamePhase.BET) {
			if (_CurrentPlayer == _MyPosition) {
				TakeATurn(); 
			}
		}
	}

	public void UpdatePot () {
		GolfGame.Instance._CurrentPot=PhotonRoomToInt("_CurrentPot");
	}

	/// <summary>
	/// True when at least all but one player in the room are all in. For example, with 3 players
	/// and 2 all in, this returns true. Every player must carry a parseable _IsAllIn property.
	/// </summary>
	public bool ValidateAllIn () {
		bool _isAllIn=false;
		int _isCounter=0;
		foreach (PhotonPlayer _player in PhotonNetwork.playerList) {
			bool _isPlayerAllIn=Boolean.Parse(_player.customProperties["_IsAllIn"].ToString());
            if (_isPlayerAllIn == true) {
				_isCounter++;
			}
		}
		if (_isCounter >= ( PhotonNetwork.room.playerCount - 1)) {
			_isAllIn=true;
		}
		Debug.Log("ValidateAllIn has determined that all players are all in, so let's move on from betting");
		return _isAllIn;
	}

	/// <summary>
	/// Returns true while betting should go on. Each call increments _BetRound, and on the first
	/// call betting always continues. From the second call on, betting ends when the room's
	/// _IsBetOver is true, or when no other player has an outstanding RAISE and no player still in
	/// the round is PENDING or READY. When everyone else has folded, this returns true and
	/// ValidateFold's result governs instead.
	/// </summary>
	public bool ValidateBetEnd () {
		bool _isBetActive=true;
        bool _checkBets = true;
		bool _isGameEnded=ValidateFold();
		if (_isGameEnded == true) {
			_checkBets=false;
		}
		if (_checkBets == true) {
			_BetRound++;
			if (_BetRound > 1) {
				int _isCounter=0;
				bool _isRaised=false;
				Debug.Log("ValidateBetEnd() called. Beginning validation to continue betting phase");
				bool _isBetOver=Boolean.Parse(PhotonNetwork.room.customProperties["_IsBetOver"].ToString());
				if (_isBetOver == true) {
					_isBetActive=false;
				}
				else {
					foreach (PhotonPlayer _player in PhotonNetwork.playerList) {
						_isCounter++;
						string _action=_player.customProperties["_CurrentAction"].ToString();
						// Enum.Parse throws if a player's _CurrentAction is not a BetActions name.
						GolfGame.BetActions _betAction=(GolfGame.BetActions)System.Enum.Parse(typeof(GolfGame.BetActions),_action);
						if (_betAction == GolfGame.BetActions.RAISE) { 
							if (_player.ID != PhotonManager.Instance._MyRoomID) {
								Debug.Log("ValidateBetEnd() reports player.id="+_player.ID+" has raised and therefore betting cannot end.");
								_isRaised=true;
								break;
							}
						}			
						else if (_betAction == GolfGame.BetActions.PENDING || _betAction == GolfGame.BetActions.READY) { 
							bool _isPlayerInRound=Boolean.Parse(_player.customProperties["_IsInRound"].ToString());
							if (_isPlayerInRound == true) {                        
								Debug.Log("ValidateBetEnd() reports player.id="+_player.ID+" has not yet taken an action and therefore betting cannot end.");
								_isRaised=true;        
								break;
							}
						}
					}
					if (_isRaised == false) {
						Debug.Log("ValidateBetEnd() reports no uncalled raises found. Betting can end.");
						_isBetActive=false;
					}
				}
			}
		}
		return _isBetActive;
	}


	/// <summary>
	/// True when exactly all but one player in the room have folded. For example, with 4 players
	/// and 3 folds, this returns true. The count includes every player in the list.
	/// </summary>
	bool ValidateFold () {
		bool _isGameOver=false;
		int _hasFoldedCount=0;
		foreach (PhotonPlayer _player in PhotonNetwork.playerList) {
			string _action=_player.customProperties["_CurrentAction"].ToString();
			if (_action == "FOLD") {
				_hasFoldedCount++;
			}
		}
		if (_hasFoldedCount == (PhotonNetwork.room.playerCount - 1)) {
			_isGameOver=true;
		}
        Debug.Log("ValidateFold() has determined that gameover="+_isGameOver);
		return _isGameOver;
	}

	/// <summary>
	/// True as soon as any player reports being in the cup.
	/// </summary>
	bool ValidateHole () {
		bool _isHoleOver=false;
		foreach (PhotonPlayer _player in PhotonNetwork.playerList) {
			bool _isInHole=Boolean.Parse(_player.customProperties["_IsInHole"].ToString());
			if (_isInHole == true) {
				_isHoleOver=true;
				break;
			}
		}
		return _isHoleOver;
	}

	/// <summary>
	/// Master only. It advances when every player's _PreviousPhase matches the room phase. A player
	/// still in BET is allowed during SWING. NEW needs enough players, and _override forces the
	/// advance. Transitions: NEW goes to ANTE after clearing winnings, ANTE goes to SWING after
	/// setting the pot and clearing the bet, BET goes to SWING, SWING goes to RESOLVE if someone is
	/// in the cup and otherwise to BET, RESOLVE advances the hole and goes to NEW, and INITIALIZE
	/// goes to NEW. WAIT never changes.
	/// </summary>
	public void ValidatePhaseServer (bool _override=false) {
        Debug.Log("ValidatePhaseServer() called. override="+_override.ToString());
		if (PhotonNetwork.isMasterClient) {
			bool _isPhaseIncomplete=true;
			foreach (PhotonPlayer _player in PhotonNetwork.playerList) {
				if (_player.customProperties["_PreviousPhase"].ToString() != _ServerPhase.ToString()) {	
					_isPhaseIncomplete=false;
					if (_player.customProperties["_CurrentPhase"].ToString() == "BET" && _ServerPhase == GameManager.GamePhase.SWING) {
						_isPhaseIncomplete=true;
					}
				}
			}
			if (_isPhaseIncomplete == true) {
				if (_ServerPhase == GameManager.GamePhase.NEW && PhotonNetwork.room.playerCount < _MinPlayersRequired) {
					Debug.Log ("MasterClient wants to start game, but not enough players present");
					_isPhaseIncomplete=false;
				}
			} 
			if (_override == true) {
				_isPhaseIncomplete=true;
			}
			if (_isPhaseIncomplete == true) { 
				Debug.Log ("MasterClient has detected that it is time to advance phase from "+_ServerPhase);
				GameManager.GamePhase _newServerPhase=_ServerPhase;
				if (_ServerPhase == GameManager.GamePhase.NEW) {
					PhotonManager.Instance.SetRoomWinnings(0,0,0,0);
					_newServerPhase=GameManager.GamePhase.ANTE;
				}
				else if (_ServerPhase == GameManager.GamePhase.ANTE) {
					_newServerPhase=GameManager.GamePhase.SWING;
					CalculateAnte();
					PhotonManager.Instance.UpdateCustomRoomBet(0);
				}
				else if (_ServerPhase == GameManager.GamePhase.BET) {
					_newServerPhase=GameManager.GamePhase.SWING;
				}
				else if (_ServerPhase == GameManager.GamePhase.SWING) {
					bool _isHoleOver=ValidateHole();
					if (_isHoleOver == true) {
						_newServerPhase=GameManager.GamePhase.RESOLVE;
					} 
					else {
						_newServerPhase=GameManager.GamePhase.BET;
					}
				}
				else if (_ServerPhase == GameManager.GamePhase.RESOLVE || _ServerPhase == GameManager.GamePhase.INITIALIZE) {
					if (_ServerPhase != GameManager.GamePhase.INITIALIZE) {
						AdvanceHole();
					}
					_newServerPhase=GameManager.GamePhase.NEW;
				}
				// The room property is written only when the phase actually changes.
				if (_newServerPhase != _ServerPhase) {
					Debug.Log ("MasterClient says new server phase should be "+_newServerPhase);
					PhotonManager.Instance.SetRoomProperty("_CurrentPhase", _newServerPhase.ToString());
				}
			}
		}
	}

	/// <summary>
	/// Sets only the local server phase and the pending flag. The room property is not written
	/// here.
	/// </summary>
	public void ValidatePhaseServerBetOver () {
		if (PhotonNetwork.isMasterClient) {
			Debug.Log ("ValidatePhaseServerBetOver() called");
			_ServerPhase = GameManager.GamePhase.SWING;
			_ServerPhaseChangePending=true;
		}
	}

	public void ValidatePhaseServerGameOver () {
		if (PhotonNetwork.isMasterClient) {
			Debug.Log ("ValidatePhaseServerGameOver() called");
			_ServerPhase = GameManager.GamePhase.RESOLVE;
			_ServerPhaseChangePending=true;
		}
	}

	/// <summary>
	/// Returns false outside a room or when the key is missing. bool.Parse throws on any text other
	/// than true or false.
	/// </summary>
	public bool PhotonRoomToBool (string _el) {
		bool _retval=false;
		if (PhotonNetwork.inRoom) {
			if (PhotonNetwork.room.customProperties.ContainsKey(_el)) {
				_retval=bool.Parse(PhotonNetwork.room.customProperties[_el].ToString());
			} 
			else {
				Debug.Log("PhotonToInt() element PhotonNetwork.room.customProperties["+_el+"] not found");
			}
		}
		return _retval;
	}
	
	/// <summary>
	/// Returns 0 outside a room or when the key is missing, which callers read as an empty seat, no
	/// dealer or no hole. int.Parse throws on text that is not an integer.
	/// </summary>
	public int PhotonRoomToInt (string _el) {
		int _retval=0;
		if (PhotonNetwork.inRoom) {
			if (PhotonNetwork.room.customProperties.ContainsKey(_el)) {
				_retval=int.Parse(PhotonNetwork.room.customProperties[_el].ToString());
			} 
			else {
				Debug.Log("PhotonToInt() element PhotonNetwork.room.customProperties["+_el+"] not found");
			}
		}
		return _retval;
	}

    /// <summary>
    /// Set by ReportHoleResolution and shown by ShareOnFacebook.
    /// </summary>
    private int _lastWinnings = 0;
}
