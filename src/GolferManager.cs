/*
 * Moves the golfer beside the ball, picks a stance from the shot number and the distance to the
 * pin, and runs a timed swing coroutine. When the swing ends, SessionManager moves the camera, or
 * GameManager if there is no SessionManager. The pin comes from HoleManager's current hole, which
 * is loaded on demand.
 */
using System.Collections;
using UnityEngine;

public class GolferManager : MonoBehaviour
{
    public string _Stance = "drive";
    public bool _IsSwinging;
    // The golfer addresses the ball from one yard to its side.
    public float _AddressDistance = 1f;
    private Coroutine swing;

    /// <summary>Swings at the ball; when the club meets it the camera follows the shot (MoveCamera).</summary>
    public void PlaySwing()
    {
        BallManager ball = FindObjectOfType<BallManager>();
        // A golfer more than 0.01 yards off the address spot is first moved there and given a
        // stance.
        if (ball != null && CourseManager.FlatDistance(transform.position, AddressPosition(ball)) > 0.01f)
        {
            SnapToBall(GolfGame.Instance._CurrentShot - 1);
        }
        // A swing still running is stopped, so only one swing, and one camera move, is pending at
        // a time.
        if (swing != null)
        {
            StopCoroutine(swing);
        }
        swing = StartCoroutine(Swing(SwingTime()));
    }

    private float SwingTime()
    {
        switch (_Stance)
        {
            case "putt":
                return 0.6f;
            case "chip":
                return 0.8f;
            default:
                return 1f;
        }
    }

    private IEnumerator Swing(float swingTime)
    {
        _IsSwinging = true;
        Debug.Log("Golfer swings (" + _Stance + ")");
        // Putts take 0.6 seconds, chips 0.8 and other stances 1 before the camera moves.
        yield return new WaitForSeconds(swingTime);
        _IsSwinging = false;
        swing = null;
        if (SessionManager.Instance != null)
        {
            SessionManager.Instance.MoveCamera();
        }
        else if (GameManager.Instance != null)
        {
            GameManager.Instance.MoveCamera();
        }
    }

    /// <summary>Puts the golfer at the ball and picks the stance for the shot: the tee shot drives, the green putts, near the green chips.</summary>
    public void SnapToBall(int shot)
    {
        BallManager ball = FindObjectOfType<BallManager>();
        transform.position = AddressPosition(ball);
        float distance = CourseManager.FlatDistance(ball._BallHolder.transform.position, PinPosition());
        // The checks run in order: within 20 yards it putts even on shot 1. Otherwise the first
        // shot drives, 50 yards or nearer chips, and farther plays an iron.
        if (distance <= GolfGame.GreenRadius)
        {
            StanceForPutt();
        }
        else if (shot <= 1)
        {
            _Stance = "drive";
        }
        else if (distance <= 50f)
        {
            StanceForChip();
        }
        else
        {
            _Stance = "iron";
        }
        Debug.Log("Golfer at the ball for shot " + shot + " (" + _Stance + ")");
    }

    public void StanceForChip()
    {
        _Stance = "chip";
    }

    public void StanceForPutt()
    {
        _Stance = "putt";
    }

    private Vector3 AddressPosition(BallManager ball)
    {
        Vector3 ballPosition = ball._BallHolder.transform.position;
        Vector3 toPin = CourseManager.FlatDirection(ballPosition, PinPosition());
        // The golfer stands _AddressDistance from the ball, at the ball-to-pin direction turned a
        // quarter in the ground plane; with the pin along +z, the golfer is on the -x side.
        return ballPosition + new Vector3(-toPin.z, 0f, toPin.x) * _AddressDistance;
    }

    private Vector3 PinPosition()
    {
        if (!HoleManager.Instance._Hole.ContainsKey("hole"))
        {
            HoleManager.Instance.LoadHole(false);
        }
        return HoleManager.Instance._HoleData.pin;
    }
}
