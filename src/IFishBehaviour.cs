using UnityEngine;
using System.Collections.Generic;
using System;


//	interface for the final added IFish behaviours
public class IFishBehaviour
{
	//	since Transform is a unity object we need to copy the functionality
	public class Transform
	{
		/// <summary>
		/// Plain data copy of the Unity transform fields so a behaviour can be driven without
		/// touching the engine object.
		/// </summary>
		private Quaternion m_rotation;
		
		public Quaternion rotation
		{
			get { return m_rotation; }
			set { m_rotation = value; }
		}
		
		private Quaternion m_localRotation;
		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}
		
		private Vector3 m_position;
		public Vector3 position
		{
			get { return m_position; }
			set { m_position = value; }
		}
		
		private float m_distanceToShark;
		/// <summary>
		/// Holds a squared distance, so compare it with squared thresholds rather than plain
		/// distances.
		/// </summary>
		public float sqrDistance
		{
			get { return m_distanceToShark; }
			set { m_distanceToShark = value; }
		}
		
		private Vector3 m_localPosition;
		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}
		
		private Vector3 m_localCameraPosition;
		public Vector3 localCameraPosition
		{
			get { return m_localCameraPosition; }
			set { m_localCameraPosition = value; }
		}
	};
	
	public Transform transform;
	
	//	to allow backward referencing to the parent group
	public FishFlock group;
	public FishLogic fish;
	
	//	Start behaviour handling
	//	is also used to reset when respawned
	public virtual void Start() {}
	
	//	update behaviour
	public virtual void Update(float dt) {}
	
	//	stop behaviour handling
	public virtual void Stop() {}
	
	//	for when fish collide with each other
	public virtual void OnCollisionDetect() {}
	
	//	following code is there for creation of the various behaviour classes.
	//	Enums define the BehaviourType for the systems, just to allow for simpler management.
	//	Each behaviour essentially provides its own factory at start of code, which is then instantiated
	//	as behaviours get in. Fortunately these will stay from level to level so amount of creation is
	//	limited to maximum number of types there are of behaviour.
	//
	public enum BehaviourType
	{
		Motion = 0,
		Direction,
		Transition,
		Action,
	};
	
	//	Delegate for factory pattern
	protected delegate IFishBehaviour BehaviourFactory();
	/// <summary>
	/// Keyed by the behaviour's type name; a later registration under the same name replaces the
	/// earlier factory.
	/// </summary>
	private static Dictionary<string, BehaviourFactory> s_factories = new Dictionary<string, BehaviourFactory>();
	
	//	create behaviour from our factory pattern
	public static IFishBehaviour Create(string type)
	{
		// Returns null when no factory is registered for the name, so callers must handle a null
		// behaviour.
		IFishBehaviour behaviour = null;
		if (s_factories.ContainsKey(type))
			behaviour = s_factories[type]();
		else
		{		
			Debug.LogErrorFormat("Attempting to create behaviour of type {0}", type);
		}
		return behaviour;
	}
	
	//	empty functions for generic setting
	public virtual void Set<T>(string name, T value)
	{
	}
	
	//	internal usage for the behaviour factory methods
	protected static void AddFactory(Type type, BehaviourFactory factory)
	{
		// The key is the short type name, so two behaviour classes with the same name in different
		// namespaces overwrite each other.
		s_factories[type.Name] = factory;
	}

	//	we need to be able to set the initial static declarations in the Fish Behaviours so Unity will allow the setting of serialised fields
	//	unfortunately this means it's easier just to run with a StaticInitialiser rather than try a static constructor
	private class Initialiser : StaticInitialiser.Initialiser<IFishBehaviour>
	{
	}
}
