/*
 * Drives the experience progress bar and its child HUD items: glows, outline, foreground,
 * indicator and score overlay. Init passes the experience bounds to each assigned child, activates
 * it and adds it to the collective list. Each UpdateItem maps experience between MinExperience and
 * MaxExperience to a fill and broadcasts TriggerHUDOn when experience has risen since the last
 * update, then stores the new value. A level-up plays a particle burst, and a shark death
 * deactivates the collective list.
 */
using ObneTo.Gameplay.Data;
using ObneTo.Action.Sharks;
using UnityEngine;
using ObneTo.Messaging;

public class ProgressBar : HUDItem
{
	[SerializeField, Tooltip("Flag for Radial, or Bar")]
	private bool m_fillSprite = false;
	[SerializeField, Tooltip("Rect Transform for the UI Image")]
	private RectTransform m_rectTransform;
	[Tooltip("UI Object to handle the glowing bar.")]
	[SerializeField]
	private HUDItem m_barGlow;
	[Tooltip("UI Object to handle the glowing outline.")]
	[SerializeField]
	private HUDItem m_barOutlineGlow;
	[SerializeField, Tooltip("UI Object for outline.")]
	private HUDItem m_barOutline;
	[SerializeField, Tooltip("UI Object for the foreground.")]
	private HUDItem m_foreground;
	[Tooltip("The Object for the Progress indicator (font or icon.)")]
	[SerializeField]
	private HUDItem m_indicator;
	[Tooltip("The Object for the score.")]
	[SerializeField]
	private HUDItem m_scoreOverlay;
	[SerializeField, Tooltip("Particle System used for getting 100% progress.")]
	private ParticleSystem m_particleSystem;
	[SerializeField, Tooltip("Text for levelling up")]
	private HUDItem m_levelUpText;
	[Tooltip("Percentage of fill that the minimum value starts at (If the texture has no alpha segments on it this should be 0.")]
	[SerializeField]
	private float m_minFill;
	[SerializeField, Tooltip("Percentage of max fill")]
	private float m_maxFill;
	private float m_currentMaxExp;
	/// <summary>
	/// Starts at -1 and is reset to -1 in Init, so once prewarm is done, the first update with
	/// positive experience counts as a rise and shows the HUD.
	/// </summary>
	private float m_currentExperience = -1;
	private float m_currentExperienceBound = 25;
	private Transform m_cameraPlacement;

	public override void Start()
	{
		base.Start();
		MessageSystem.Receive<Message.Action>(Message.ID.TriggerHUDOn, OnTriggerHUDOn);
		MessageSystem.Receive<Message.Action>(Message.ID.LevelUp, OnLevelUp);
		MessageSystem.Receive<Message.Action>(Message.ID.SharkDeath, OnSharkDeath);
	}
	private void OnDestroy()
	{
		MessageSystem.StopReceiving<Message.Action>(Message.ID.LevelUp, OnLevelUp);
		MessageSystem.StopReceiving<Message.Action>(Message.ID.TriggerHUDOn, OnTriggerHUDOn);
		MessageSystem.StopReceiving<Message.Action>(Message.ID.SharkDeath, OnSharkDeath);
	}

	public override void Init(Vector3 managerPosition, float maxExperience, float minExperience, float experience)
	{
		base.Init(managerPosition, maxExperience, minExperience, experience);
		m_currentExperience = -1;

		
		if (m_barGlow != null)
		{
			m_barGlow.Init(managerPosition, maxExperience, minExperience, experience);
			m_barGlow.SetActive(true);
			AddToCollectiveList(m_barGlow);
		}
		if (m_barOutlineGlow != null)
		{
			m_barOutlineGlow.Init(managerPosition, maxExperience, minExperience, experience);
			m_barOutlineGlow.SetActive(true);
			AddToCollectiveList(m_barOutlineGlow);
		}
		if (m_barOutline != null)
		{
			m_barOutline.Init(managerPosition, maxExperience, minExperience, experience);
			m_barOutline.SetActive(true);
			AddToCollectiveList(m_barOutline);
		}
		if (m_foreground != null)
		{
			m_foreground.Init(managerPosition, maxExperience, minExperience, experience);
			m_foreground.SetActive(true);
			AddToCollectiveList(m_foreground);
		}
		if (m_indicator != null)
		{
			m_indicator.Init(managerPosition, maxExperience, minExperience, experience);
			m_indicator.SetActive(true);
			AddToCollectiveList(m_indicator);
		}
		if (m_scoreOverlay != null)
		{
			// The score overlay is initialised without experience values, unlike the other
			// children.
			m_scoreOverlay.Init();
			m_scoreOverlay.SetActive(true);
			AddToCollectiveList(m_scoreOverlay);
		}

	}
	public override void UpdateItem()
	{
		// The rise check reads the previous m_currentExperience, so it must run before the next
		// line overwrites that value.
		UpdateWidthBasedOnExperience();
		UpdateBasedOnExperience();
		m_currentExperience = Experience;

		base.UpdateItem();
	}
	private void UpdateBasedOnExperience()
	{
		if (!PreWarm && !m_prewarmed)
			return;

		if (m_currentExperience < Experience && Experience > 0)
		{
			MessageSystem.Send(Message.ID.TriggerHUDOn);
		}
	}
	private void UpdateWidthBasedOnExperience()
	{
		if (!PreWarm && !m_prewarmed)
			return;

		// Example: MinExperience 100, MaxExperience 200 and Experience 150 give a percentage of
		// 0.5; with m_minFill 0.1 and m_maxFill 0.9 the fill is 0.5. Equal bounds make the float
		// division produce infinity or NaN rather than throw.
		float difference = MaxExperience - MinExperience;
		float percentage = (Experience - MinExperience) / difference;
		float percentageDifference = m_maxFill - m_minFill; // Percentage of the fill difference - we'll favour percentages from here 
		float newPercentage = m_minFill + (percentage * percentageDifference);
		// Nothing is resized when OverlayImage is missing, even in bar mode, which writes to
		// m_rectTransform.
		if (OverlayImage != null)
		{
			// A percentage of exactly 1 is drawn as m_minFill, so a full bar shows as empty.
			if (percentage == 1)
			{
				if (m_fillSprite == true)
				{
					OverlayImage.fillAmount = m_minFill;
				}
				else
				{
					Vector2 tempVector = m_rectTransform.sizeDelta;
					m_rectTransform.sizeDelta = new Vector2(m_minFill, tempVector.y);
				}
			}
			else
			{
				if (m_fillSprite == true)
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

	private void UpdateItemsCollective()
	{
		if (!PreWarm && !m_prewarmed)
			return;
		// Walks the base class's CollectiveList, so it reaches every child added in Init,
		// including the score overlay.
		for (int i = 0; i < CollectiveList.Count; i++)
		{
			CollectiveList[i].UpdateItem();
		}
	}
	private void TriggerItemsBackOnCollective()
	{
		// Fades this bar, the outline, the foreground, the indicator and the score overlay back
		// in; the glow children are left out.
		TriggerItemBackOn();
		if (m_barOutline != null)
		{
			m_barOutline.TriggerItemBackOn();
		}
		if (m_foreground != null)
		{
			m_foreground.TriggerItemBackOn();
		}
		if (m_indicator != null)
		{
			m_indicator.TriggerItemBackOn();
		}
		if (m_scoreOverlay != null)
		{
			m_scoreOverlay.TriggerItemBackOn();
		}
	}

	private void TriggerHUDOn()
	{
		// Here FadeOnInactivity fades only this item back in, not its children.
		if (OneShot)
		{
			ResetLoopCountCollective();
		}
		if (FadeOnInactivity)
		{
			TriggerItemBackOn();
		}
	}
	private void OnTriggerHUDOn(Message.ID message, Message.Payload payload)
	{
		// Requires a valid, living shark and an Enabled item; Shark comes from the base class.
		if (Shark.IsValid && Shark.Data.IsAlive && Enabled)
		{
			TriggerHUDOn();
		}
	}
	private void OnLevelUp(Message.ID message, Message.Payload payload)
	{
		// A burst that is already playing is not restarted.
		if (m_particleSystem != null && !m_particleSystem.isPlaying)
		{
			m_particleSystem.Play();
		}
	}
	private void OnSharkDeath(Message.ID message, Message.Payload payload)
	{
		DeActivateCollectiveList();
	}
}
