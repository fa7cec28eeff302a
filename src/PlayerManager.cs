using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The local player: name and marker from prefs, the bank (through WalletManager) and the play counts,
/// which are sent to PlayFab user data.
/// </summary>
public class PlayerManager : SingletonBehaviour<PlayerManager>
{
    public const string DefaultName = "Guest";
    public const string DefaultMarker = "Marker_Default";

    public static string defaultZipcode;

    public string _Name;
    public string _Marker;
    public int _BallsHit;
    public float _SwingSeconds;
    public int _HolesWon;
    public int _HolesFinished;

    protected override void Init()
    {
        LoadPlayer();
    }

    public void LoadPlayer()
    {
        _Name = PlayerPrefs.GetString("_PlayerName", DefaultName);
        _Marker = PlayerPrefs.GetString("_PlayerMarker", DefaultMarker);
        Debug.Log("Player " + _Name + " (" + _Marker + ") loaded");
    }

    /// <summary>Changes the bank by delta (negative to pay): the wallet changes at once and PlayFab is told.</summary>
    public void AdjustBank(int delta)
    {
        WalletManager.Instance.AdjustBalance(delta);
        Debug.Log(_Name + " bank " + (delta >= 0 ? "+" : "") + delta + " = " + WalletManager.Instance.GetCreditsBalance());
    }

    /// <summary>Counts a swing; elapsed is the time the player took to swing, in seconds.</summary>
    public void IncrementBallsHit(double elapsed)
    {
        _BallsHit++;
        _SwingSeconds += (float)elapsed;
        SendStats("ballsHit", _BallsHit.ToString(), "swingSeconds", _SwingSeconds.ToString("0.###", CultureInfo.InvariantCulture));
    }

    public void IncrementHolesWon()
    {
        _HolesWon++;
        SendStats("holesWon", _HolesWon.ToString());
    }

    public void IncrementHolesFinished()
    {
        _HolesFinished++;
        SendStats("holesFinished", _HolesFinished.ToString());
    }

    void SendStats(params string[] keysAndValues)
    {
        Dictionary<string, string> data = new Dictionary<string, string>();
        for (int i = 0; i < keysAndValues.Length; i += 2)
        {
            data.Add(keysAndValues[i], keysAndValues[i + 1]);
        }
        Debug.Log(_Name + " stats: " + string.Join(", ", data));
        if (PlayFabManager.Instance != null)
        {
            PlayFabManager.Instance.UpdateUserdata(data, null, null, true);
        }
    }
}
