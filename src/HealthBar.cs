/*
 * Drives a health bar HUD element and the child HUD items layered on it: glows, outline,
 * foreground and indicator. Init initialises each assigned child, switches it on and adds it to
 * the base class's collective list. On each UpdateItem, once the shark reference is valid, the bar
 * resizes its fill from the current health fraction. A damage message is rebroadcast as
 * TriggerHUDOn, which this bar answers, while Enabled and Activated, by resetting loop counts and
 * fading items back in. A shark death deactivates the whole collective list.
 */
using ObneTo.Gameplay.Data;
using ObneTo.Action.Characters.Features.Health;
using ObneTo.Action.Sharks;
using UnityEngine;
using ObneTo.Messaging;

public class HealthBar : HUDItem
{
	[SerializeField, Tooltip("Flag for Fill sprite, or Bar")]
	private bool m_fillSprite = false;
	[SerializeField, Tooltip("Rect Transform for the UI Image")]
	private RectTransform m_rectTransform;
	[Tooltip("The Upper limit for starting the UI object to glow.")]
	[SerializeField]
	private float m_glowUpperLimit;
	[Tooltip("UI Object to handle the glowing bar.")]
	[SerializeField]
	private HUDItem m_barGlow;
	[Tooltip("UI Object to handle the glowing outline.")]
	[SerializeField]
	private HUDItem m_barOutlineGlow;
	[SerializeField, Tooltip("UI Object for outline.")]
	private HUDItem m_barOutline;
	[SerializeField, Tooltip("UIObject for the foreground.")]
	private HUDItem m_foreGround;
	[Tooltip("The GameObject for the Health indicator (font or icon.)")]
	[SerializeField]
	private HUDItem m_indicator;
	[Tooltip("Percentage of fill that the minimum value starts at (If the texture has no alpha segments on it this should be 0.")]
	[SerializeField]
	private float m_minFill;
	[SerializeField, Tooltip("Percentage of max fill")]
	private float m_maxFill;
	/// <summary>
	/// Health value recorded on the previous UpdateOnNewEat call and used to detect a rise; Init
	/// resets it to 0.
	/// </summary>
	private float m_currentHealth;
	DataRef<Shark> m_shark = new DataRef<Shark>();

	public override void Start()
	{
		base.Start();
		// Each Receive here is paired with a StopReceiving in OnDestroy that uses the same ID and
		// handler.
		MessageSystem.Receive<Message.Action>(Message.ID.DisplayDamage, OnDisplayDamage);
		MessageSystem.Receive<Message.Action>(Message.ID.TriggerHUDOn, OnTriggerHUDOn);
		MessageSystem.Receive<Message.Action>(Message.ID.SharkDeath, OnSharkDeath);
	}
	private void OnDestroy()
	{
		MessageSystem.StopReceiving<Message.Action>(Message.ID.DisplayDamage, OnDisplayDamage);
		MessageSystem.StopReceiving<Message.Action>(Message.ID.TriggerHUDOn, OnTriggerHUDOn);
		MessageSystem.StopReceiving<Message.Action>(Message.ID.SharkDeath, OnSharkDeath);
	}
	public override void Init(PlayerHealth.Health healthData, float upperLimit)
	{
		base.Init(healthData, upperLimit);
		m_currentHealth = 0;

			// Glow children get m_glowUpperLimit as their upper limit, while the outline,
			// foreground and indicator below get 1.0. Each assigned child is set active and joins
			// the collective list, so later collective calls reach it; unassigned slots are
			// skipped.
			if (m_barGlow != null)
		{
			m_barGlow.Init(healthData, m_glowUpperLimit);
			m_barGlow.SetActive(true);
			AddToCollectiveList(m_barGlow);
		}
		if (m_barOutlineGlow != null)
		{
			m_barOutlineGlow.Init(healthData, m_glowUpperLimit);
			m_barOutlineGlow.SetActive(true);
			AddToCollectiveList(m_barOutlineGlow);
		}
		if (m_barOutline != null)
		{
			m_barOutline.Init(healthData, 1.0f);
			m_barOutline.SetActive(true);
			AddToCollectiveList(m_barOutline);
		}
		if (m_foreGround != null)
		{
			m_foreGround.Init(healthData, 1.0f);
			m_foreGround.SetActive(true);
			AddToCollectiveList(m_foreGround);
		}
		if (m_indicator != null)
		{
			m_indicator.Init(healthData, 1.0f);
			m_indicator.SetActive(true);
			AddToCollectiveList(m_indicator);
		}
	}
	public override void UpdateItem()
	{
		// Until the shark reference is valid, neither the fill nor the base update runs.
		if (!m_shark.IsValid)
			return;

		UpdateSizeBasedOnHealth();

		base.UpdateItem();
	}
	private void UpdateOnNewEat()
	{
		if (HealthData != null)
		{
			// Before prewarm the value is only recorded, so nothing is broadcast. After prewarm,
			// TriggerHUDOn is sent when health has risen since the last call or is at or above
			// Max.
			if (!PreWarm && !m_prewarmed)
			{
				m_currentHealth = HealthData.Value;
				return;
			}
			if (m_currentHealth < HealthData.Value || HealthData.Value >= HealthData.Max)
			{
				MessageSystem.Send(Message.ID.TriggerHUDOn);
			}
			m_currentHealth = HealthData.Value;
		}
	}
	private void UpdateBasedOnHealth()
	{
		if (HealthData != null)
		{
			if (!PreWarm && !m_prewarmed)
				return;

			// Example: with Max 100 and m_glowUpperLimit 0.3, TriggerHUDOn is sent on each call
			// while health is above 0 and below 30; zero health sends nothing.
			if (HealthData.Value < HealthData.Max * m_glowUpperLimit && HealthData.Value > 0)
			{
				MessageSystem.Send(Message.ID.TriggerHUDOn);
			}
		}
	}
	private void UpdateSizeBasedOnHealth()
	{
		if (HealthData != null)
		{
			float percentage = HealthData.Fraction;
			// Example: Fraction 0.5 with m_minFill 0.1 and m_maxFill 0.9 gives 0.1 + 0.5 × 0.8 =
			// 0.5, so m_minFill is the fill shown at a zero fraction.
			float percentageDifference = m_maxFill - m_minFill; // Percentage of the fill difference - we'll favour percentages from here 
			float newPercentage = m_minFill + (percentage * percentageDifference);
			// Health at or below zero empties the bar completely, even when m_minFill is above 0.
			if (HealthData.Value <= 0)
			{
				newPercentage = 0;
			}
			if (m_fillSprite == true)
			{
				// With no OverlayImage, fill-sprite mode changes nothing.
				if (OverlayImage)
				{
					OverlayImage.fillAmount = newPercentage;
				}
			}
			else
			{
				// Bar mode writes the raw health fraction to the width and keeps the current
				// height.
				Vector2 tempVector = m_rectTransform.sizeDelta;
				m_rectTransform.sizeDelta = new Vector2(percentage, tempVector.y);
			}
		}
	}

	private void UpdateItemsCollective()
	{
		if (!PreWarm && !m_prewarmed)
			return;
		// Runs UpdateItem on each assigned child in a fixed order, and only after prewarm.
		if (m_barGlow != null)
		{
			m_barGlow.UpdateItem();
		}
		if (m_barOutlineGlow != null)
		{
			m_barOutlineGlow.UpdateItem();
		}
		if (m_barOutline != null)
		{
			m_barOutline.UpdateItem();
		}
		if (m_foreGround != null)
		{
			m_foreGround.UpdateItem();
		}
		if (m_indicator != null)
		{
			m_indicator.UpdateItem();
		}
	}

	private void TriggerItemsBackOnCollective()
	{
		// Fades this bar, the outline, the foreground and the indicator back in; the two glow
		// children are not included.
		TriggerItemBackOn();
		if (m_barOutline != null)
		{
			m_barOutline.TriggerItemBackOn();
		}
		if (m_foreGround != null)
		{
			m_foreGround.TriggerItemBackOn();
		}
		if (m_indicator != null)
		{
			m_indicator.TriggerItemBackOn();
		}
	}
	private void TriggerHUDOn()
	{
		// OneShot resets loop counts across the collective list and FadeOnInactivity fades items
		// back in; both can apply on the same call.
		if (OneShot)
		{
			ResetLoopCountCollective();
		}
		if (FadeOnInactivity)
		{
			TriggerItemsBackOnCollective();
		}
	}
	private void OnDisplayDamage(Message.ID message, Message.Payload payload)
	{
		// Damage is not handled here directly; it is rebroadcast as TriggerHUDOn so that HUD
		// listeners react through one path, including this bar's OnTriggerHUDOn.
		MessageSystem.Send(Message.ID.TriggerHUDOn);
	}
	private void OnTriggerHUDOn(Message.ID message, Message.Payload payload)
	{
		// Ignored unless this item is both Enabled and Activated.
		if (Enabled && Activated)
		{
			TriggerHUDOn();
		}
	}
	private void OnSharkDeath(Message.ID message, Message.Payload payload)
	{
		// Hides the items that Init added to the collective list.
		DeActivateCollectiveList();
	}
}
