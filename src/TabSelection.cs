using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Description: Attach to the Tab selection object in the UI
/// 
/// Note: The object that then need to be added to the elements are found in Hierarchy -> [UI] -> 
/// [Main] -> [UICanvas] -> LeftHandedness -> TabButtons -> [Object]
/// 
/// Date: 13/10/2016
/// </summary>
public class TabSelection : MonoBehaviour
{
    /// <summary>
    /// The background image and the associated pannel are swapped
    /// over depending on what the user selects
    /// </summary>
    [System.Serializable]
    private class Tab
    {
        [SerializeField] private string m_elementName; // Just for reference for the user
        [SerializeField] private GameObject m_parentObject; // Used to set as the front hierarchy item
        [SerializeField] private Image m_backgroundImage;
        [SerializeField] private GameObject m_tabButton;
        [SerializeField] private GameObject m_contentParent;

        public GameObject ParentObject { get { return m_parentObject; } }
        public Image BackgroundImage { get { return m_backgroundImage; } }
        public GameObject TabButton { get { return m_tabButton; } }
        public GameObject ContentParent { get { return m_contentParent; } }
    }
    
    [Tooltip("An array of all the tab items.")]
    [SerializeField] Tab[] m_tabs;

    /// <summary>
    /// m_previousTab is the tab currently shown. Selecting it again does nothing.
    /// </summary>
    Tab m_currentTab;
    Tab m_previousTab;

    int m_highestIndexPosition; // The last child of the UI group

    // Do not declare within update because it's too expensive
    private DataRef<DaydreamControllerManager> m_controller = new DataRef<DaydreamControllerManager>();

    void Start()
    {
        // Last sibling index, captured once. Moving a tab's parent there draws it above the other
        // tabs. Children added later are not counted.
        m_highestIndexPosition = transform.childCount - 1;
    }
	
	void Update ()
    {
        HandleTabSelection();
    }

    /// <summary>
    /// Handles the selection of the tab that the user is hitting. This feature also
    /// runs the control scheme checks that the user has selected in the options.
    /// </summary>
    void HandleTabSelection()
    {
        int tabIndex = -1;

        // With pointer highlighting on, nothing happens until the controller data exists.
        if (Features.HasFeature(Features.Feature.MenuPointerHighlight))
        {
            if(!m_controller.IsValid || m_controller.Data == null)
                return;
        }
        
        // Send out a raycast to see if it hit an object
        RaycastHit hit;
        Transform castTransform = null;

        // When both gaze and pointer are enabled, pointer wins because it is assigned last.
        if(Features.HasFeature(Features.Feature.MenuGazeHighlight))
            castTransform = Camera.main.transform;
        if(Features.HasFeature(Features.Feature.MenuPointerHighlight))
            castTransform = m_controller.Data.reticleTransform;
        
        // With neither highlight feature there is nothing to aim with.
        if (castTransform == null)
            return;

        Vector3 forward = castTransform.forward;
        Ray ray = new Ray(castTransform.position, forward);
        // Only colliders on the FrontendSelection layer within 10000 units can be hit.
        int layerMask = LayerMask.GetMask(OBROFENFrontEndManager.InteractableLayerName);
        
        if (Physics.Raycast(ray, out hit, 10000.0f, layerMask))
        {
            // When the hit collider is not a tab button, the loop ends with tabIndex equal to
            // m_tabs.Length, and the check below rejects it.
            tabIndex = 0;

            // Go through the m_tabs index, and see which one the user has selected
            for (; tabIndex < m_tabs.Length; ++tabIndex)
            {
                if (hit.collider.gameObject == m_tabs[tabIndex].TabButton)
                {
                    break;
                }
            }
        }

        if (tabIndex == -1 || tabIndex >= m_tabs.Length) return;

        // If the person trigger is down, move the tab to the front.
        if (Features.HasFeature(Features.Feature.MenuPointerClickSelect) && GvrController.ClickButtonDown)
        {
            if (tabIndex > -1)
                OnTabSelected(tabIndex);
        }
        // Both click features may fire in one frame. Reselecting the same tab is a no-op, so this
        // is harmless.
        if (Features.HasFeature(Features.Feature.MenuClickSelect))
        {
            if (GvrController.ClickButtonDown || Input.GetMouseButtonDown(0))
            {
                if (tabIndex > -1)
                    OnTabSelected(tabIndex);
            }
        }
    }

    /// <summary>
    /// Order of steps: bring to front, show the new tab, notify its TabBehaviour, then hide the old
    /// tab.
    /// </summary>
    void OnTabSelected(int tabIndex)
    {
        m_currentTab = m_tabs[tabIndex];
        if (m_currentTab != m_previousTab)
        {
            SFXSystem.Send(SFXSystem.AudioCue.ButtonSelect, null);

            m_currentTab.ParentObject.transform.SetSiblingIndex(m_highestIndexPosition);
            SetTabActive(m_currentTab, true);

            var behaviour = m_currentTab.ParentObject.GetComponent<TabBehaviour>();
            if(behaviour)
                behaviour.OnTabActive();

            if (m_previousTab != null)
            {
                SetTabActive(m_previousTab, false);
            }
            m_previousTab = m_currentTab;
        }
    }

    /// <summary>
    /// ContentParent and BackgroundImage are optional, and a missing one is skipped.
    /// </summary>
    void SetTabActive(Tab tab, bool active)
    {
        if (tab.ContentParent)
            tab.ContentParent.SetActive(active);
        if (tab.BackgroundImage)
            tab.BackgroundImage.enabled = active;
    }

    
}
