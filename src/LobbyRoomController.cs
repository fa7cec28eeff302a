using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// LobbyRoomController: controlls access to a lobbyRoom.  * room is used very lightly but it indicates the parent. * so roompanel buyin is the parent panel containing a text element for displaying the room's buyin amount
/// </summary>

public class LobbyRoomController : MonoBehaviour
{
    [SerializeField]
    private MovePanel _ButtonJoin;

    [SerializeField]
    private Text _BuyIn;

    [SerializeField]
    private Text _Creator;

    [SerializeField]
    private Text _MinMax;

    [SerializeField]
    private Text _Players;

    [SerializeField]
    private Text _Game;

    [HideInInspector]
    public GameObject _NoRooms;

    [HideInInspector]
    public GameObject _RoomsList;


    // Use this for initialization
    void Awake()
    {
        // Both lookups run once in Awake by object name, so the objects must be active when this
        // runs; if not found the fields stay null, and NoRoomsOn and NoRoomsOff then do nothing.
        _NoRooms = GameObject.Find("notify_no_rooms");
        _RoomsList = GameObject.Find("room_list");
    }

    public Text unavailableText;

    public void RoomNoVacancy(bool isFull)
    {
        // Hides the join button by deactivating it; the unavailable text shows "FULL" when isFull
        // is true and "WAIT" otherwise.
        _ButtonJoin.MoveOff();
        unavailableText.text = isFull ? "FULL" : "WAIT";
    }

    public void RoomVacancy()
    {
        _ButtonJoin.MoveOn();
    }

    public void ReportRoomBuyIn(string _str)
    {
        _BuyIn.text = _str;
    }

    public void ReportRoomCreator(string _str)
    {
        _Creator.text = _str;
    }

    public void ReportRoomMaxBet(string _str)
    {
        _MinMax.text = _str;
    }

    public void ReportRoomMode(string _str)
    {
        _Game.text = _str;
    }

    public void ReportRoomPlayers(int _current, int _max)
    {
        // Shows the player count as current over max, e.g. 3 and 4 give "3/4".
        _Players.text = _current.ToString() + "/" + _max.ToString();
    }

    public void NoRoomsOn()
    {
        if (_NoRooms != null)
        {
            // Needs a MovePanel on the no-rooms object, since GetComponent is dereferenced without
            // a check.
            _NoRooms.GetComponent<MovePanel>().MoveOn();
        }
    }

    public void NoRoomsOff()
    {
        if (_NoRooms != null)
        {
            _NoRooms.GetComponent<MovePanel>().MoveOff();
        }
    }
}
