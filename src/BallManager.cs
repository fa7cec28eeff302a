/*
 * Moves the ball object on the course. ResetBall and BallSnapToPosition place it at once;
 * BallFlyToPosition moves it in an arc over _FlightTime seconds, using one coroutine at a time,
 * since any new snap or flight stops the running one. Targets come from GolfGame's last computed
 * landing, from the hole's tee or from a green marker in CourseManager. On arrival, BallLanded
 * reads GolfGame's on-green and in-hole flags and reports the landing either to SessionManager,
 * through Photon player properties, or to GameManager.
 */
using System.Collections;
using UnityEngine;

public class BallManager : MonoBehaviour
{
    /// <summary>
    /// Left unset, Awake falls back to this component's own object.
    /// </summary>
    public GameObject _BallHolder;
    public bool _IsHoleCamera;
    public bool _IsBallOnGreen;
    public float _FlightTime = 1.5f;
    /// <summary>
    /// Handle of the running flight; null when the ball is not flying.
    /// </summary>
    private Coroutine flight;

    void Awake()
    {
        if (_BallHolder == null)
        {
            _BallHolder = gameObject;
        }
    }

    /// <summary>Puts the ball on the current hole's tee.</summary>
    public void ResetBall()
    {
        // Loads the current hole when its "hole" entry is not there yet.
        if (!HoleManager.Instance._Hole.ContainsKey("hole"))
        {
            HoleManager.Instance.LoadHole(false);
        }
        BallSnapToPosition(HoleManager.Instance._Hole["hole"], 0, GolfGame.OUTCOME_TEE, 0, 0);
    }

    /// <summary>
    /// Puts the ball at once where a shot left it: shot 0 is the tee; onGreen 1 is the green marker
    /// "green-24-k" (k = 1..4 from the roll); otherwise the landing GolfGame worked out for the shot.
    /// </summary>
    public void BallSnapToPosition(int hole, int shot, int outcome, int roll, int onGreen)
    {
        StopFlight();
        CourseManager.HoleData data = CourseManager.Instance.GetHole(hole);
        Vector3 position = GolfGame.Instance._LandingPosition;
        // The tee wins for shot 0 or less, whatever onGreen says.
        if (shot <= 0)
        {
            position = data.tee;
        }
        else if (onGreen == 1)
        {
            // Rolls cycle through markers 1 to 4: roll 1 gives 1, roll 4 gives 4, roll 5 gives 1
            // and roll 6 gives 2; a roll of 0 or less counts as 1.
            int k = 1 + (Mathf.Max(roll, 1) - 1) % 4;
            position = CourseManager.Instance.GetMarker("H" + hole + "-PinFlag/GreenMarkers/Flag-" + k + "/green-24-" + k).position;
        }
        _BallHolder.transform.position = position;
        // The second argument is true only on the tee; the flags are read after GolfGame has
        // placed the ball.
        GolfGame.Instance.PlaceBall(position, shot <= 0);
        _IsBallOnGreen = GolfGame.Instance._IsOnGreen;
        _IsHoleCamera = GolfGame.Instance._IsInHole;
        Debug.Log("Ball snapped to hole " + hole + " shot " + shot + " (outcome " + outcome + ", roll " + roll + ") at " + position);
    }

    /// <summary>Flies the ball over _FlightTime seconds to where GolfGame's last shot lands (the shot named by the arguments).</summary>
    public void BallFlyToPosition(int hole, int shot, int outcome, int roll)
    {
        StopFlight();
        Vector3 target = shot <= 0 ? CourseManager.Instance.GetHole(hole).tee : GolfGame.Instance._LandingPosition;
        Debug.Log("Ball flies on hole " + hole + " shot " + shot + " (outcome " + outcome + ", roll " + roll + ") to " + target);
        flight = StartCoroutine(Fly(hole, target));
    }

    private void StopFlight()
    {
        if (flight != null)
        {
            StopCoroutine(flight);
            flight = null;
        }
    }

    private IEnumerator Fly(int hole, Vector3 target)
    {
        Vector3 start = _BallHolder.transform.position;
        float distance = CourseManager.FlatDistance(start, target);
        // A putt rolls along the green; other shots arc.
        float height = _IsBallOnGreen ? 0f : Mathf.Min(40f, distance * 0.15f);
        float elapsed = 0f;
        while (elapsed < _FlightTime)
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Clamp01(elapsed / _FlightTime);
            Vector3 position = Vector3.Lerp(start, target, t);
            // 4h·t·(1−t) is zero at both ends and equals the height at t = 0.5.
            position.y += 4f * height * t * (1f - t);
            _BallHolder.transform.position = position;
            yield return null;
        }
        _BallHolder.transform.position = target;
        // Cleared before BallLanded, so a flight that its callees start is not lost.
        flight = null;
        BallLanded(hole, target);
    }

    private void BallLanded(int hole, Vector3 position)
    {
        GolfGame golf = GolfGame.Instance;
        _IsBallOnGreen = golf._IsOnGreen;
        _IsHoleCamera = golf._IsInHole;
        string marker = CourseManager.Instance.GetNearestMarker(hole, position);
        Debug.Log("Ball landed: " + golf._CurrentPosition + ", " + golf._CurrentRemaining + " " + golf._CurrentMeasure + ", marker " + marker);

        if (SessionManager.Instance != null)
        {
            // Shows the green chance by default, replaced by "In the cup!" or the feet left when
            // the ball is on the green.
            string odds = "<color=#bcbcbc>Green Chance:  " + golf._GreenChance + " %</color>";
            if (golf._IsInHole)
            {
                odds = "In the cup!";
            }
            else if (golf._IsOnGreen)
            {
                odds = golf._CurrentRemaining + " Feet to Hole";
            }
            ExitGames.Client.Photon.Hashtable table = new ExitGames.Client.Photon.Hashtable();
            table.Add("BallPosition", position);
            table.Add("UIPosition", golf._CurrentPosition);
            table.Add("Odds", odds);
            // Player properties are shared with the room, so the other players see the ball and
            // its position.
            PhotonNetwork.player.SetCustomProperties(table);
            if (golf._IsInHole)
            {
                SessionManager.Instance.PlayerInHole();
            }
            SessionManager.Instance.SetCurrentMarker(marker);

            // READY is sent only after the position, odds and marker have been set.
            ExitGames.Client.Photon.Hashtable ready = new ExitGames.Client.Photon.Hashtable();
            ready.Add("Action", SessionManager.PlayerAction.READY);
            PhotonNetwork.player.SetCustomProperties(ready);

            if (golf._IsOnGreen)
            {
                SessionManager.Instance.CameraHole();
            }
        }
        else if (GameManager.Instance != null)
        {
            // On the table, the marker is recorded, the player's data is resent, and the table
            // moves on to waiting for the next swing.
            GameManager.Instance.SetCurrentMarker(marker);
            PhotonManager.Instance.UpdateCustomPlayer();
            GameManager.Instance.GotoSwingWait();
        }
    }
}
