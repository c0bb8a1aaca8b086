/*
 * Gives a fish a bite attack that is checked every Update while a shark is set. When the shark is
 * in range it sends a FishBite message, queues the bite animation through ActionManager and
 * switches the fish to Fleeing. Start must run first so that the squared range is cached. The bite
 * animation then defers the swim animation by the bite clip's length.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Action)]
public class Bite : FishBehaviour<Bite>
{
	#region Data

	[SerializeField] private float m_distance;
	[SerializeField] private float m_damage;
	/// <summary>
	/// A negative value cuts hard between clips. Zero or more is a cross-fade time given as a
	/// fraction of the target clip's length.
	/// </summary>
	[SerializeField] private float m_crossFadeTime = -1f;

	private float m_sqrDistance;

	#endregion Data

	#region Creation

	#endregion Creation

	#region Methods

	public override void Start()
	{
		m_sqrDistance = m_distance * m_distance;
	}

	public override void Stop()
	{
		if(DebugDamageDisplay.Instance)
		{
			// The fish no longer shows as an attacker in the debug damage display.
			DebugDamageDisplay.Instance.UnregisterAttacker(fish);
		}
	}

	private void PlayBiteAnim()
	{
		var anim = fish.animation;
		if(anim)
		{
			var biteClip = anim.GetClip("Bite");
			if(biteClip != null)
			{
				if(m_crossFadeTime < 0f)
				{
					anim.Stop();
					anim.clip = biteClip;
					anim.Play();
				}
				else
				{
					// Example: 0.25 on a 2 s Bite clip cross-fades over 0.5 s.
					anim.CrossFade("Bite", m_crossFadeTime * biteClip.length);
				}

				ActionManager.Instance.DeferAction(PlayIdleAnim, biteClip.length);
			}
		}
		else
		{
			// For Animator rigs only the trigger is set, and no swim animation is deferred.
			var animator = fish.animator;
			if (animator) 
				animator.SetTrigger("Bite");
		}
	}

	private void PlayIdleAnim()
	{
		var anim = fish.animation;
		if(anim)
		{
			var swimClip = anim.GetClip("Swim");
			if(swimClip != null)
			{
				if(m_crossFadeTime < 0f)
				{
					anim.Stop();
					anim.clip = swimClip;
					anim.Play();
				}
				else
				{
					// BiteEnd, if present, starts at once and is then cross-faded into Swim.
					var biteEndClip = anim.GetClip("BiteEnd");
					if (biteEndClip != null)
					{
						anim.Stop();
						anim.clip = biteEndClip;
						anim.Play();
					}

					anim.CrossFade("Swim", m_crossFadeTime * swimClip.length);
					ActionManager.Instance.DeferAction(()=>
					{
						var swimClip2 = anim.GetClip("Swim");
						if (swimClip2 != null)
						{
							anim.Stop();
							anim.clip = swimClip;
							anim.Play();
						}
					}, swimClip.length);
				}
			}
		}
	}

	public override void Update(float dt)
	{
		if (fish != null && fish.CurrentShark)
		{
			if(DebugDamageDisplay.Instance)
			{
				DebugDamageDisplay.Instance.RegisterAttacker(fish, transform.position);
			}

			var strikePos = transform.position;
			var sharkPos = fish.CurrentShark.CurrentPosition;
			var offset = strikePos - sharkPos;

			// Squared lengths are compared to avoid a square root, so the shark must be strictly
			// inside m_distance.
			if (m_sqrDistance > offset.sqrMagnitude)
			{
				MessageSystem.Send(Message.ID.FishBite, 
					new Message.Payload.FishBite(fish.CurrentShark, fish.Data, m_damage));

				if(DebugDamageDisplay.Instance)
				{
					DebugDamageDisplay.Instance.RegisterDamage(transform.position, m_damage, fish.Data.DisplayName);
				}

				ActionManager.Instance.DeferAction(PlayBiteAnim);

				fish.SetState(Fish.State.Fleeing);
			}
		}
	}

	#endregion Methods
}
