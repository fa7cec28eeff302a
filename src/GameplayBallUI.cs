/*
 * Animates the ball for a shot. The panel slides in from the mirrored X position and out again.
 * StartSpinning pops the ball's scale while a coroutine rotates it until StopSpinning or Space
 * clears isSpinning. All tweens go into one shared group, so stopping the group ends the pop and
 * the speed-up together. A settle tween then runs and, when it completes, tells SessionManager to
 * swing the club. Awake must run before any slide, because both slides start from the anchored X
 * it records.
 */
using UnityEngine;
using System.Collections;
using IxroNix;

public class GameplayBallUI : UIGenericPanel 
{
    // Public    
    // ----------------------

    // Private
    // ----------------------
    [SerializeField]
    private Transform ballRoot;
    /// <summary>
    /// Created on the first start and reused; it holds the pop, the speed-up and the settle tweens.
    /// </summary>
    private TweenTGGroup spinGroup;
    private bool isSpinning;
    /// <summary>
    /// Set by the turn's first start, so a later start (Space or the button) spins and swings no
    /// second time; cleared when the panel tweens in again.
    /// </summary>
    private bool spun;
    private float defaultPositionX;
    private RectTransform localTransform;

    private void Awake()
    {
        localTransform = GetComponent<RectTransform>();
        // Example: an anchored X of 300 makes both slides run between -300 and 300.
        defaultPositionX = TweenTG.GetValue<Axis2, RectTransformVector2, float>(localTransform, RectTransformVector2.AnchoredPosition, Axis2.X);
    }
    protected override IEnumerator TweenInPanel()
    {
        yield return new WaitForTween(
                TweenTG.Tween<Axis2, RectTransformVector2>(
                    localTransform,
                    RectTransformVector2.AnchoredPosition, 
                    Axis2.X,
                    defaultPositionX * -1.0f,
                    defaultPositionX,
                    0.35f,
                    Easing.Mode.BOUNCE_OUT)
                );
    }
    protected override IEnumerator TweenOutPanel()
    {
        yield return new WaitForTween(
                TweenTG.Tween<Axis2, RectTransformVector2>(
                    localTransform,
                    RectTransformVector2.AnchoredPosition,
                    Axis2.X,
                    defaultPositionX,  
                    defaultPositionX * -1.0f,
                    0.35f,
                    Easing.Mode.BACK_IN)
                );
    }
    
    protected override void OnTweenInBegin()
    {
        base.OnTweenInBegin();
        spun = false;
    }

    /// <summary>
    /// Scale-up to 1.2 then back to 1 runs alongside the spin; the ball spins once a turn.
    /// </summary>
    public void StartSpinning()
    {
        if (spun)
        {
            return;
        }
        spun = true;
        if (spinGroup == null)
        {
            spinGroup = new TweenTGGroup();
        }

        spinGroup.Add(TweenTG.Tween<TransformVector3>(
            ballRoot,
            TransformVector3.Scale,
            Vector3.one,
            Vector3.one * 1.2f,
            0.15f,
            Easing.Mode.BACK_IN,
            () =>
            {
                spinGroup.Add(TweenTG.TweenTo<TransformVector3>(
                    ballRoot,
                    TransformVector3.Scale,
                    Vector3.one,
                    0.35f,
                    Easing.Mode.CIRC_IN
                    ));
            }
            ));

        isSpinning = true;
        StartCoroutine(DoSpinning());
    }

    public void StopSpinning()
    {
        isSpinning = false;
    }

    IEnumerator DoSpinning()
    {
        // This is read as degrees per second. It climbs from 0 toward 1080 over 0.75 s on an
        // EXPO_OUT curve and keeps the last value the tween wrote. A long spin therefore turns at
        // about 1080° per second, or 18° a frame at 60 fps.
        float deltaDegrees = 0.0f;
        spinGroup.Add(TweenTGManager.Instance.StartTween(0.75f, (f) => {
            deltaDegrees = EasingUtility.Interpolate(
                    0.0f,
                    1080.0f,
                    f,
                    Easing.Mode.EXPO_OUT);
        }));
        while (isSpinning)
        {
            ballRoot.Rotate(Vector3.right, deltaDegrees * Time.deltaTime);
            yield return null;
        }
        // Whatever is left of the pop stops here, so it can't keep scaling the ball against the
        // settle tween.
        spinGroup.Stop();
        // The ball snaps to 0.65 scale and grows back to 1 over 0.35 s; the swing is requested
        // only once that finishes.
        spinGroup.Add(TweenTG.Tween<TransformVector3>(
            ballRoot,
            TransformVector3.Scale,
            Vector3.one * 0.65f,
            Vector3.one,
            0.35f,
            Easing.Mode.CIRC_IN,
            () =>
            {
                SessionManager.Instance.OnUISwingClub();
            }
            ));
    }
    /// <summary>
    /// The Space key is a keyboard shortcut for the same start/stop; StartSpinning keeps it to one
    /// spin a turn.
    /// </summary>
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Space))
        {
            // isSpinning is checked first, so the same key stops a running spin, while the guard
            // in StartSpinning ignores any later start in the turn.
            if(isSpinning)
            {
                StopSpinning();
            }
            else
            {
                StartSpinning();
            }
        }
    }
}
