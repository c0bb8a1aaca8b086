/*
 * Unity UI component for one debug menu entry, holding its menu option and label text and
 * switching between highlighted, selected and plain looks.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugMenuItem : MonoBehaviour
{
    [SerializeField]
    private MaskableGraphic 	m_highlight;
	[SerializeField]
	private MaskableGraphic 	m_select;
	[SerializeField]
	private Text			 	m_textField;

	public DebugMenu.Menu.Option Option { get; set; }
	public string Text 
	{
		get
		{
			return m_textField.text;
		}
		set 
		{
			m_textField.text = value;
		}
	}

	/// <summary>
	/// Each state method sets both graphics, so at most one shows.
	/// </summary>
	public void Select()
	{
		m_highlight.enabled		= false;
		m_select.enabled		= true;
	}

	public void Highlight()
	{
		m_highlight.enabled		= true;
		m_select.enabled		= false;
	}

	public void Deselect()
	{
		m_highlight.enabled		= false;
		m_select.enabled		= false;
	}
}
