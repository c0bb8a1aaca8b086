/*
 * Glow layer for the experience bar. When experience has risen since the previous UpdateItem, it
 * resizes its fill (unless it is an outline) and resets its loop or fades back in. The new
 * experience is stored after both checks, so each increase triggers once.
 */
using ObneTo.Gameplay.Data;
using ObneTo.Action.Sharks;
using UnityEngine;

public class ProgressBarGlow : HUDItem
{
	[SerializeField, Tooltip("Rect Transform for the UI Image")]
	private RectTransform m_rectTransform;
	[SerializeField, Tooltip("Overlay Opacity increase")]
	private AnimationCurve m_opacityCurve;
	[SerializeField, Tooltip("Flag to check whether the glow element is an outline or not")]
	private bool m_isOutline;
	[SerializeField, Tooltip("Flag for Radial, or Bar")]
	private bool m_radialFill = false;
	[Tooltip("Percentage of fill that the minimum value starts at (If the texture has no alpha segments on it this should be 0.")]
	[SerializeField]
	private float m_minFill;
	[SerializeField, Tooltip("Percentage of max fill")]
	private float m_maxFill;
	/// <summary>
	/// Defaults to 0, so any experience above zero on the first update counts as a rise.
	/// </summary>
	private float m_currentExperience;

	public override void UpdateItem()
	{
		if (!m_isOutline)
		{
			UpdateWidthBasedOnExperience();
		}
		UpdateBasedOnExperience();
		m_currentExperience = Experience;

		base.UpdateItem();
	}
	private void UpdateBasedOnExperience()
	{
		if (m_currentExperience < Experience)
		{
			if (OneShot)
			{
				ResetLoopCount();
			}
			if (FadeOnInactivity)
			{
				TriggerItemBackOn();
			}
		}
	}
	private void UpdateWidthBasedOnExperience()
	{
		// The fill changes only on a rise; a drop in experience leaves the old size.
		if (m_currentExperience < Experience)
		{
			float difference = MaxExperience - MinExperience;
			float percentage = (Experience - MinExperience) / difference;
			float percentageDifference = m_maxFill - m_minFill; // Percentage of the fill difference - we'll favour percentages from here 
			float newPercentage = m_minFill + (percentage * percentageDifference);
			if (OverlayImage != null)
			{
				// Reaching the top empties this glow to 0. Below the top, Min 0, Max 50 and
				// Experience 25 with fills of 0 and 1 give 0.5.
				if (percentage == 1)
				{
					if (m_radialFill == true)
					{
						OverlayImage.fillAmount = 0;
					}
					else
					{
						Vector2 tempVector = m_rectTransform.sizeDelta;
						m_rectTransform.sizeDelta = new Vector2(0, tempVector.y);
					}
				}
				else
				{
					if (m_radialFill == true)
					{
						OverlayImage.fillAmount = newPercentage;
					}
					else
					{
						Vector2 tempVector = m_rectTransform.sizeDelta;
						m_rectTransform.sizeDelta = new Vector2(newPercentage, tempVector.y);
					}
				}
			}
		}
	}
}
