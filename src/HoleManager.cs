using System.Collections.Generic;
using UnityEngine;

public class HoleManager : MonoBehaviour
{
    public Dictionary<string, int> _Hole = new Dictionary<string, int>();
    public CourseManager.HoleData _HoleData;
    public string parText = string.Empty;
    public string yardText = string.Empty;

    private static HoleManager instance;

    public static HoleManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<HoleManager>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        // In a session the next hole starts (par, yards, shot "Tee") as soon as the room moves on to it.
        SessionManager session = SessionManager.Instance;
        if (session != null && session.GetGamestate().hole >= 1
            && (!_Hole.ContainsKey("hole") || _Hole["hole"] != session.GetGamestate().hole))
        {
            if (GolfGame.Instance != null)
            {
                GolfGame.Instance.NewHole();
            }
            else
            {
                LoadHole(false);
            }
            if (SessionUI.InstanceExists())
            {
                SessionUI.Instance.UpdateUI(session.GetGamestate());
            }
        }
    }

    /// <summary>
    /// Loads the current hole. With tableHole the older table's GameManager._CurrentHole is taken directly;
    /// otherwise the session's hole when a SessionManager exists, else the table's hole when a GameManager
    /// exists, else the room's "CurrentHole".
    /// </summary>
    public void LoadHole(bool tableHole)
    {
        int hole = 0;
        if (tableHole && GameManager.Instance != null)
        {
            hole = GameManager.Instance._CurrentHole;
        }
        else if (SessionManager.Instance != null)
        {
            hole = SessionManager.Instance.GetGamestate().hole;
        }
        else if (GameManager.Instance != null)
        {
            hole = GameManager.Instance._CurrentHole;
        }
        if (hole < 1)
        {
            hole = Mathf.Max(1, PhotonManager.Instance.RoomInt("CurrentHole"));
        }

        _HoleData = CourseManager.Instance.GetHole(hole);
        _Hole["hole"] = hole;
        int ante = PhotonManager.Instance.RoomInt("Ante");
        _Hole["ante"] = ante;
        parText = _HoleData != null ? _HoleData.par.ToString() : string.Empty;
        yardText = _HoleData != null ? _HoleData.yards.ToString() : string.Empty;
        Debug.Log("LoadHole: hole " + hole + ", par " + parText + ", " + yardText + " yards, ante " + ante);
    }
}
