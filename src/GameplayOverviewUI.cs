/*
 * Builds the pre-round hole overview and the ante-up button. The overview has labels for hole,
 * par, yardage, ante, shot and match limit, a tee and a flag marker, and one marker per connected
 * player on the hole's map image. UpdateOverview reads the game state, HoleManager, GolfGame and
 * the Photon room properties. It places each marker by mapping a normalized course position into
 * the rectangle spanned by the two map corner transforms. SetMode only switches the button between
 * the ante-up prompt and the waiting label.
 */
using UnityEngine;
using IxroNix;
using UnityEngine.UI;

public class GameplayOverviewUI : UIGenericPanel
{
    public enum Mode
    {
        IDLE,
        ANTE_UP
    }

    // Public   
    // ----------------------

    // Private
    // ----------------------
    private const string TEXT_ANTEUP = "ANTE UP AND PLAY";
    private const string TEXT_WAITING = "WAITING FOR PLAYERS";
    [SerializeField]
    private Button buttonAnteUp;
    [SerializeField]
    private Text buttonText;

    [SerializeField]
    private Text holeText;
    [SerializeField]
    private Text parText;
    [SerializeField]
    private Text yardageText;
    [SerializeField]
    private Text anteText;
    [SerializeField]
    private Text shotText;
    [SerializeField]
    private Text matchText;

    [SerializeField]
    private RectTransform teeMarkerTrans;
    [SerializeField]
    private RectTransform flagMarkerTrans;
    [SerializeField]
    private RectTransform mapRightCornerTrans;
    [SerializeField]
    private RectTransform mapLeftCornerTrans;
    /// <summary>
    /// These arrays are indexed by player slot. The loops below expect them and the player list to
    /// have the same length.
    /// </summary>
    [SerializeField]
    private RectTransform[] markerTransArray = new RectTransform[4];
    [SerializeField]
    private Image[] markerImageArray = new Image[4];
    [SerializeField]
    private RawImage mapRawImage;

    private void Awake()
    {
        buttonAnteUp.onClick.AddListener(() =>
        {
            if (!IsTweening)
            {
                SessionManager.Instance.OnUIAnteUpAndPlay();
            }
        });
    }
    public void SetMode(Mode m)
    {
        // Only ANTE_UP makes the button pressable; IDLE leaves it showing the waiting text.
        buttonAnteUp.interactable = m == Mode.ANTE_UP;
        buttonText.text = m == Mode.ANTE_UP ? TEXT_ANTEUP : TEXT_WAITING;
    }

    public void UpdateOverview(GameState gameState)
    {
        holeText.text = gameState.hole.ToString();
        // Empty par or yardage text from HoleManager falls back to 4 and 425.
        parText.text = string.Equals(HoleManager.Instance.parText, string.Empty) ? "4" : HoleManager.Instance.parText;
        yardageText.text = string.Equals(HoleManager.Instance.yardText, string.Empty) ? "425" : HoleManager.Instance.yardText;
        // The Ante and MaxBet room properties are cast to string, so they have to be stored as
        // strings.
        anteText.text = "$" + (string)PhotonNetwork.room.CustomProperties["Ante"];
        shotText.text = GolfGame.Instance._CurrentShot == 1 ? "Tee" : GolfGame.Instance._CurrentShot.ToString();
        matchText.text = (string)PhotonNetwork.room.CustomProperties["MaxBet"];
        SetMarkerPos(gameState);
        SetMarkerImages(gameState);
        SetOverviewImages(gameState.hole);
    }
    private void SetMarkerPos(GameState gameState)
    {
        // A disconnected player's marker is hidden; every other player's marker is shown and
        // moved.
        for (int i = 0; i < gameState.playerList.Length; i++)
        {
            if (gameState.playerList[i].inRound != SessionManager.PlayerState.DISCONNECTED)
            {
                SetMarkerPos(CourseManager.Instance.GetCourseNormPos(gameState.hole, gameState.playerList[i].ballPosition), i);
            }
            else
            {
                markerTransArray[i].gameObject.SetActive(false);
            }
        }
    }
    private void SetMarkerPos( Vector2 normalizedPosition, int player )
    {
        markerTransArray[player].gameObject.SetActive( true );
        Vector2 position = new Vector2(0, 0);
        // X runs from the left corner to the right, and Y from the right corner's Y to the left's.
        // Example: left (100,500), right (900,100) and normalized (0.5,0.25) give (500,200).
        // Mathf.Lerp clamps, so off-map positions pin to the edges.
        position.x = (Mathf.Lerp(mapLeftCornerTrans.position.x, mapRightCornerTrans.position.x, (normalizedPosition.x)));
        position.y = (Mathf.Lerp(mapRightCornerTrans.position.y, mapLeftCornerTrans.position.y, (normalizedPosition.y)));
        markerTransArray[player].position = position;
    }

    void SetOverviewImages(int hole)
    {
        Vector2 normalizedPosition = CourseManager.Instance.GetCourseTeeNormPos(hole);
        Vector2 position = new Vector2(0, 0);
        position.x = (Mathf.Lerp(mapLeftCornerTrans.position.x, mapRightCornerTrans.position.x, (normalizedPosition.x)));
        position.y = (Mathf.Lerp(mapRightCornerTrans.position.y, mapLeftCornerTrans.position.y, (normalizedPosition.y)));
        teeMarkerTrans.position = position;

        // The flag uses the course position stored under the key H<hole>-Overview-Hole and is
        // converted the same way as the player markers.
        normalizedPosition = CourseManager.Instance.GetCourseNormPos(hole, CourseManager.Instance.courseNormPosLis[("H" + hole + "-Overview-Hole")].position);
        position.x = (Mathf.Lerp(mapLeftCornerTrans.position.x, mapRightCornerTrans.position.x, (normalizedPosition.x)));
        position.y = (Mathf.Lerp(mapRightCornerTrans.position.y, mapLeftCornerTrans.position.y, (normalizedPosition.y)));
        flagMarkerTrans.position = position;

        // The map is reloaded from Resources when the current texture's name differs from this
        // path.
        if (mapRawImage.texture.name != ("OverviewMaps/" + ("Cam-H" + hole)))
        {
            mapRawImage.texture = Resources.Load<RenderTexture>("OverviewMaps/" + ("Cam-H" + hole));
        }

    }
    void SetMarkerImages(GameState gameState)
    {
        for (int i = 0; i < markerImageArray.Length; i++)
        {
            // Sprites are loaded only for connected players whose marker is empty or shows another
            // portrait, so repeated updates don't reload them.
            if (gameState.playerList[i].inRound != SessionManager.PlayerState.DISCONNECTED
                && (markerImageArray[i].sprite == null || markerImageArray[i].sprite.name != gameState.playerList[i].portraitName))
            {
                markerImageArray[i].sprite = Resources.Load<Sprite>("Markers/" + gameState.playerList[i].portraitName);
            }
        }
    }

}
