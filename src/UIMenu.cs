/*
 * Base class for gaze- or pointer-driven menus. Each frame, Update casts a ray from the main
 * camera or the Daydream reticle against the interactable layer and reports hits and misses to the
 * subclass, which may start m_gazeTimeout. The base class selects when that countdown ends or when
 * the controller is clicked. Show enables the canvas and fades in. Hide fades out and only then
 * disables the component and canvas. Subclasses hook into each step through the empty virtual
 * methods.
 */
using UnityEngine;





[RequireComponent(typeof(CanvasGroupFader))]
public abstract class UIMenu : MonoBehaviour
{
    [SerializeField]
    private Canvas m_canvas;
    [SerializeField]
    private CanvasGroupFader m_fader;

    private DataRef<DaydreamControllerManager> m_daydreamController = new DataRef<DaydreamControllerManager>();
    private bool m_canSelect;

    private float m_fadeInDuration = 1f;
    private float m_fadeOutDuration = 1f;

    private int m_uiHitLayer;

    private RaycastHit m_hit;
    private Transform m_rayTransform;
    private Vector3 m_rayForward;

    /// <summary>
    /// Seconds left before gaze selection, where -1 means no countdown. Subclasses start it, and
    /// Update counts it down and clears it.
    /// </summary>
    protected float m_gazeTimeout = -1f;






    protected abstract void OnSelected();

    protected abstract void RaycastSuccessful(Collider coll);
    protected abstract void RaycastFailed();




    protected void Awake()
    {
        m_uiHitLayer = LayerMask.GetMask(new string[] 
        {
            OBROFENFrontEndManager.InteractableLayerName
        });
    }




    protected void Update()
    {
        m_canSelect = false;
        m_rayTransform = null;

        if (Features.HasFeature(Features.Feature.MenuGazeHighlight))
        {
            m_canSelect = (Camera.main != null);

            if (m_canSelect)
            {
                m_rayTransform = Camera.main.transform;
                m_rayForward = m_rayTransform.forward;
            }
        }

        // If both highlight features are on, the pointer check runs last and its result replaces
        // the gaze result.
        if (Features.HasFeature(Features.Feature.MenuPointerHighlight))
        {
            m_canSelect = (m_daydreamController.IsValid && (m_daydreamController.Data != null));

            if (m_canSelect)
            {
                m_rayTransform = m_daydreamController.Data.reticleTransform;
                m_rayForward = m_rayTransform.forward;
            }
        }

        if (m_canSelect)
        {
            var ray = new Ray(m_rayTransform.position, m_rayForward);

            if (Physics.Raycast(ray, out m_hit, 100f, m_uiHitLayer))
            {
                RaycastSuccessful(m_hit.collider);
            }
            else
            {
                // A miss cancels the gaze countdown and returns early, so no selection happens on
                // a frame with nothing under the ray.
                m_gazeTimeout = -1f;

                RaycastFailed();
                return;
            }
        }

        // With no ray source this frame, the countdown still runs and a click can still select.
        if (m_gazeTimeout > 0f)
        {
            m_gazeTimeout -= GameTime.deltaTime;
        }

        // A countdown that has just run out selects once; -1 ("nothing targeted", or already
        // selected) does not, until the ray moves to another button and restarts the countdown.
        if (Features.HasFeature(Features.Feature.MenuGazeTimeoutSelect) && (m_gazeTimeout <= 0f) && (m_gazeTimeout > -1f))
        {
            m_gazeTimeout = -1f;
            OnSelected();
        }
        else if (Features.HasFeature(Features.Feature.MenuPointerClickSelect) && GvrController.ClickButtonDown)
        {
            OnSelected();
        }
    }






    private void OnShowCompleted()
    {
        OnShowCompletedInternal();
    }


    private void OnHideCompleted()
    {
        // Disabling only after the fade keeps the menu raycasting and selectable during fade-out.
        enabled = m_canvas.enabled = false;
        m_gazeTimeout = -1f;
        OnHideCompletedInternal();
    }




    public void Initialize(float fadeInDuration, float fadeOutDuration)
    {
        m_fadeInDuration = fadeInDuration;
        m_fadeOutDuration = fadeOutDuration;

        InitializeInternal();
        // The menu starts hidden and inactive, with no fade.
        enabled = m_canvas.enabled = false;

        HideInternal();
        m_fader.ForceValue(0f);
    }


    public void Show()
    {
        enabled = m_canvas.enabled = true;
        ShowInternal();
        m_fader.Fade(0f, 1f, m_fadeInDuration, OnShowCompleted);
    }


    public void Hide()
    {
        HideInternal();
        m_fader.Fade(1f, 0f, m_fadeOutDuration, OnHideCompleted);
    }


    
    protected virtual void HideInternal() { }
    protected virtual void InitializeInternal() { }
    protected virtual void OnHideCompletedInternal() { }
    protected virtual void OnShowCompletedInternal() { }
    protected virtual void ShowInternal() { }
}
