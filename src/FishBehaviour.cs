using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

//	template class for the generic fish behaviours in the game.
public class FishBehaviour<TBehaviour> : IFishBehaviour where TBehaviour : IFishBehaviour, new()
{
	//	unity trick for seeing how all the fields work
	private static Dictionary<string, FieldInfo> s_serialisedFields = null;

	//	sets up access for the serialisable fields in all the base classes so behaviours can inherit both ways
	static FishBehaviour()
	{
		// The field table is filled once per closed generic type and the factory registered at the
		// same time, so a behaviour is only creatable after its static constructor has run.
		SetupFields(new Type[] { typeof(TBehaviour), typeof(FishBehaviour<TBehaviour>) });
		AddFactory(typeof(TBehaviour), CreateInstance);
	}

	protected FishBehaviour()
	{
	}

	//	creates a behaviour
	private static IFishBehaviour CreateInstance()
	{
		// Requires a public parameterless constructor on TBehaviour, which the new() constraint
		// enforces.
		return Activator.CreateInstance<TBehaviour>();
	}
	
	//	sets up how to see all the serialisable fields in the classes so Unity will set them.
	private static void SetupFields(Type[] types)
	{
		if (s_serialisedFields == null)
		{
			s_serialisedFields = new Dictionary<string, FieldInfo>();

			// Query all serialised fields via reflection
			foreach (Type t in types)
			{
				// Private fields of base classes are not returned by reflection here, which is why
				// FishBehaviour itself is scanned as a second type.
				FieldInfo[] fields = t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy);
				
				foreach (FieldInfo field in fields)
				{
					var attributes = field.GetCustomAttributes(typeof(SerializeField), true);
					
					// The first field found with a given name wins, so a field on TBehaviour hides
					// a same-named one in the base.
					if (attributes.Length > 0 && !s_serialisedFields.ContainsKey(field.Name))
						s_serialisedFields.Add(field.Name, field);
				}
			}
		}
	}

	//	set a serialsed value by name(required as we are not using the normal retrieval of Unity to get the fields)
	public override void Set<T>(string name, T value)
	{
		// Unknown names are ignored silently; a type mismatch between T and the field type throws
		// from SetValue.
		if (s_serialisedFields.ContainsKey(name))
		{
			s_serialisedFields[name].SetValue(this, value);
		}
	}

	//	unity only access
	[SerializeField]
	private float m_changeDirectionMinTime = 1f;
	[SerializeField]
	private float m_changeDirectionMaxTime = 3f;
	[SerializeField]
	private float m_maxDirectionChange = 180.0f;

	//	default fields in the fish basic behaviour to allow for dynamic sized arrays in a fish
	//	These need to be non-private so they can be set by the FishLogic and Unity need them to be Serialised so it
	//	can load them in
	[SerializeField]
	protected float m_turnSpeed;
	/// <summary>
	/// m_timeToChangeDirection counts down to the next direction change; at zero or below a new direction is picked.
	/// </summary>
	protected float m_timeToChangeDirection;
	protected float m_rotationLerpTime;
	//	local fields to store current state
	protected Quaternion m_targetRotation = Quaternion.identity;
	private bool m_isReturningToGroup = false;

	protected float CalculateTimeToChangeDirection()
	{
		return MT.Rand.Range(m_changeDirectionMinTime, m_changeDirectionMaxTime);
	}

	//	rotational handling
	protected void UpdateStandardRotation(float dt)
	{
		Quaternion targetRotation = m_targetRotation;
		// Checked before decrementing, so the turn ends on the frame after the timer crosses zero.
		bool finishedTurn = m_timeToChangeDirection <= 0.0f;
		m_timeToChangeDirection -= dt;
		bool isInsideGroup = IsInsideGroup();
		// Leaving the group area overrides the timer once; the flag prevents re-aiming every frame
		// while still outside.
		if (!isInsideGroup && !m_isReturningToGroup)
		{
			//we're not heading back on track so lets do that
			m_targetRotation = CalculateDirectionToGroup(group.Position);
			m_rotationLerpTime = 0;
			m_isReturningToGroup = true;
		}
		else if(finishedTurn)
		{
			//we've timed out so we need to head in a new direction
			m_targetRotation = CalculateDirection();
			m_timeToChangeDirection = CalculateTimeToChangeDirection();
			m_rotationLerpTime = 0.0f;
			m_isReturningToGroup = false; 
		}

		// Slerp runs until m_turnSpeed times elapsed time passes 1, e.g. m_turnSpeed 2 finishes the turn after about
		// 0.5 seconds; after that the rotation stays unchanged.
		if (m_rotationLerpTime * m_turnSpeed <= 1.0f)
		{
			m_rotationLerpTime += dt;
			targetRotation = Quaternion.Slerp(transform.rotation, m_targetRotation, m_turnSpeed * m_rotationLerpTime);
		}

		transform.rotation = targetRotation;
	}

	//	functions for the behaviours
	protected virtual Quaternion CalculateDirection() { return Quaternion.identity; }
	protected Quaternion CalculateRandomDirection(bool x, bool y, bool z)
	{
		// Each enabled axis gets an independent angle in plus or minus m_maxDirectionChange
		// degrees; disabled axes stay at zero.
		float xValue = x ? MT.Rand.Range(-m_maxDirectionChange, m_maxDirectionChange) : 0.0f;
		float yValue = y ? MT.Rand.Range(-m_maxDirectionChange, m_maxDirectionChange) : 0.0f;
		float zValue = z ? MT.Rand.Range(-m_maxDirectionChange, m_maxDirectionChange) : 0.0f;

		return Quaternion.Euler(xValue, yValue, zValue);
	}
	protected Quaternion CalculateDirectionToGroup(Vector3 groupPosition)
	{
		// Fails to give a direction when the fish sits exactly on the group position, since the
		// look vector is zero.
		return Quaternion.LookRotation(groupPosition - transform.position, Vector3.up);
	}
	protected bool IsInsideGroup()
	{
		bool ret = true;
		// Without a group every position counts as inside, so the fish never switches to
		// returning.
		if (group != null)
		{
			ret = group.IsInside(transform.position);
		}
		return ret;
	}
}
