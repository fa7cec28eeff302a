/*
 * Shows and hides a panel in one of two ways: MoveOn and MoveOff only toggle whether the object is
 * active, while the other methods place it at stored "on" and "off" local positions. SetOn and
 * SetOff record the panel's current position as those targets. Reset restores the default targets.
 * The position can then be set instantly or tweened with iTween.
 */
using UnityEngine;
using System.Collections;

public class MovePanel : MonoBehaviour
{
    public float _OnX;
    public float _OnY;
    public float _OffX = 10000f;
    public float _OffY;

    private Vector2 scale;

    void Start()
    {
        // The scale is computed once here, so a later change in screen size does not update it.
        scale = ScreenScale();
    }
    Vector2 ScreenScale()
    {
        // A CanvasScaler must exist in the scene. With a 1920x1080 screen and a 960x540 reference
        // resolution the result is (2, 2); the float reference values keep the division from
        // truncating.
        UnityEngine.UI.CanvasScaler _CanvasScaler = FindObjectOfType<UnityEngine.UI.CanvasScaler>();
        return new Vector2(Screen.width / _CanvasScaler.referenceResolution.x, Screen.height / _CanvasScaler.referenceResolution.y);
    }
    public void MoveOff()
    {
        // Only the active state changes; the stored positions and the transform stay as they are.
        gameObject.SetActive(false);
    }

    public void MoveOn()
    {
        gameObject.SetActive(true);
    }

    //These are designer facing Methods

    public void MoveOffEditor()
    {
        gameObject.SetActive(false);
        // Keeps the current z so that only x and y move.
        transform.localPosition = new Vector3(_OffX,
                                              _OffY,
                                              transform.localPosition.z);
    }

    public void MoveOnEditor()
    {
        gameObject.SetActive(true);
        transform.localPosition = new Vector3(_OnX,
                                              _OnY,
                                              transform.localPosition.z);
    }
    //ENDS designer methods.

    public void Reset()
    {
        // Unity calls Reset when the component is added or reset in the Inspector; these values
        // match the field defaults.
        _OnX = 0;
        _OnY = 0;
        _OffX = 10000;
        _OffY = 0;
    }

    public void SetOn()
    {
        // Records wherever the panel currently sits as the "on" target.
        _OnX = gameObject.transform.localPosition.x;
        _OnY = gameObject.transform.localPosition.y;
    }

    public void SetOff()
    {
        _OffX = gameObject.transform.localPosition.x;
        _OffY = gameObject.transform.localPosition.y;
    }


    public void SnapOff()
    {
        // Jumps straight to the off position without changing the active state.
        transform.localPosition = new Vector3(_OffX,
                                              _OffY,
                                              transform.localPosition.z);
    }

    public void TweenOff()
    {
        Vector3 offTarget = new Vector3(_OffX,
                                              _OffY,
                                              transform.localPosition.z);

        // Both tweens use the name "ballroll", a 2 second easeOutQuad and local space.
        Hashtable move = new Hashtable();
        move.Add("name", "ballroll");
        move.Add("position", offTarget);
        move.Add("easetype", "easeOutQuad");
        move.Add("time", 2.0f);
        move.Add("islocal", true);

        iTween.MoveTo(gameObject, move);
    }

    public void TweenOn()
    {

        Vector3 onTarget = new Vector3(_OnX,
                                              _OnY,
                                              transform.localPosition.z);
        Hashtable move = new Hashtable();
        move.Add("name", "ballroll");
        move.Add("position", onTarget);
        move.Add("easetype", "easeOutQuad");
        move.Add("time", 2.0f);
        move.Add("islocal", true);

        iTween.MoveTo(gameObject, move);
    }



}
