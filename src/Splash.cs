/*
 * Plays a sequence of splash screens before handing over to the front end. Each frame until
 * Finish, UpdateSplashType advances to the next item whenever the fade state is None, and
 * UpdateFadeState walks FadeIn, WaitForFinish, FadeOut and Hold, ending back at None. m_splashType
 * and m_splashIndex step together, so m_splashItems is read in SplashType order starting at
 * Valdemex. When the type reaches Finish, the bubbles are hidden and the game switches to the
 * Frontend state.
 */
using UnityEngine;
using UnityEngine.UI;

public class Splash : MonoBehaviour
{
    /// <summary>
    /// Inspector settings for one screen: its art, how it ends (timeout, input or both), its prompt
    /// text pulse, fog and timings.
    /// </summary>
    [System.Serializable]
    private class SplashItem
    {
        [SerializeField]
        private GameObject m_splashArt;

        [Tooltip("If set to true the splash item will progress automatically after a certain time.")]
        [SerializeField]
        private bool m_waitForTimeout;

        [Tooltip("a flag to check if the splash screen should move on automatically, or wait for input.")]
        [SerializeField]
        private bool m_waitForInput;

        [SerializeField]
        private Text m_waitForInputText;

        /// <summary>
        /// Multiplies GameTime.deltaTime when advancing the sine phase of the prompt's alpha.
        /// </summary>
        [SerializeField]
        private float m_waitForInputPulseSpeed;

        [Tooltip("A flag to check if the fog should be enabled for this splash.")]
        [SerializeField]
        private bool m_fogEnabled;

        /// <summary>
        /// Seconds shown after the fade in finishes; only consulted when m_waitForTimeout is set.
        /// </summary>
        [SerializeField]
        private float m_splashWaitTime = 2.5f;

        /// <summary>
        /// Seconds held on black after the fade out, before the next item starts.
        /// </summary>
        [SerializeField]
        private float m_splashBlackScreenTime = 1.0f;

        public GameObject SplashArt
        {
            get { return m_splashArt; }
        }

        public bool WaitForTimeout
        {
            get { return m_waitForTimeout; }
        }

        public float SplashWaitTime
        {
            get { return m_splashWaitTime; }
        }

        public float SplashBlackScreenTime
        {
            get { return m_splashBlackScreenTime; }
        }

        public bool WaitForInput
        {
            get { return m_waitForInput; }
        }

        public Text WaitForInputText
        {
            get { return m_waitForInputText; }
        }

        public float WaitForInputPulseSpeed
        {
            get { return m_waitForInputPulseSpeed; }
        }

        public bool FogEnabled
        {
            get { return m_fogEnabled; }
        }
    }

    private enum SplashType
    {
        /// <summary>
        /// Starting at None (-1) means the first increment selects Valdemex, which is index 0. The
        /// enum is stepped in parallel with m_splashIndex.
        /// </summary>
        None = -1,
        Valdemex = 0,
        OBROFEN,
        Viewpoint,
        Game,
        Game2,
        Finish
    }

    /// <summary>
    /// None is the gap between items and is what lets UpdateSplashType advance.
    /// </summary>
    private enum FadeState
    {
        None = -1,
        FadeIn = 0,
        WaitForFinish,
        FadeOut,
        Hold
    }

    /// <summary>
    /// Indexed in step with SplashType: element 0 is shown for Valdemex, 1 for OBROFEN, and so on.
    /// </summary>
    [SerializeField]
    private SplashItem[] m_splashItems;

    [SerializeField]
    [Header("Fog Settings.")]
    private float m_fogStartDistance;

    [SerializeField]
    private float m_fogEndDistance;

    [SerializeField]
    private Color m_fogColour;

    [SerializeField]
    private float m_fogDensity;

    private LoadingAudio m_loadingAudio;

    [SerializeField]
    [Header("Particles")]
    private GameObject m_bubbles;

    SplashType m_splashType = SplashType.None;

    /// <summary>
    /// Found on the current camera in Start; stays null if the camera has no CameraFog, and every
    /// fog step is then skipped.
    /// </summary>
    private CameraFog m_fog;

    /// <summary>
    /// Reused for two deadlines: the end of the display time and the end of the black hold.
    /// </summary>
    private float m_timeToFinish;
    private float m_pulseTimer;


    /// <summary>
    /// Captured in Awake from Camera.main before any splash changes it, then restored for later
    /// items.
    /// </summary>
    private Color m_originalCameraBackgoundColor;
    /// <summary>
    /// Every Camera on the current camera object and its children; backgrounds are set on all of
    /// them.
    /// </summary>
    private Camera[] m_vrCameras;

    /// <summary>
    /// Never assigned before use, so it starts at FadeIn (0) rather than None; the first frames run
    /// a pass with no item: wait for the fade manager, fade out, hold for no time, then None starts
    /// item 0.
    /// </summary>
    FadeState m_fadeState;

    /// <summary>
    /// Set to -1 in Start to match SplashType.None, meaning no item is shown yet.
    /// </summary>
    int m_splashIndex = 0;

    void Awake()
    {
        m_originalCameraBackgoundColor = Camera.main.backgroundColor;
        m_loadingAudio = LoadingAudio.Instance;
    }

    // Use this for initialization
    void Start()
    {
        // Every item starts hidden with its prompt text fully transparent, so the pulse begins
        // from invisible.
        for (int i = 0; i < m_splashItems.Length; ++i)
        {
            m_splashItems[i].SplashArt.SetActive(false);
            if (m_splashItems[i].WaitForInputText != null)
            {
                var newColour = m_splashItems[i].WaitForInputText.color;
                newColour.a = 0.0f;
                m_splashItems[i].WaitForInputText.color = newColour;
            }
        }

        m_pulseTimer = 0.0f;
        m_splashIndex = (int)m_splashType;

        var cameraObject = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform().gameObject;

        if (cameraObject && cameraObject.GetComponent<CameraFog>() != null)
        {
            m_fog = cameraObject.GetComponent<CameraFog>();
        }

        // Fog parameters are applied once here; each item later only toggles Enabled.
        if (m_fog != null)
        {
            m_fog.Color = m_fogColour;
            m_fog.StartDistance = m_fogStartDistance;
            m_fog.EndDistance = m_fogEndDistance;
            m_fog.Density = m_fogDensity;
        }

        // GetComponentsInChildren also returns a Camera on the object itself.
        m_vrCameras = cameraObject.GetComponentsInChildren<Camera>();

        m_loadingAudio.FadeIn();
    }

    void UpdateSplashType()
    {
        if (m_fadeState == FadeState.None)
        {
            // Hides the item just finished; skipped on the first advance, while the index is still
            // -1.
            if (m_splashIndex >= 0)
            {
                m_splashItems[m_splashIndex].SplashArt.SetActive(false);
            }

            m_splashType += 1;

            // The first two screens get a black background; later ones get the original colour
            // back.
            switch (m_splashType)
            {
                case SplashType.Valdemex:
                case SplashType.OBROFEN:
                    {
                        for (int i = 0; i < m_vrCameras.Length; ++i)
                        {
                            m_vrCameras[i].backgroundColor = Color.black;
                        }
                    }
                    break;

                default:
                    {
                        for (int i = 0; i < m_vrCameras.Length; ++i)
                        {
                            m_vrCameras[i].backgroundColor = m_originalCameraBackgoundColor;
                        }
                    }
                    break;
            }

            // Finish ends the sequence, and Update stops calling both methods from then on.
            if(m_splashType == SplashType.Finish)
            {
                m_bubbles.SetActive(false);
                GameSingleton<MainGame>.Instance.SetState(MainGame.GameState.Frontend, true);
            }
            else if (m_splashIndex < m_splashItems.Length - 1)
            {
                // Reached only while an item remains; with fewer items than screens, the extra
                // types pass with nothing shown and the state stays None, so the type advances
                // again each frame until Finish. Three items, for example, make Game and Game2
                // last one frame each.
                m_splashItems[++m_splashIndex].SplashArt.SetActive(true);
                m_pulseTimer = 0.0f;

                if (m_fog != null)
                {
                    m_fog.Enabled = m_splashItems[m_splashIndex].FogEnabled;
                }

                // The FadeIn state waits on this fade before the display timer starts.
                m_fadeState = FadeState.FadeIn;
                FadeManager.Instance.FadeIn();
            }

           
        }
    }

    void UpdateFadeState()
    {
        switch( m_fadeState )
        {
            case FadeState.None:
                {
                    // Nothing to do for now.
                }
                break;

            case FadeState.FadeIn:
                {
                    // The display clock starts only once the fade in has finished.
                    if (FadeManager.Instance.FinishedFading() )
                    {
                        if(m_splashIndex >= 0)
                        {
                            m_timeToFinish = GameTime.time + m_splashItems[m_splashIndex].SplashWaitTime;
                        }
                        else
                        {
                            // Only reached in the opening pass with no item; WaitForFinish ignores
                            // this deadline there and fades out at once.
                            m_timeToFinish = GameTime.time + 2.5f;

                        }

                        m_fadeState = FadeState.WaitForFinish;
                    }
                }
                break;

            case FadeState.WaitForFinish:
                {
                    if(m_splashIndex >= 0)
                    {
                        // Input-driven items pulse their prompt and can be skipped with the
                        // controller click or Space when either menu feature is enabled.
                        if(m_splashItems[m_splashIndex].WaitForInput)
                        {
                            UpdateWaitForInputPulse();

                            // Check click button to skip splash
                            if(Features.HasFeature(Features.Feature.MenuPointerClickSelect))
                            {
                                if(GvrController.ClickButtonDown || Input.GetKeyDown(KeyCode.Space))
                                {
                                    m_loadingAudio.PlayButtonClick();
                                    FadeManager.Instance.FadeOut();
                                    m_fadeState = FadeState.FadeOut;
                                }
                            }
                            if (Features.HasFeature(Features.Feature.MenuClickSelect))
                            {
                                if (GvrController.ClickButtonDown || Input.GetKeyDown(KeyCode.Space))
                                {
                                    m_loadingAudio.PlayButtonClick();
                                    FadeManager.Instance.FadeOut();
                                    m_fadeState = FadeState.FadeOut;
                                }
                            }
                        }

                        // Checked independently of input, so an item with both flags ends on
                        // whichever comes first, and an item with neither stays in WaitForFinish.
                        if( m_splashItems[m_splashIndex].WaitForTimeout && GameTime.time > m_timeToFinish )
                        {
                            FadeManager.Instance.FadeOut();
                            m_fadeState = FadeState.FadeOut;
                        }
                    }
                    else
                    {
                            FadeManager.Instance.FadeOut();
                            m_fadeState = FadeState.FadeOut;
                    }

                }
                break;

            case FadeState.FadeOut:
                {
                    if (m_splashIndex >= 0)
                    {
                        // Waits for the fade out to finish before starting the black hold.
                        if ( FadeManager.Instance.FinishedFading() )
                        {
                            m_timeToFinish = GameTime.time + m_splashItems[m_splashIndex].SplashBlackScreenTime;
                            m_fadeState = FadeState.Hold;
                        }
                    }
                    else
                    {
                        // With no item there is no hold time, so Hold ends on the next frame with
                        // a later time.
                        m_timeToFinish = GameTime.time;
                        m_fadeState = FadeState.Hold;
                    }
                }
                break;

            case FadeState.Hold:
                {
                    // Strict comparison; reaching None lets UpdateSplashType show the next item on
                    // the following frame.
                    if(GameTime.time > m_timeToFinish)
                    {
                        m_fadeState = FadeState.None;
                    }
                }
                break;
        }
    }

    void UpdateWaitForInputPulse()
    {
        if( m_splashItems[ m_splashIndex ].WaitForInputText != null )
        {
            var text = m_splashItems[m_splashIndex].WaitForInputText;
            // The phase advances by speed times frame time and alpha is its sine, so one pulse
            // lasts 2π / speed seconds, about 3.1 seconds at speed 2.
            m_pulseTimer += GameTime.deltaTime * m_splashItems[m_splashIndex].WaitForInputPulseSpeed;

            // Wrapping keeps the phase within one period, which leaves the sine unchanged.
            if (m_pulseTimer > Mathf.PI * 2.0f)
            {
                m_pulseTimer -= Mathf.PI * 2.0f;
            }

            // For half of each period the sine is zero or below, so alpha is zero or below there.
            float value = Mathf.Sin(m_pulseTimer);

            var newColour = text.color;
            newColour.a = value;
            text.color = newColour;
        }
    }

    void Update()
    {
        // Once Finish is reached, nothing more runs here.
        if(m_splashType != SplashType.Finish)
        {
            UpdateSplashType();
            UpdateFadeState();
        }
    }
}
