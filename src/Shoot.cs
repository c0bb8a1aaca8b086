/*
 * Gives a fish a one-shot ranged attack. Update waits until the shark is within m_distance,
 * records debug damage, queues the bite animation and marks the shot as fired, so nothing more
 * happens until Start runs again. The animation then schedules both the return to swimming, which
 * also sets Fleeing, and a coroutine that fires the child ProjectileSpawner partway through the
 * clip.
 */
using System.Collections;
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Action)]
public class Shoot : FishBehaviour<Shoot>
{
	#region Data

	[SerializeField] private float m_distance;
	[SerializeField] private float m_damage;
	[SerializeField] private float m_projectileTime;

	private float m_sqrDistance;
	private bool m_hasFired;

	#endregion Data

	#region Creation

	#endregion Creation

	#region Methods

	public override void Start()
	{
		m_sqrDistance = m_distance * m_distance;
		m_hasFired = false;
	}

	public override void Stop()
	{
		if (DebugDamageDisplay.Instance)
		{
			DebugDamageDisplay.Instance.UnregisterAttacker(fish);
		}
	}

	public override void Update(float dt)
	{
		if (fish != null && fish.CurrentShark && !m_hasFired)
		{
			if (DebugDamageDisplay.Instance)
			{
				DebugDamageDisplay.Instance.RegisterAttacker(fish, transform.position);
			}

			var strikePos = transform.position;
			var sharkPos = fish.CurrentShark.CurrentPosition;
			var offset = strikePos - sharkPos;

			if (m_sqrDistance > offset.sqrMagnitude)
			{
				if (DebugDamageDisplay.Instance)
				{
					DebugDamageDisplay.Instance.RegisterDamage(transform.position, m_damage, fish.Data.DisplayName);
				}

				// Without an Animation in the children or a Bite clip, no projectile is fired and
				// the state does not change.
				ActionManager.Instance.DeferAction(PlayBiteAnim);

				m_hasFired = true;
			}
		}
	}

	private IEnumerator HandleWaitForShoot(float t)
	{
		yield return new WaitForSeconds(t);
		var spawner = fish.RootTransform.GetComponentInChildren<ProjectileSpawner>();
		if (spawner != null)
		{
			spawner.Fire();
		}
	}

	private void PlayBiteAnim()
	{
		var anim = fish.RootTransform.GetComponentInChildren<Animation>();
		if (anim)
		{
			var biteClip = anim.GetClip("Bite");
			if (biteClip != null)
			{
				anim.Stop();
				anim.clip = biteClip;
				anim.Play();

				ActionManager.Instance.DeferAction(PlayIdleAnim, biteClip.length);
				// Example: m_projectileTime 0.5 on a 2 s clip fires after 1 s.
				ActionManager.Instance.StartCoroutine(HandleWaitForShoot(biteClip.length * m_projectileTime));
			}
		}
	}

	private void PlayIdleAnim()
	{
		var anim = fish.RootTransform.GetComponentInChildren<Animation>();
		if (anim)
		{
			var swimClip = anim.GetClip("Swim");
			if (swimClip != null)
			{
				anim.Stop();
				anim.clip = swimClip;
				anim.Play();
			}
		}

		// Fleeing is set even when there is no Animation or Swim clip.
		fish.SetState(Fish.State.Fleeing);
	}

	#endregion Methods
}
