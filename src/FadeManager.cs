/*
 * Drives a full-screen fade by moving one alpha value between 1 (covered) and 0 (clear) and
 * pushing it every frame to a canvas group and, if set, a plane renderer's material. Callers start
 * a fade with one of the FadeIn or FadeOut overloads. LateUpdate then steps the alpha with
 * GameTime.deltaTime, holds it at the target for a few frames, ends the state and runs any stored
 * callback. Spinner and bubble objects are shown or hidden around these transitions, and a static
 * Instance points at the first manager to wake.
 */
using UnityEngine;

public class FadeManager : MonoBehaviour
{
    public enum FadeState
    {
        None,
        FadeIn,
        FadeOut
    }

    [SerializeField]
    [Tooltip("Default speed for fade transition")]
    private float m_fadeSpeed = 1.0f;

    [SerializeField]
    [Tooltip("Fade canvas")]
    private CanvasGroup m_canvasGroup;

    [Tooltip("Fade plane")]
    [SerializeField]
    private Renderer m_fadePlane;

    [SerializeField]
    private GameObject m_spinner;

    [SerializeField]
    private GameObject m_bubbles;

    /// <summary>
    /// Set to None once a fade has completed; FinishedFading tests for it.
    /// </summary>
    private FadeState m_state;
    /// <summary>
    /// A value of 0 or below in either override means use the default: m_fadeSpeed for speed, and 0
    /// or 1 for the target.
    /// </summary>
    private float m_fadeSpeedOverride;
    private float m_fadeTargetOverride;
    /// <summary>
    /// Frames to spend at the target after reaching it before the fade ends; every start sets it to
    /// 4, so the callback fires on the fourth frame at the target.
    /// </summary>
    private int m_waitFrameUpdate;

    public static FadeManager Instance = null;

    /// <summary>
    /// Starts at 1, so the screen begins covered.
    /// </summary>
    private float m_alpha = 1f;

    [HideInInspector]
    public bool m_forceLoadingScreen = false;

    private Material m_material;

    private bool m_showSpinner;


    /// <summary>
    /// Run once when the current fade completes, then cleared.
    /// </summary>
    private System.Action m_callback;

    public void ShowSpinner()
    {
        if ( m_spinner )
        {
            m_spinner.SetActive( true );
            m_showSpinner = true;
        }
    }

    public void ShowBubbles()
    {
        if ( m_bubbles )
        {
            m_bubbles.SetActive( true );
        }
    }
    
	public float GetFadeAlpha()
    {
        return m_alpha;
    }
    
    public FadeState GetFadeState()
    {
        return m_state;
    }

    private void Awake()
    {
        // The first manager to wake becomes Instance; later ones keep running but are not
        // reachable through it.
        if (!Instance)
        {
            Instance = this;
        }

        m_spinner.SetActive( false );
        m_bubbles.SetActive( false );
    }

    private void Start()
    {
        // Only black is fade-in on initial display.
        m_alpha = 1f;

        if ( m_fadePlane )
        {
            // Works on a new material built from the plane's material and assigned back, so
            // LateUpdate can change its colour alpha.
            m_material = new Material( m_fadePlane.material );
            m_fadePlane.material = m_material;
        }
    }

    public void SetCamera(ref Camera cam)
    {
        // Looks up the Canvas on the canvas group's object and points its world camera at cam.
        m_canvasGroup.GetComponent<Canvas>().worldCamera = cam;
    }


    public void FadeIn()
    {
        // Restarts the countdown and clears both overrides, so the fade runs at m_fadeSpeed down
        // to 0; any callback already stored is kept.
        m_waitFrameUpdate  = 4;
        m_state = FadeState.FadeIn;
        m_fadeSpeedOverride = 0f;
        m_fadeTargetOverride = 0f;

        // Forced fadeing does not disable the spinner.
        if ( false == m_forceLoadingScreen )
        {
            m_spinner.SetActive( false );
            m_bubbles.SetActive( false );
        }

    }

    public void FadeIn( float fadeSpeed, System.Action callback = null )
    {
        m_callback = callback;
        // An ongoing fade-in is not restarted, so its alpha and frame countdown carry on and only
        // the speed and callback change.
        if ( m_state != FadeState.FadeIn )
        {
            FadeIn();
        }
        m_fadeSpeedOverride = fadeSpeed;
        m_fadeTargetOverride = 0f;
    }

    public void FadeInToTargetAlpha( float targetAlpha )
    {
        // Only sets the target; FadeIn and FadeIn(float) clear it, so call this after them.
        m_fadeTargetOverride = targetAlpha;
    }

    public void FadeOut()
    {
        FadeOut( false );
    }

    public void FadeOut(bool showSpinner)
    {
        // Does not touch m_callback, so a callback stored by an earlier call still fires when this
        // fade ends.
        m_waitFrameUpdate = 4;
        m_state = FadeState.FadeOut;
        m_fadeSpeedOverride = 0f;
        m_fadeTargetOverride = 0f;
        m_showSpinner = showSpinner;
    }

    public void FadeOut( bool showSpinner, float fadeSpeed, System.Action callback )
    {
        m_callback = callback;
        // Unlike FadeOut(float), this always restarts the countdown, even during a fade-out.
        m_waitFrameUpdate = 4;
        m_state = FadeState.FadeOut;
        m_fadeSpeedOverride = fadeSpeed;
        m_fadeTargetOverride = 0f;
        m_showSpinner = showSpinner;
    }

    public void FadeOut( float fadeSpeed )
    {
        // FadeOut() runs only when not already fading out, and in that case it also resets
        // m_showSpinner to false.
        if ( m_state != FadeState.FadeOut )
        {
            FadeOut();
        }
        m_fadeSpeedOverride = fadeSpeed;
        m_fadeTargetOverride = 0f;
    }

    public void FadeOutFromStartAlpha( float alpha )
    {
        FadeOut();
        // FadeOut leaves alpha untouched, so the given value becomes the start point and rises
        // from there to 1.
        m_alpha = alpha;
    }

    public void FadeOutToTargetAlpha( float targetAlpha )
    {
        FadeOut();
        // FadeOut clears the target override, so it must be set afterwards to take effect.
        m_fadeTargetOverride = targetAlpha;
    }

    public bool FinishedFading()
    {
        return m_state == FadeState.None;
    }

    private void LateUpdate()
    {
        // The alpha applied here is the value from the previous frame's step, since the step below
        // runs after it.
        m_canvasGroup.alpha = m_alpha;

        if ( m_fadePlane  )
        {
            Color fadeColour = m_material.color;
            fadeColour.a = m_alpha;
            m_material.color = fadeColour;
            m_fadePlane.material = m_material;

            // Turned off at alpha 0 so a clear plane is not drawn.
            m_fadePlane.enabled = m_alpha > 0f;
        }

        if ( m_state != FadeState.None )
        {
            switch ( m_state )
            {
                case FadeState.FadeIn:
                {
                    // speed is the number of seconds for a full 0-to-1 sweep: with speed 2 and a
                    // 0.016 s frame, alpha drops 0.008 per frame, about 125 frames from 1 to 0.
                    // GameTime.deltaTime is 0 while paused, so the fade holds.
                    float speed = m_fadeSpeedOverride > 0f ? m_fadeSpeedOverride : m_fadeSpeed;
                    m_alpha -= GameTime.deltaTime / speed;

                    // After clamping, alpha stays at the target, so this branch keeps counting
                    // down on later frames even when deltaTime is 0.
                    if ( m_alpha <= ( m_fadeTargetOverride > 0f ? m_fadeTargetOverride : 0f ) )
                    {
                        m_alpha = m_fadeTargetOverride > 0f ? m_fadeTargetOverride : 0f;
                        m_waitFrameUpdate--;
                    }

                    // The callback is cleared before it runs, so a callback that starts another
                    // fade with a new callback keeps that one.
                    if ( m_waitFrameUpdate <= 0 )
                    {
                        m_state = FadeState.None;

                        // A forced loading screen keeps the spinner and bubbles through the fade
                        // and hides them only here.
                        if ( m_forceLoadingScreen )
                        {
                            m_forceLoadingScreen = false;
                            m_spinner.SetActive( false );
                            m_bubbles.SetActive( false );
                        }

                        if ( m_callback != null )
                        {
                            System.Action callback = m_callback;
                            m_callback = null;
                            callback();
                        }
                    }
                }
                break;
                case FadeState.FadeOut:        
                {
                    float speed = m_fadeSpeedOverride > 0f ? m_fadeSpeedOverride : m_fadeSpeed;
                    m_alpha += GameTime.deltaTime / speed;

                    // A target override of 0 cannot be used for a fade-out; it falls back to 1.
                    if ( m_alpha >= ( m_fadeTargetOverride > 0f ? m_fadeTargetOverride : 1f ) )
                    {
                        m_alpha = m_fadeTargetOverride > 0f ? m_fadeTargetOverride : 1f;
                        m_waitFrameUpdate--;
                    }

                    if ( m_waitFrameUpdate <= 0 )
                    {
                        m_state = FadeState.None;
                        // m_showSpinner comes from the FadeOut call or from ShowSpinner.
                        if ( m_spinner && m_showSpinner )
                        {
                            m_spinner.SetActive( true );
                        }

                        if ( m_callback != null )
                        {
                            System.Action callback = m_callback;
                            m_callback = null;
                            callback();
                        }
                    }
                }
                break;
            }
        }
    }
}
