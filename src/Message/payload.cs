/*
 * Message payloads: each nested class derives from Payload and carries a few values for one kind
 * of message. MessageSystem.Send takes a Message.Payload and passes it unchanged to each receiver,
 * so a receiver casts it to the subclass it expects; Send(message) with no payload passes null, so
 * a payload may be absent. Every field is set only in a constructor and read through a getter with
 * no setter. Fields that hold Transforms, arrays or other objects still point to things that other
 * code can change after the message is built.
 */
namespace Message
{
    public class Payload
    {
        public Payload()
        {
        }

        /// <summary>
        /// Names a Shark.SharkType to spawn plus an IsCurrent flag. The one-argument constructor
        /// sets IsCurrent to true, while the two-argument one takes it from the caller.
        /// </summary>
        public class SpawnShark : Payload
        {
            private Shark.SharkType m_type;
            private bool m_isCurrent;

            public SpawnShark(Shark.SharkType type)
            {
                m_type = type;
                m_isCurrent = true;
            }

            public SpawnShark(Shark.SharkType type, bool isCurrent)
            {
                m_type = type;
                m_isCurrent = isCurrent;
            }

            public Shark.SharkType Type
            {
                get { return m_type; }
            }

            public bool IsCurrent
            {
                get { return m_isCurrent; }
            }
        }

        //Used to pass back a reference to a newly spawned shark from an affector
        public class NewShark : Payload
        {
            /// <summary>
            /// Shark returns whatever the constructor was given; nothing here checks it for null.
            /// </summary>
            private Shark m_shark;

            public NewShark(Shark shark)
            {
                m_shark = shark;
            }

            public Shark Shark
            {
                get { return m_shark; }
            }
        }

        /// <summary>
        /// Pairs a Vector3 position with an int value. Both are stored as given, with no range
        /// check, so zero or negative values pass through unchanged.
        /// </summary>
        public class CollectValue : Payload
        {
            private UnityEngine.Vector3 m_position;
            private int m_value;

            public CollectValue(UnityEngine.Vector3 position, int value)
            {
                m_position = position;
                m_value = value;
            }

            public UnityEngine.Vector3 Position
            {
                get { return m_position; }
            }

            public int Value
            {
                get { return m_value; }
            }
        }

        //Used for updating the UI timer for each level.
        public class TimerUpdate : Payload
        {
            /// <summary>
            /// The float is stored exactly as passed; units and formatting are left to whoever
            /// reads Time.
            /// </summary>
            private float m_time;

            public TimerUpdate(float time)
            {
                m_time = time;
            }

            public float Time
            {
                get { return m_time; }
            }
        }

        //Used for updating percent of level done based on (distance left/level distance)
        public class TravelDistance : Payload
        {
            /// <summary>
            /// Only carries the float: nothing here computes the ratio described above or clamps
            /// the value to any range.
            /// </summary>
            private float m_distance;

            public TravelDistance(float distance)
            {
                m_distance = distance;
            }

            public float Distance
            {
                get { return m_distance; }
            }
        }

        /// <summary>
        /// Carries a location name as a string; a null name is stored and returned unchanged.
        /// </summary>
        public class EnterLocation : Payload
        {
            private string m_location;

            public EnterLocation(string location)
            {
                m_location = location;
            }

            public string Location
            {
                get { return m_location; }
            }
        }

        /// <summary>
        /// A general-purpose carrier for one bool, read through the lower-case boolean property;
        /// its meaning depends on the message ID it is sent with.
        /// </summary>
        public class BooleanPayload : Payload
        {
            private bool m_boolean;

            public BooleanPayload(bool boolean)
            {
                m_boolean = boolean;
            }

            public bool boolean
            {
                get { return m_boolean; }
            }
        }

        /// <summary>
        /// Carries one Edible.EdibleTypes value, read through the lower-case edible property.
        /// </summary>
        public class EdibleEaten : Payload
        {
            private Edible.EdibleTypes m_edible;

            public EdibleEaten(Edible.EdibleTypes edible)
            {
                m_edible = edible;
            }

            public Edible.EdibleTypes edible
            {
                get { return m_edible; }
            }
        }

        /// <summary>
        /// Stores the collider's position as a Vector3 rather than the collider itself; Vector3 is
        /// a struct, so the value is copied when the payload is built.
        /// </summary>
        public class Force180Turn : Payload
        {
            private UnityEngine.Vector3 m_colliderPosition;

            public Force180Turn(UnityEngine.Vector3 colliderPosition)
            {
                m_colliderPosition = colliderPosition;
            }

            public UnityEngine.Vector3 colliderPosition
            {
                get { return m_colliderPosition; }
            }
        }

        /// <summary>
        /// Bundles a MissionsManager with two Transforms for panel and shark placement. The
        /// Transforms are references, so a receiver sees their state when it runs, not a snapshot
        /// taken when the message was built.
        /// </summary>
        public class RepositionCameraOnMission : Payload
        {
            private MissionsManager m_manager;
            private UnityEngine.Transform m_panelPlacement;
            private UnityEngine.Transform m_sharkPlacement;

            public RepositionCameraOnMission(MissionsManager manager, UnityEngine.Transform panelPlacement, UnityEngine.Transform sharkPlacement)
            {
                m_manager = manager;
                m_panelPlacement = panelPlacement;
                m_sharkPlacement = sharkPlacement;
            }

            public MissionsManager manager
            {
                get { return m_manager; }
            }
            public UnityEngine.Transform panelPlacement
            {
                get { return m_panelPlacement; }
            }
            public UnityEngine.Transform sharkPlacement
            {
                get { return m_sharkPlacement; }
            }
        }

        public class ReceiveFloatParams : Payload
        {
            private float[] m_floats;

            /// <summary>
            /// With params, a caller that passes no values gets an empty array, and a caller that
            /// passes an existing array has that same array stored, so later changes to it show up
            /// in floats; an explicit null is stored as null.
            /// </summary>
            public ReceiveFloatParams(params float[] floats)
            {
                m_floats = floats;
            }

            public float[] floats
            {
                get { return m_floats; }
            }
        }

        /// <summary>
        /// Unlike SpawnShark, this type has a single constructor, so IsCurrent must always be
        /// given. Position and rotation are Unity structs, copied in at construction.
        /// </summary>
        public class SpawnSharkPlus : Payload
        {
            private Shark.SharkType m_type;
            private bool m_isCurrent;
            private UnityEngine.Vector3 m_position;
            private UnityEngine.Quaternion m_rotation;

            public SpawnSharkPlus(Shark.SharkType type, bool isCurrent, UnityEngine.Vector3 position, UnityEngine.Quaternion rotation)
            {
                m_type = type;
                m_isCurrent = isCurrent;
                m_position = position;
                m_rotation = rotation;
            }

            public Shark.SharkType Type
            {
                get { return m_type; }
            }

            public bool IsCurrent
            {
                get { return m_isCurrent; }
            }

            public UnityEngine.Vector3 position
            {
                get { return m_position; }
            }

            public UnityEngine.Quaternion rotation
            {
                get { return m_rotation; }
            }
        }

        /// <summary>
        /// Names the one MusicManager.Tracks value that this message carries.
        /// </summary>
        public class PlayMusicPayload : Payload
        {
            private MusicManager.Tracks m_track;

            public PlayMusicPayload(MusicManager.Tracks track)
            {
                m_track = track;
            }

            public MusicManager.Tracks track
            {
                get { return m_track; }
            }
        }

        public class PlayStingPayload : Payload
        {
            private MusicManager.Stings m_sting;
            private float m_volume;

            /// <summary>
            /// A volume that is left out is stored as -1, so receivers get -1, not 0, when the
            /// sender gave none.
            /// </summary>
            public PlayStingPayload(MusicManager.Stings sting, float volume = -1)
            {
                m_sting = sting;
                m_volume = volume;
            }

            public MusicManager.Stings sting
            {
                get { return m_sting; }
            }

            public float volume
            {
                get { return m_volume; }
            }
        }
		
	    /// <summary>
	    /// Carries a Transform reference rather than copied values. MessageSystem defers sends from
	    /// worker threads to its next Update, so what a receiver reads can lag the send by a frame.
	    /// </summary>
	    public class SpawnTransform : Payload
        {
            private UnityEngine.Transform m_transform;

            public SpawnTransform(UnityEngine.Transform transform)
            {
                m_transform = transform;
            }

            public UnityEngine.Transform Transform
            {
                get { return m_transform; }
            }
        }

        /// <summary>
        /// Has the same shape as NewShark but is a distinct type, so receivers can tell the two
        /// apart by type as well as by message ID.
        /// </summary>
        public class DespawnShark : Payload
        {
            private Shark m_shark;

            public DespawnShark(Shark shark)
            {
                m_shark = shark;
            }

            public Shark Shark
            {
                get { return m_shark; }
            }
        }

        // Used to pass data between damage component and player movement component
        public class FishBite : Payload
        {
            private Shark m_target;
            private Fish m_fish;
            private float m_damage;

            /// <summary>
            /// Arguments are stored in the order target, fish, damage. No value is validated, so a
            /// null target or fish, or a zero or negative damage, passes through.
            /// </summary>
            public FishBite(Shark target, Fish fish, float damage)
            {
                m_target = target;
                m_fish = fish;
                m_damage = damage;
            }

            public Shark Target
            {
                get { return m_target; }
            }

            public Fish Fish
            {
                get { return m_fish; }
            }

            public float Damage
            {
                get { return m_damage; }
            }
        }

        /// <summary>
        /// Has the same shape as SpawnTransform: one Transform reference, sent under its own type.
        /// </summary>
        public class DebugTeleport : Payload
        {
            private UnityEngine.Transform m_transform;

            public DebugTeleport(UnityEngine.Transform transform)
            {
                m_transform = transform;
            }

            public UnityEngine.Transform Transform
            {
                get { return m_transform; }
            }
        }

        public class SendHealthData : Payload
        {
            private PlayerHealth.Health m_healthData;

            /// <summary>
            /// Wraps one PlayerHealth.Health value and returns it unchanged through HealthData.
            /// </summary>
            public SendHealthData(PlayerHealth.Health healthData)
            {
                m_healthData = healthData;
            }

            public PlayerHealth.Health HealthData
            {
                get { return m_healthData; }
            }
        }

        public class SendExperienceData : Payload
        {
            private float m_maxExperience;
            private float m_minExperience;
            private float m_experience;

            /// <summary>
            /// The constructor order is max, then min, then the current value; for example, (200,
            /// 100, 150) gives MaxExperience 200, MinExperience 100 and Experience 150. Nothing
            /// checks that min ≤ experience ≤ max.
            /// </summary>
            public SendExperienceData(float maxExperience, float minExperience, float experience)
            {
                m_maxExperience = maxExperience;
                m_minExperience = minExperience;
                m_experience = experience;
            }

            public float MaxExperience
            {
                get { return m_maxExperience; }
            }

            public float MinExperience
            {
                get { return m_minExperience; }
            }

            public float Experience
            {
                get { return m_experience; }
            }
        }

        public class Explosion : Payload
        {
            private UnityEngine.Vector3 m_location;
            private object m_context;
            private float m_damage;
            private float m_distance;
            private FishLogic m_logic;

            /// <summary>
            /// The four constructors fill the same five fields, and each shorter one fills the
            /// missing fields with defaults: context null, damage 0, logic null. For example,
            /// Explosion(pos, 5f) gives Distance 5, Damage 0, and null Context and Logic.
            /// </summary>
            public Explosion(UnityEngine.Vector3 location, float distance)
            {
                m_location = location;
                m_context = null;
                m_damage = 0.0f;
                m_distance = distance;
                m_logic = null;
            }

            public Explosion(UnityEngine.Vector3 location, float distance, object context)
            {
                m_location = location;
                m_context = context;
                m_damage = 0.0f;
                m_distance = distance;
                m_logic = null;
            }

            public Explosion(UnityEngine.Vector3 location, float distance, object context, float damage)
            {
                m_location = location;
                m_context = context;
                m_damage = damage;
                m_distance = distance;
                m_logic = null;
            }

            public Explosion(UnityEngine.Vector3 location, float distance, object context, float damage, FishLogic logic)
            {
                m_location = location;
                m_context = context;
                m_damage = damage;
                m_distance = distance;
                m_logic = logic;
            }

            public UnityEngine.Vector3 Location
            {
                get { return m_location; }
            }

            public object Context // passthrough data for conditional explosions like mission affects.. you need to check if its null on all reads
            {
                get { return m_context; }
            }

            public float Damage
            {
                get { return m_damage; }
            }

            public float Distance
            {
                get { return m_distance; }
            }

            public FishLogic Logic
            {
                get { return m_logic; }
            }
        }

        // To pass data about a shark's projectile object
        public class ProjectileHit : Payload
        {
            /// <summary>
            /// Holds one float damage as given, with no sign or range check.
            /// </summary>
            private float m_damage;

            public ProjectileHit(float damage)
            {
                m_damage = damage;
            }

            public float Damage
            {
                get { return m_damage; }
            }
        }

        // This is for poisoned tails.. you need to divide your total damage by damage duration to get how much damage to knock off each frame
        public class PoisonHit : Payload
        {
            private float m_totalDamage;
            private float m_damageDuration;

            /// <summary>
            /// For example, TotalDamage 30 with DamageDuration 3 gives 10 per unit. Nothing here
            /// rejects a DamageDuration of 0, and in float math that division gives infinity, or
            /// NaN for 0/0.
            /// </summary>
            public PoisonHit(float totalDamage, float damageDuration)
            {
                m_totalDamage = totalDamage;
                m_damageDuration = damageDuration;
            }
            public float TotalDamage
            {
                get { return m_totalDamage; }
            }

            public float DamageDuration
            {
                get { return m_damageDuration; }
            }
        }

        // To pass data about who killed a player's shark
        public class SharkDeath : Payload
        {
            /// <summary>
            /// Stores the attacker name as given; null passes through.
            /// </summary>
            private string m_attackerName;

            public SharkDeath(string attackerName)
            {
                m_attackerName = attackerName;
            }

            public string AttackerName
            {
                get { return m_attackerName; }
            }
        }

        // To pass SFX data between an SFX emitter and the SFXManager
        public class SFXData : Payload
        {
            /// <summary>
            /// Carries only a duration; nothing here checks it for zero or negative values.
            /// </summary>
            private float m_duration;

            public SFXData(float duration)
            {
                m_duration = duration;
            }

            public float Duration
            {
                get { return m_duration; }
            }
        }
    }
}
