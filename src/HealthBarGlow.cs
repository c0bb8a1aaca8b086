/*
 * Glow layer for the health bar. On each UpdateItem it resizes its fill from the health fraction,
 * unless it is an outline, and while health is low but above zero it keeps restarting its loop or
 * fade so that it stays visible. It also flashes on DisplayDamage while Enabled.
 */
using ObneTo.Gameplay.Data;
using ObneTo.Action.Sharks;
using ObneTo.Messaging;
using UnityEngine;

public class HealthBarGlow : HUDItem
{
	[SerializeField, Tooltip("Overlay Opacity increase")]
	private AnimationCurve m_opacityCurve;
	[Tooltip("Flag to check whether the glow element is an outline or not")]
	[SerializeField]
	private bool m_isOutline;
	[SerializeField, Tooltip("Flag for Radial, or Bar")]
	private bool m_radialFill = false;
	[Tooltip("Percentage of fill that the minimum value starts at (If the texture has no alpha segments on it this should be 0.")]
	[SerializeField]
	private float m_minFill;
	[SerializeField, Tooltip("Percentage of max fill")]
	private float m_maxFill;

	public override void Start()
	{
		base.Start();
		MessageSystem.Receive<Message.Action>(Message.ID.DisplayDamage, OnDisplayDamage);
	}
	private void OnDestroy()
	{
		MessageSystem.StopReceiving<Message.Action>(Message.ID.DisplayDamage, OnDisplayDamage);
	}
	public override void UpdateItem()
	{
		// Outline glows keep their size, and only the bar glow tracks health.
		if (!m_isOutline)
		{
			UpdateWidthBasedOnHealth();
		}
		UpdateBasedOnHealth();

		base.UpdateItem();
	}

	private void UpdateBasedOnHealth()
	{
		if (HealthData != null)
		{
			// UpperLimit is a fraction of Max. With Max 100 and UpperLimit 0.3, the glow
			// retriggers on every update while health is between 0 and 30, both excluded.
			float upperLimit = HealthData.Max * UpperLimit;
			if (HealthData.Value < upperLimit && HealthData.Value > 0)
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
	}
	private void UpdateWidthBasedOnHealth()
	{
		if (HealthData != null)
		{
			float percentage = HealthData.Fraction;
			float percentageDifference = m_maxFill - m_minFill; // Percentage of the fill difference - we'll favour percentages from here 
			// This uses the same mapping as the health bar: a fraction of 0.25 with min 0 and max
			// 1 gives 0.25, and health at or below zero gives 0.
			float newPercentage = m_minFill + (percentage * percentageDifference);
			if (HealthData.Value <= 0)
			{
				newPercentage = 0;
			}
			if (m_radialFill == true)
			{
				OverlayImage.fillAmount = newPercentage;
			}
			else
			{
				// Bar mode writes the raw fraction to this object's own RectTransform width and
				// keeps the height.
				Vector2 tempVector = gameObject.GetComponent<RectTransform>().sizeDelta;
				gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(percentage, tempVector.y);
			}
		}
	}

	private void TriggerDisplayDamage()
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
	private void OnDisplayDamage(Message.ID message, Message.Payload payload)
	{
		// Damage flashes are ignored while the item is not Enabled.
		if (Enabled)
		{
			TriggerDisplayDamage();
		}
	}
}
