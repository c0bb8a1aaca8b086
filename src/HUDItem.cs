/*
 * Drives a HUD overlay through inactive, fade-in, active and fade-out, changing the alpha of
 * whichever mesh, image, sprite and text targets are assigned. Init allows state changes and
 * DeActivateItem blocks them. UpdateItem starts fade-ins from inactive and fade-outs once the
 * active duration passes, while the fade coroutines move fadeIn to active and fadeOut to inactive.
 * Leaving fadeOut deactivates the GameObject and entering fadeIn reactivates it. An item can hold
 * a collective list of others that reset or deactivate along with it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Declares no abstract members; subclasses such as GameOverHUD override Start and UpdateItem and
/// call the base versions so the hiding and state checks still run.
/// </summary>
public abstract class HUDItem : MonoBehaviour
{
    /// <summary>
    /// FadeInAlpha and FadeOutAlpha move the state out of the two fade states, UpdateItem out of
    /// the other two; value 0 is inactive, where an unserialised item starts.
    /// </summary>
    public enum OverlayState
    {
        inactive,
        fadeIn,
        active,
        fadeOut
    }

    [SerializeField]
    [Tooltip("Flag for when the HUD Item needs to always remain on the screen without fading out")]
    private bool m_alwaysActive = false;

    [SerializeField]
    [Tooltip("Flag for if the item should be one shot (If it should only be played a single time each trigger)")]
    private bool m_oneShot = false;

    [SerializeField]
    [Tooltip("Flag for if the item should play on start, or if it should wait until first activated.")]
    private bool m_prewarm = false;

    [SerializeField]
    [Tooltip("Flag to check if the UI element should fade out when it's inactive. (Overpowers AlwaysActive so that it will still fade out at the end if you tick this).")]
    private bool m_fadeOnInactivity = false;

    [SerializeField]
    [Tooltip("Is the UI object in world space, or on the screen?")]
    private bool m_worldSpace = false;

    /// <summary>
    /// Read only when OneShot is set: the number of fade-in cycles UpdateItem may start after each
    /// ResetLoopCount, compared against m_currentLoops.
    /// </summary>
    [SerializeField]
    [Tooltip("If the item is a one shot, set how many times to loop.")]
    private int m_loopCount;

    [SerializeField]
    [Tooltip("Offset of the UI object. If the UI is in worldspace then it will use this offset, if not then it wont.")]
    private Vector3 m_overlayOffset = Vector3.zero;

    /// <summary>
    /// Copied into m_opacityProgress before UpdateItem or TriggerItemBackOn starts a fade-in, so it
    /// is both the fade-in target and the fade-out starting alpha; left at 0, a fade-in stays fully
    /// transparent.
    /// </summary>
    [SerializeField]
    [Tooltip("Opacity Amount for the max UI alpha")]
    private float m_maxOpacity = 0.0f;

    [SerializeField]
    [Tooltip("Duration for overlay to remain on screen")]
    private float m_overlayDuration = 0.0f;

    [SerializeField]
    [Tooltip("Fade in time for the overlay")]
    private float m_fadeInDuration = 0.0f;

    [SerializeField]
    [Tooltip("Fade in curve, only the values between 0-1 will be used.")]
    private AnimationCurve m_fadeInCurve;

    [SerializeField]
    [Tooltip("Fade out time for the overlay")]
    private float m_fadeOutDuration = 0.0f;

    [SerializeField]
    [Tooltip("Fade out curve, only the values between 0-1 will be used.")]
    private AnimationCurve m_fadeOutCurve;

    [SerializeField]
    [Tooltip("Overlay for the screen")]
    private MeshRenderer m_overlayMesh;

    [SerializeField]
    [Tooltip("Image Overlay for the screen")]
    private Image m_overlayImage;

    [SerializeField]
    [Tooltip("Sprite Renderer for the object")]
    private SpriteRenderer m_overlaySrite;

    [SerializeField]
    [Tooltip("Text Asset for the object.")]
    private Text[] m_overlayText;

    //True/false controls
    private bool m_enabled = false;
    /// <summary>
    /// Set by every Init overload and cleared at the end of DeActivateItem; while false SwitchState
    /// does nothing and UpdateItem returns at once from inactive.
    /// </summary>
    private bool m_activated = false;

    //Time where the fading stated
    protected float m_fadeStartTime = 0.0f;
    //Time where the overlay was first visible
    protected float m_activeStartTime = 0.0f;
    //Target opacity for the fade
    protected float m_opacityProgress = 0.0f;
    //Amount of loops the HUD Item has carried out
    protected int m_currentLoops;

    /// <summary>
    /// Cleared by the first two Init overloads; lets UpdateItem spend one inactive update without
    /// fading in when PreWarm is off.
    /// </summary>
    protected bool m_prewarmed;

    /// <summary>
    /// Handle of the latest FadeOutAlpha, kept so TriggerItemBackOn can stop it; it is never reset
    /// to null.
    /// </summary>
    protected Coroutine m_fadeOutCoroutine;

    /// <summary>
    /// Assigned only in SwitchState, which runs the exit step of the old state before the entry
    /// step of the new one.
    /// </summary>
    [SerializeField]
    private OverlayState m_overlayState;

    private PlayerHealth.Health m_healthData;
    private float m_experience;
    private float m_maxExperience;
    private float m_minExperience;
    private Vector3 m_managerPosition;
    private float m_upperLimit;

    //List of collective HUD items
    private List<HUDItem> m_collectiveList = new List<HUDItem>();
    protected bool Enabled { get { return m_enabled; } }
    protected bool Activated { get { return m_activated; } }
    protected bool AlwaysActive { get { return m_alwaysActive; } }
    protected bool OneShot { get { return m_oneShot; } }
    protected bool PreWarm { get { return m_prewarm; } }
    protected bool WorldSpace { get { return m_worldSpace; } }
    protected bool FadeOnInactivity { get { return m_fadeOnInactivity; } }
    protected Vector3 OverlayOffset { get { return m_overlayOffset; } }
    protected float OverlayDuration { get { return m_overlayDuration; } set { m_overlayDuration = value; } }
    protected float MaxOpacity { get { return m_maxOpacity; } }
    protected float FadeInDuration { get { return m_fadeInDuration; } }
    protected AnimationCurve FadeInCurve { get { return m_fadeInCurve; } }
    protected float FadeOutDuration { get { return m_fadeOutDuration; } }
    protected AnimationCurve FadeOutCurve { get { return m_fadeOutCurve; } }
    protected MeshRenderer OverlayMesh { get { return m_overlayMesh; } }
    protected Image OverlayImage { get { return m_overlayImage; } }
    protected SpriteRenderer OverlaySprite { get { return m_overlaySrite; } }
    protected Text[] OverlayTextArray { get { return m_overlayText;  } }
    /// <summary>
    /// First text of the array, or null when the array is empty.
    /// </summary>
    protected Text OverlayText { get { if (m_overlayText.Length > 0) { return m_overlayText[0]; } return null; } }

    protected DataRef<Shark> Shark = new DataRef<Shark>();

    /// <summary>
    /// Set by InitState when a one-shot item returns to inactive with its loops used up; cleared by
    /// ResetLoopCount and TriggerItemBackOn.
    /// </summary>
    public bool Asleep { get; set; }
    public OverlayState OverlayStatePublic { get { return m_overlayState; } }
    public PlayerHealth.Health HealthData { get { return m_healthData; } }
    protected float Experience { get { return m_experience; } }
    protected float MaxExperience { get { return m_maxExperience; } }
    protected float MinExperience { get { return m_minExperience; } }
    protected Vector3 ManagerPosition { get { return m_managerPosition; } }
    protected float UpperLimit { get { return m_upperLimit; } set { m_upperLimit = value; } }
    protected List<HUDItem> CollectiveList { get { return m_collectiveList; } }

    public virtual void Start()
    {
        //Initialise the HUD item
        if (OverlayMesh != null)
        {
            // Reading Renderer.material gives this renderer its own material instance, so the
            // alpha change does not reach other renderers sharing the asset.
            Color t_meshColor = OverlayMesh.material.color;
            OverlayMesh.material.color = new Color(  t_meshColor.r,
                                                     t_meshColor.g,
                                                     t_meshColor.b,
                                                     0.0f);
        }

        if (OverlayImage != null)
        {
            Color t_meshColor = OverlayImage.color;
            m_overlayImage.color = new Color( t_meshColor.r,
                                              t_meshColor.g,
                                              t_meshColor.b,
                                              0.0f );
        }

        if (OverlaySprite != null)
        {
            Color color = OverlaySprite.color;
            m_overlaySrite.color = new Color( color.r,
                                              color.g,
                                              color.b,
                                              0.0f );
        }

        if (OverlayTextArray != null)
        {
            if (OverlayTextArray.Length > 0)
            {
                for (int j = 0; j < OverlayTextArray.Length; j++)
                {
                    Color color = m_overlayText[j].color;
                    m_overlayText[j].color = new Color(color.r, color.g, color.b, 0.0f);
                }
            }
        }

        // Alpha is zeroed before hiding, so a later fade-in starts from transparent rather than
        // the authored alpha.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Replaces the collective list, dropping items added earlier with AddToCollectiveList, and
    /// clears m_prewarmed so a non-prewarm item waits one inactive update.
    /// </summary>
    public virtual void Init()
    {
        m_collectiveList = new List<HUDItem>();
        m_prewarmed = false;
        m_activated = true;
    }

    /// <summary>
    /// Same as Init() plus storing the health data and upper limit exposed through HealthData and
    /// UpperLimit.
    /// </summary>
    public virtual void Init(PlayerHealth.Health healthData, float upperLimit)
    {
        m_collectiveList = new List<HUDItem>();
        m_prewarmed      = false;
        m_activated      = true;
        m_healthData     = healthData;
        m_upperLimit     = upperLimit;
    }

    /// <summary>
    /// Unlike the other overloads this leaves m_prewarmed as it was, so the prewarm skip happens
    /// only if it is still false.
    /// </summary>
    public virtual void Init(Vector3 managerPosition, float maxExperience, float minExperience, float experience)
    {
        m_collectiveList    = new List<HUDItem>();
        m_activated         = true;
        m_managerPosition   = managerPosition;
        m_experience        = experience;
        m_maxExperience     = maxExperience;
        m_minExperience     = minExperience;
    }

    /// <summary>
    /// Only inactive and active do work here; leaving them this way needs something to call this
    /// repeatedly, as TriggerDisplayCoroutine does.
    /// </summary>
    public virtual void UpdateItem()
    {
        switch(OverlayStatePublic)
        {   case OverlayState.inactive:
            {
                //Activation check
                if (!m_activated)
                {
                    return;
                }   
          
                //If not allowed to prewarm, prewarm
                if (PreWarm == false && m_prewarmed == false)
                {
                    //Initialise Loop Count
                    if (OneShot == true)
                    {
                        // Starting the counter at the limit keeps a one-shot item idle until
                        // ResetLoopCount sets it to 0; the return means the first update after
                        // Init never fades in when PreWarm is off.
                        m_currentLoops = m_loopCount;
                    }
                    m_prewarmed = true;
                    return;
                }

                if (OneShot)
                {
                    // With m_loopCount 2 after ResetLoopCount: 0 < 2 fades in and counts 1, the
                    // next inactive update fades in again and counts 2, and after that 2 < 2 fails
                    // so the item stays inactive.
                    if (m_currentLoops < m_loopCount)
                    {
                        m_opacityProgress = m_maxOpacity;
                        SwitchState(OverlayState.fadeIn);
                        //Add to loop count
                        m_currentLoops++;
                    }
                }
                //Handles one shot situation. If its not a oneshot, then handle else where.
                else
                {
                    // A looping item fades in again on the first update after reaching inactive,
                    // unless FadeOnInactivity is set without AlwaysActive; such an item waits for
                    // TriggerItemBackOn or TriggerDisplay.
                    if (FadeOnInactivity == false || AlwaysActive == true)
                    {
                        m_opacityProgress = m_maxOpacity;
                        SwitchState(OverlayState.fadeIn);
                    }
                }
                break;
            }
            case OverlayState.fadeIn:
            {       
                break;
            }
            case OverlayState.fadeOut:
            {
                break;
            }
            case OverlayState.active:
            { 
                //Handles one shot situation.
                if (AlwaysActive == false || OneShot == true || FadeOnInactivity == true)
                {
                    if (GameTime.time - m_activeStartTime > OverlayDuration)
                    {
                        SwitchState(OverlayState.fadeOut);
                    }
                }
                break; 
            }
        }
    }

    /// <summary>
    /// Wakes the item and zeroes the counter so a one-shot item can run m_loopCount more cycles; it
    /// starts no fade itself.
    /// </summary>
    public void ResetLoopCount()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        Asleep = false;
        m_currentLoops = 0;
    }

    //Iterates for each item and resets the loop count.
    public void ResetLoopCountCollective()
    {
        // Resets only the direct members of the list, not their own collective lists.
        ResetLoopCount();
        foreach (HUDItem item in m_collectiveList)
        {
            item.ResetLoopCount();
        }
    }

    public virtual void TriggerItemOff()
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        // The object is activated first because InitState(fadeOut) starts a coroutine, which Unity
        // refuses on an inactive GameObject; an active item skips the rest of its duration.
        SwitchState(OverlayState.fadeOut);
    }

    public virtual void TriggerItemBackOn()
    {
        Asleep = false;
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // A fade-in in progress is left alone; an active item only restarts its timer, getting a
        // full OverlayDuration again without any fade.
        switch (OverlayStatePublic)
        {   //If HUD Item is inactive.
            case OverlayState.inactive:
            {
                m_opacityProgress = m_maxOpacity;
                // Fades in from the current alpha, normally 0, towards MaxOpacity.
                SwitchState(OverlayState.fadeIn);
                break;
            }
            //If HUD is visible.
            case OverlayState.active:
            {
                //Restart the active start time.
                m_activeStartTime = GameTime.time;
                break;
            }
            case OverlayState.fadeOut:
            {
                // Interrupts the fade-out that the fade-out state recorded.
                if (m_fadeOutCoroutine != null)
                {
                    // After stopping the recorded fade-out, the switch runs CleanUpState(fadeOut),
                    // which deactivates the GameObject, then InitState(fadeIn), which reactivates
                    // it and starts FadeInAlpha from whatever alpha the fade-out reached.
                    StopCoroutine(m_fadeOutCoroutine);
                    m_opacityProgress = m_maxOpacity;
                    SwitchState(OverlayState.fadeIn);
                }
                break;
            }
        }
    }

    public virtual void TriggerItemBackOnDelayed(float waitTime)
    {
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        // The object is activated above because StartCoroutine fails on an inactive GameObject;
        // GameOverHUD calls this with a 1.75 second wait.
        StartCoroutine(TriggerItemBackOnAfterDelay(waitTime));
    }

    private IEnumerator TriggerItemBackOnAfterDelay(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        TriggerItemBackOn();
    }

    public virtual void TriggerDisplay()
    {
        // Unlike the other fade-in paths this leaves m_opacityProgress as it is, so the target is
        // whatever an earlier fade-in set, or 0 if none ran.
        SwitchState(OverlayState.fadeIn);
        StartCoroutine(TriggerDisplayCoroutine());
    }

    public virtual IEnumerator TriggerDisplayCoroutine()
    {
        yield return new WaitForEndOfFrame();

        // Calls UpdateItem each frame so the active duration is checked without another caller;
        // deactivating the GameObject at the end of the fade-out stops this coroutine along with
        // the others on it.
        while(OverlayStatePublic != OverlayState.inactive)
        {
            UpdateItem();
            yield return null;
        }

        yield return null;
    }

    public virtual void SwitchState(OverlayState newState)
    {
        // Ignored while not activated; switching to the current state still runs both its exit and
        // entry steps.
        if (!m_activated)
        {
            return;
        }

        CleanUpState(m_overlayState);
        m_overlayState = newState;
        InitState(m_overlayState);
    }

    //Information to be called when the item switches state.
    public virtual void CleanUpState(OverlayState state)
    {
        switch (state)
        {
            case OverlayState.inactive:
            {
                break;
            }
            case OverlayState.fadeIn:
            {
                break;
            }
            // Leaving fadeOut hides the object whatever comes next: fadeIn reactivates it, while
            // inactive leaves it hidden, which also ends the coroutines on it, including the
            // FadeOutAlpha that made the switch.
            case OverlayState.fadeOut:
            {
                //Deactivate game objects
                gameObject.SetActive(false);
                break;
            }
            case OverlayState.active:
            {
                break;
            }
        }
    }

    //Information to be called when this item's state is initialised.
    public virtual void InitState(OverlayState state)
    {
        switch (state)
        {
            case OverlayState.inactive:
            {
                // m_currentLoops was raised when the fade-in began, so with m_loopCount 2 the
                // second return to inactive puts the item to sleep.
                if (OneShot)
                {
                    // Sleeps once the increment in UpdateItem has reached the limit.
                    if(m_currentLoops >= m_loopCount)
                    {
                        Asleep = true;
                    }
                }
                break;
            }
            case OverlayState.fadeIn:
            {
                //Reactivates the game object
                if (!gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                }
                // Shared with FadeOutAlpha; each fade measures its elapsed fraction from this
                // time.
                m_fadeStartTime = GameTime.time;

                StartCoroutine(FadeInAlpha());
                break;
            }
            // The stored handle lets TriggerItemBackOn stop this fade-out and fade back in.
            case OverlayState.fadeOut:
            {
                // Reset the fade timer
                m_fadeStartTime = GameTime.time;
                // Start onto the fade down
                m_fadeOutCoroutine = StartCoroutine(FadeOutAlpha());
                break;
            }
            // UpdateItem compares this time with OverlayDuration to decide when to fade out.
            case OverlayState.active:
            {
                //If the state is active
                // Set the active timer
                m_activeStartTime = GameTime.time;
                break;
            }
        }
    
    }

    // Fades in the alpha of the overlay mesh
    public virtual IEnumerator FadeInAlpha()
    {
        // The loop ends through the percentage check below; each pass first applies the curve
        // value, so the last pass uses a fraction of 1 or more.
        while ((m_fadeStartTime - GameTime.time) <= FadeInDuration)
        {
            //Time elapsed since the fade started.
            float timeTaken = GameTime.time - m_fadeStartTime;
            //Sets the percent to where it is on the curve
            float percentage = timeTaken / FadeInDuration;

            //Grab the value on the curve that   we are at
            float valueOnCurve = FadeInCurve.Evaluate(percentage);

            // Each target lerps from its own current alpha, not from 0: at alpha 0.2, target 0.8
            // and curve value 0.5 it becomes 0.5, and the next frame starts from 0.5, so alpha
            // nears the target faster than the curve alone.
            if (OverlayMesh != null)
            {
                Color meshColor = OverlayMesh.material.color;
                m_overlayMesh.material.color = new Color( meshColor.r,
                                                          meshColor.g,
                                                          meshColor.b,
                                                          Mathf.Lerp( meshColor.a,
                                                                      m_opacityProgress,
                                                                      valueOnCurve ) );
            }

            if (OverlayImage != null)
            {
                Color meshColor = OverlayImage.color;
                m_overlayImage.color = new Color( meshColor.r,
                                                  meshColor.g,
                                                  meshColor.b,
                                                  Mathf.Lerp( meshColor.a,
                                                              m_opacityProgress,
                                                              valueOnCurve ) );
            }

            if (OverlaySprite != null)
            {
                Color meshColor = OverlaySprite.color;
                m_overlaySrite.color = new Color( meshColor.r,
                                                  meshColor.g,
                                                  meshColor.b,
                                                  Mathf.Lerp( meshColor.a,
                                                              m_opacityProgress,
                                                              valueOnCurve ) );
            }

            if (OverlayTextArray != null)
            {
                if (m_overlayText.Length > 0)
                {
                    for (int j = 0; j < m_overlayText.Length; j++)
                    {
                        Color overlayColor = m_overlayText[j].color;
                        m_overlayText[j].color = new Color(overlayColor.r,
                                                           overlayColor.g,
                                                           overlayColor.b,
                                                           Mathf.Lerp(overlayColor.a, m_opacityProgress, valueOnCurve));
                    }
                }   
            }

            // Mathf.Lerp clamps t to 0..1, so a final curve value of 1 or more sets each alpha
            // exactly to the target before the switch to active.
            if (percentage >= 1.0f)
            {
                break;
            }

            yield return null;
        }
        // Set the state to active
        SwitchState(OverlayState.active);
        yield return null;
    }

    // Fades out the alpha of the overlay mesh
    public virtual IEnumerator FadeOutAlpha()
    {
        // Unlike the fade-in this lerps from m_opacityProgress, not the current alpha: with
        // m_opacityProgress 0.8 and curve value 0.25 every target gets alpha 0.6, even if the
        // fade-in stopped lower.
        while ((m_fadeStartTime - GameTime.time) <= FadeOutDuration)
        {
            //Time elapsed since the fade started.
            float timeTaken = GameTime.time - m_fadeStartTime;
            //Sets the percent to where it is on the curve
            float percentage = timeTaken / FadeOutDuration;

            //Grab the value on the curve that we are at
            float valueOnCurve = FadeOutCurve.Evaluate(percentage);

            if (OverlayMesh != null)
            {
                Color meshColor = OverlayMesh.material.color;
                m_overlayMesh.material.color = new Color( meshColor.r,
                                                          meshColor.g,
                                                          meshColor.b,
                                                          Mathf.Lerp( m_opacityProgress,
                                                                      0,
                                                                      valueOnCurve ) );
            }

            if (OverlayImage != null)
            {
                Color meshColor = OverlayImage.color;
                m_overlayImage.color = new Color( meshColor.r,
                                                  meshColor.g,
                                                  meshColor.b,
                                                  Mathf.Lerp( m_opacityProgress,
                                                              0,
                                                              valueOnCurve ) );
            }

            if (OverlaySprite != null)
            {
                Color meshColor = OverlaySprite.color;
                m_overlaySrite.color = new Color( meshColor.r,
                                                  meshColor.g,
                                                  meshColor.b,
                                                  Mathf.Lerp( m_opacityProgress,
                                                              0,
                                                              valueOnCurve ) );
            }

            if (OverlayTextArray != null)
            {
                if (OverlayTextArray.Length > 0)
                {
                    for (int j = 0; j < OverlayTextArray.Length; j++)
                    {
                        Color overlayColor = m_overlayText[j].color;
                        m_overlayText[j].color = new Color( overlayColor.r,
                                                            overlayColor.g,
                                                            overlayColor.b,
                                                            Mathf.Lerp( m_opacityProgress,
                                                                        0,
                                                                        valueOnCurve ) );
                    }
                }
                
            }

            // After the break the switch to inactive runs CleanUpState(fadeOut), which deactivates
            // the GameObject.
            if (percentage >= 1.0f)
            {
                break;
            }

            yield return null;
        }
        // Set the state to inactive
        SwitchState(OverlayState.inactive);
        yield return null;
    }

    /// <summary>
    /// Sets only m_enabled; unlike GameObject.SetActive it shows or hides nothing.
    /// </summary>
    public void SetActive(bool active)
    {
        m_enabled = active;
    }

    public void AddToCollectiveList(HUDItem item)
    {
        // Guards a null list; the Init overloads replace it with a fresh empty list.
        if(m_collectiveList == null)
        {
            m_collectiveList = new List<HUDItem>();
        }

        m_collectiveList.Add(item);
    }

    public virtual void DeActivateItem()
    {
        // Must run while m_activated is still true, or SwitchState would ignore it; from fadeOut
        // it also deactivates the GameObject through CleanUpState.
        SwitchState(OverlayState.inactive);
        // Stops any fade coroutine so it cannot change the alpha set to 0 below.
        StopAllCoroutines();

        if (OverlayMesh != null)
        {
            Color meshColor = OverlayMesh.material.color;
            OverlayMesh.material.color = new Color( meshColor.r,
                                                    meshColor.g,
                                                    meshColor.b,
                                                    0.0f );
        }

        if (OverlayImage != null)
        {
            Color meshColor = OverlayImage.color;
            m_overlayImage.color = new Color( meshColor.r,
                                              meshColor.g,
                                              meshColor.b,
                                              0.0f );
        }

        if (OverlaySprite != null)
        {
            Color color = OverlaySprite.color;
            m_overlaySrite.color = new Color( color.r,
                                              color.g,
                                              color.b,
                                              0.0f );
        }

        if (OverlayTextArray != null)
        {
            if (OverlayTextArray.Length > 0)
            {
                for (int j = 0; j < OverlayTextArray.Length; j++)
                {
                    Color color = m_overlayText[j].color;
                    m_overlayText[j].color = new Color(color.r, color.g, color.b, 0.0f);
                }
            }
        }

        // Until the next Init, SwitchState and the inactive branch of UpdateItem do nothing.
        m_activated = false;
    }

    public virtual void DeActivateCollectiveList()
    {
        DeActivateItem();

        for (int i = 0; i < m_collectiveList.Count; i++)
        {
            m_collectiveList[i].DeActivateItem();
        }
    }

    public IEnumerator LerpFillAmount()
    {
        yield return null;
    }

    /// <summary>
    /// Writes the same m_enabled flag as SetActive.
    /// </summary>
    public void SetEnabled(bool set)
    {
        m_enabled = set;
    }
}
