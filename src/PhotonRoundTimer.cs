using UnityEngine;

/// <summary>
/// Times a player's round on the shared Photon clock; a running round that lasts _RoundSeconds tells GameManager it timed out.
/// </summary>
public class PhotonRoundTimer : MonoBehaviour
{
    public float _RoundSeconds = 20f;
    double _StartTime;
    bool _IsRunning;
    bool _HasTimedOut;

    static PhotonRoundTimer instance;

    public static PhotonRoundTimer Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<PhotonRoundTimer>();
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
        if (_IsRunning && !_HasTimedOut && PhotonNetwork.time - _StartTime >= _RoundSeconds)
        {
            _HasTimedOut = true;
            Debug.Log("Round timed out after " + _RoundSeconds + " seconds");
            if (GameManager.Instance != null)
            {
                GameManager.Instance.TimeOut();
            }
        }
    }

    public void StartRoundNow()
    {
        _StartTime = PhotonNetwork.time;
        _IsRunning = true;
        _HasTimedOut = false;
    }

    /// <summary>The seconds since the round started (0 when none is running); the round stops.</summary>
    public double StopRoundNow()
    {
        double elapsed = _IsRunning ? PhotonNetwork.time - _StartTime : 0;
        _IsRunning = false;
        return elapsed;
    }

    public void ResetElapsedTime()
    {
        _StartTime = PhotonNetwork.time;
        _HasTimedOut = false;
    }
}
