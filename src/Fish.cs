/*
 * Holds a fish's Inspector data: behaviour specs per state, display name, audio and gib assets,
 * and the level thresholds that decide eating, fleeing and attacking. Behaviours ask it through
 * ShouldFlee and ShouldAttack with a shark's type cast to int, and CanBeEaten adds the eat level
 * to Edible's own test.
 */
using System;
using UnityEngine;

public class Fish : Edible
{
	#region Classes 

	/// <summary>
	/// A behaviour type name with its named float settings.
	/// </summary>
	[Serializable]
	public class FishSpec
	{
		[Serializable]
		public class FloatValue
		{
			#region Data

			[SerializeField] private float m_value;
			[SerializeField] private string m_name = string.Empty;

			#endregion

			#region Properties

			public string Name { get { return m_name; } }
			public float Value { get { return m_value; } }
			#endregion
		}

		#region Data

		[SerializeField] private FloatValue[] m_values;
		[SerializeField] private string m_type = string.Empty;

		#endregion

		#region Properties

		public string Type { get { return m_type; } }
		public FloatValue[] Values { get { return m_values; } }
		#endregion
	}

	#endregion Classes

	/// <summary>
	/// MAX follows the real states and can serve as a count or bound.
	/// </summary>
	public enum State
	{
		None = 0,
		Idle,
		Fleeing,
		Attacking,
		MAX
	}

	public enum Type
	{
		Small = 0,
		Medium,
		Large,
		Soft,
		Hard,
		Giant
	}

	#region Data

    [SerializeField, Tooltip("Behaviours the fish will have when idle")]
    private FishSpec[] m_behaviourIdle;
    [SerializeField, Tooltip("Behaviours the fish will have when fleeing")]
    private FishSpec[] m_behaviourFleeing;
	[Tooltip("Behaviours the fish will have when attacking"), SerializeField]
	private FishSpec[] m_behaviourAttacking;

    [SerializeField, Tooltip("Fish Display Name")]
    private string m_displayName;

    [SerializeField, Tooltip("What kind of fish this is for audio purposes")]
    private Type m_fishType;

    [SerializeField, Tooltip("Object to spawn if this fish is eaten")]
    private GameObject m_gibs;
    
	[Tooltip("Audio Cue for when this fish attacks the player."), SerializeField]
	private SFXSystem.AudioCue m_attackAudio;

	[Tooltip("Attack regardless of whether the game rule allows it"), SerializeField]
	private bool m_attackAlways = false;

	[Tooltip("Level at which the fish will flee from a shark")]
    [SerializeField] private int m_fleeLevel = 3;
	[SerializeField, Tooltip("Level at which the fish will attack a shark")]
	private int m_attackLevel = 8;
    [SerializeField, Tooltip("Level at which a fish can be eaten by a shark")]
    private int m_eatLevel = 3;

    [SerializeField, Tooltip("Whether this fish will be sucked towards the shark's mouth when eaten")]
    private bool m_isSuckable = true;

    #endregion Data

    #region Properties

    public Type fishType { get { return m_fishType; } }

	public FishSpec[] behaviourIdle { get { return m_behaviourIdle; } }

	public FishSpec[] behaviourFleeing { get { return m_behaviourFleeing; } }

	public FishSpec[] behaviourAttacking { get { return m_behaviourAttacking; } }

	public GameObject gibs { get { return m_gibs; } }

    public string DisplayName { get { return m_displayName; } }

	public int EatLevel { get { return m_eatLevel; } }

    public int FleeLevel { get { return m_fleeLevel; } }

	public int AttackLevel { get { return m_attackLevel;} }

	#endregion Properties

	#region Methods

	/// <summary>
	/// Both tests must pass. Example: EatLevel 3 lets a shark whose type casts to 3 or higher eat
	/// the fish.
	/// </summary>
	public override bool CanBeEaten(Shark shark)
	{
		return base.CanBeEaten(shark) && ( (int)shark.Type >= EatLevel); 
	}

    public bool ShouldFlee(int level)
    {
        // Example: with FleeLevel 3, levels 3 and above flee.
        return level >= FleeLevel;
    }

	public bool ShouldAttack(int level)
	{
        // Attack needs the game rule or m_attackAlways, plus a level at or below AttackLevel. An
        // AttackLevel of zero or less never attacks. Example: AttackLevel 8 and level 5 attack
        // once allowed.
        return (m_attackAlways || RuleAgro.AgroFish) && (level <= AttackLevel) && (AttackLevel > 0);
	}

    public bool IsSuckable { get { return m_isSuckable; } }

	public SFXSystem.AudioCue AttackAudio { get { return m_attackAudio; } }

	#endregion Methods
}
