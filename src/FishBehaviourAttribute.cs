using UnityEngine;
using System;

/// <summary>
/// Allows a behaviour to specify its behaviour type.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class FishBehaviourAttribute : System.Attribute {
	/// <summary>
	/// The type argument is not stored, so the attribute only marks the class.
	/// </summary>
	public FishBehaviourAttribute(IFishBehaviour.BehaviourType type) { }
}
