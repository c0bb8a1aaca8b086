using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel that describes a mission before it starts: localised header, description and tip, the
/// mission icon and the two detail lines the tracker made.
/// </summary>
public class MissionDescriptionPanel : MonoBehaviour
{
    [SerializeField]
    private LocaliseText m_header;
    [SerializeField]
    private LocaliseText m_description;
    [SerializeField]
    private LocaliseText m_tip;

    [SerializeField]
    private Image m_icon;

    [SerializeField]
    private Text m_details;
    [SerializeField]
    private Text m_time;

    public void Toggle(bool show)
    {
        gameObject.SetActive(show);
    }

    /// <summary>
    /// The details are already translated: [0] the mission details, [1] the best time.
    /// </summary>
    public void Configure(Vector3 position, MissionPanelData data, string[] details)
    {
        transform.position = position;

        m_header.text = data.headerID;
        m_description.text = data.descriptionID;
        m_tip.text = data.tipID;

        m_icon.sprite = data.icon;

        m_details.text = details[0];
        m_time.text = details[1];
    }
}
