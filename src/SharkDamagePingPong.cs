/*
 * Tints the shark's skinned mesh toward a damage, poison or low-health colour and back, repeating
 * for m_loopTimes cycles. A message or low health sets m_active and calls TriggerLerp(true);
 * LerpToColour hands over to LerpFromColour when it completes, and LerpFromColour either starts
 * the next cycle or clears m_active. While a pulse is running, further hits only reset the cycle
 * count. EndGame restores the original colour, stops the coroutines and prevents further
 * low-health pulses.
 */
using ObneTo.Gameplay.Data;
using ObneTo.Action.Characters.Features.Health;
using ObneTo.Action.Sharks;
using ObneTo.Messaging;
using System.Collections;
using UnityEngine;

public class SharkDamagePingPong : MonoBehaviour
{
	[SerializeField, Tooltip("Amount of time to loop the colour.")]
	private float m_loopTimes;
	[Tooltip("The length of time the colour takes to reach the colour.")]
	[SerializeField]
	private float m_timeToColour;
	[SerializeField, Tooltip("Animation Curve to follow for lerping to the target colour.")]
	private AnimationCurve m_lerpToColourCurve;
	[SerializeField, Tooltip("The length of time the colour takes Lerp to the original colour.")]
	private float m_timeFromColour;
	[Tooltip("Animation Curve to follow for lerping to the original colour")]
	[SerializeField]
	private AnimationCurve m_lerpFromColourCurve;
	[SerializeField]
	private Color m_damageColor;
	[SerializeField]
	private Color m_poisonColor;
	[SerializeField, Tooltip("Upper Limit to trigger the shark when he's dieing.")]
	private float m_dieingUpperLimit = .15f;
	private Material m_mat;
	private Color m_originalColour;
	private Color m_targetColor;
	private bool m_active;
	private float m_startLerpTime;
	/// <summary>
	/// Number of completed to-and-back cycles in the current pulse; each new hit resets it to 0.
	/// </summary>
	private float m_currentLoopTimes;
	private bool m_gameEnded;
	DataRef<Shark> m_shark = new DataRef<Shark>();
	DataRef<PlayerHealth.Health> m_healthData = new DataRef<PlayerHealth.Health>();

	private void Awake()
	{
		MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnEndGame);
		// m_gameEnded is still false during Awake, so both subscriptions are made here.
		if (!m_gameEnded)
		{
			MessageSystem.Receive<Message.Action>(Message.ID.DisplayDamage, OnDisplayDamage);
			MessageSystem.Receive<Message.Action>(Message.ID.DisplayPoison, OnPoison);
		}
		SkinnedMeshRenderer mesh = GetComponent<SkinnedMeshRenderer>();
		if (mesh != null)
		{
			// A new Material gives this renderer its own instance, so colour changes affect only
			// this mesh; m_mat stays null when there is no SkinnedMeshRenderer.
			m_mat = new Material(mesh.material);
			mesh.material = m_mat;
			m_originalColour = m_mat.color;
		}
	}

	private void Update()
	{
		// Low health starts a red pulse whenever no pulse is running, so it repeats while health
		// stays under the limit, until the game ends.
		if (m_healthData.IsValid && m_healthData.Data.Fraction < m_dieingUpperLimit && !m_active && !m_gameEnded)
		{
			m_active = true;
			m_targetColor = Color.red;
			m_currentLoopTimes = 0;
			TriggerLerp(true);
		}
	}

	private void OnDestroy()
	{
		MessageSystem.StopReceiving<Message.Action>(Message.ID.DisplayDamage, OnDisplayDamage);
		MessageSystem.StopReceiving<Message.Action>(Message.ID.DisplayPoison, OnPoison);
		MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnEndGame);
		StopAllCoroutines();
	}
	private void OnDisplayDamage(Message.ID message, Message.Payload payload)
	{
		if (!m_active)
		{
			m_active = true;
			m_targetColor = m_damageColor;
			m_currentLoopTimes = 0;
			TriggerLerp(true);
		}
		else
		{
			// A hit during a running pulse keeps the current colour and restarts the cycle count,
			// so the pulse runs another m_loopTimes cycles counted from the current one.
			m_currentLoopTimes = 0;
		}
	}
	private void OnPoison(Message.ID message, Message.Payload payload)
	{
		if (!m_active)
		{
			m_active = true;
			m_targetColor = m_poisonColor;
			m_currentLoopTimes = 0;
			TriggerLerp(true);
		}
		else
		{
			m_currentLoopTimes = 0;
		}
	}
	private void TriggerLerp(bool lerpToColour)
	{
		// Both directions measure from this start time, so each half-cycle restarts the clock.
		m_startLerpTime = GameTime.time;
		if (lerpToColour)
		{
			if (gameObject != null)
			{
				StartCoroutine(LerpToColour());
			}
		}
		else
		{
			if (gameObject != null)
			{
				StartCoroutine(LerpFromColour());
			}
		}
	}
	private IEnumerator LerpToColour()
	{
		// The loop is left through the break once percentage reaches 1, which starts the return
		// leg. Example: m_timeToColour 0.5 with 0.25 s elapsed gives a percentage of 0.5, which is
		// evaluated on the curve to weight the blend.
		while (m_startLerpTime - GameTime.time <= m_timeToColour)
		{
			float timeTaken = GameTime.time - m_startLerpTime;
			float percentage = (timeTaken) / m_timeToColour;
			float curveValue = m_lerpToColourCurve.Evaluate(percentage);
			if (m_mat != null)
			{
				m_mat.color = Color.Lerp(m_originalColour, m_targetColor, curveValue);
			}
			if (percentage >= 1)
			{
				TriggerLerp(false);
				break;
			}
			yield return null;
		}
		yield return null;
	}
	private IEnumerator LerpFromColour()
	{
		while (m_startLerpTime - GameTime.time <= m_timeFromColour)
		{
			float timeTaken = GameTime.time - m_startLerpTime;
			float percentage = (timeTaken) / m_timeFromColour;
			float curveValue = m_lerpFromColourCurve.Evaluate(percentage);
			m_mat.color = Color.Lerp(m_targetColor, m_originalColour, curveValue);
			if (percentage >= 1)
			{
				// Example: m_loopTimes 3 runs three to-and-back cycles and then clears m_active,
				// so Update or a message can start a new pulse.
				m_currentLoopTimes++;
				if (m_currentLoopTimes < m_loopTimes)
				{
					TriggerLerp(true);
				}
				else
				{
					m_active = false;
				}
				break;
			}
			yield return null;
		}
		yield return null;
	}
	private void TriggerEndGame()
	{
		m_mat.color = m_originalColour;
		m_currentLoopTimes = 0;
		m_active = false;
		// Setting m_gameEnded stops Update from starting new low-health pulses, and
		// StopAllCoroutines ends any lerp in progress.
		m_gameEnded = true;
		StopAllCoroutines();
	}
	private void OnEndGame(Message.ID message, Message.Payload payload)
	{
		// Only the damage subscription is dropped here; the poison and end-game handlers stay
		// registered until OnDestroy.
		MessageSystem.StopReceiving<Message.Action>(Message.ID.DisplayDamage, OnDisplayDamage);
		TriggerEndGame();
	}
}
