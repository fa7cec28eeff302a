using UnityEngine;
using System.Collections;

/// <summary>
/// ManipulateBall is the control for the Sounding ball in the hole scene. Allows the user to spin the ball with a touch and drag action.  
/// The Ball is the Trigger for the GolferManager.  When the ball stops moving the golfer swings and the ball's rotation is reset.
/// axis clamp restricts the rotation of the ball in the allowed axis. 
/// </summary>
public class ManipulateBall : MonoBehaviour
{
    public bool _AllowDragging = false;
    public bool _IsDragging = false;
    private bool _IsReportStop = false;
    public bool _ClampAxisX, _ClampAxisY;
    public float _RotSpeed = 10, _LerpSpeed = 1;
    public Vector3 _Speed = new Vector3(), _SpeedAvg = new Vector3();
    private Quaternion _DefaultRotation;

    // Use this for initialization
    void Start()
    {
        _DefaultRotation = transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        if (_AllowDragging)
        {
            if (Input.GetMouseButton(0) && _IsDragging)
            {
                _Speed = new Vector3(-Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"), 0);
                // Smooths the drag velocity toward the latest mouse delta, weighted by 5 times the
                // frame time, so a release uses recent motion rather than one frame's jitter.
                _SpeedAvg = Vector3.Lerp(_SpeedAvg, _Speed, Time.deltaTime * 5.0f);
                // Arms the stop report so a swing fires only after a real drag, not while the ball
                // is idle.
                _IsReportStop = true;
            }
            else
            {
                if (_IsDragging)
                {
                    // On release the ball keeps spinning at the smoothed drag speed.
                    _Speed = _SpeedAvg;
                    _IsDragging = false;

                }
                float t = Time.deltaTime * _LerpSpeed;
                // Eases speed toward zero each frame; a larger _LerpSpeed stops the ball sooner.
                _Speed = Vector3.Lerp(_Speed, Vector3.zero, t);

                // Once both axes fall to 0.01 or below, the swing fires exactly once per drag
                // because the flag is cleared first.
                if (_IsReportStop && Mathf.Abs(_Speed.x) <= 0.01f && Mathf.Abs(_Speed.y) <= 0.01f)
                {
                    _IsReportStop = false;
                    StopMoving();
                    TriggerSwing();

                    // Restores the starting rotation three seconds after the swing.
                    StartCoroutine("ResetTimer");
                }

            }
            // Clamping Y blocks spin about the world up axis, driven by horizontal drag; clamping
            // X blocks spin about the world right axis, driven by vertical drag.
            if (!_ClampAxisY)
            {
                transform.Rotate(Vector3.up * _Speed.x * _RotSpeed, Space.World);
            }
            if (!_ClampAxisX)
            {
                transform.Rotate(Vector3.right * _Speed.y * _RotSpeed, Space.World);
            }

        }

    }

    public void AllowManipulate()
    {
        _AllowDragging = true;
    }

    public void DenyManipulate()
    {
        _AllowDragging = false;
    }

    void OnMouseDown()
    {
        if (_AllowDragging)
        {
            // Zeroes leftover spin so a new drag starts from rest.
            _IsDragging = true;
            StopMoving();
        }
    }

    IEnumerator ResetTimer()
    {
        yield return new WaitForSeconds(3);
        ResetRotation();
    }

    void ResetRotation()
    {
        transform.rotation = _DefaultRotation;
    }

    void StopMoving()
    {
        _Speed = Vector3.zero;
        _SpeedAvg = Vector3.zero;
    }

    void TriggerSwing()
    {
        Debug.Log("ball done moving! so trigger golfer to swing");
        StopMoving();
        GameManager.Instance.SwingClub();
    }
}
