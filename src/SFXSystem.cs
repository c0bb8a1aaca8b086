/*
 * Plays short sound effects through a fixed pool of AudioSources, each tagged with the priority of
 * the sound last started on it. Each configured cue subscribes to a message ID offset from
 * AudioCueStart by its AudioCue value, and Send raises that same ID, so any code can trigger a
 * sound without a reference to this component. A triggered cue picks a random clip and pitch and
 * calls Play, which takes the first idle source or else replaces the lowest-priority one if the
 * new sound outranks it. A positive duration makes the source loop until a per-source timer
 * coroutine stops it.
 */
using UnityEngine;

public class SFXSystem : MonoBehaviour
{
    /// <summary>
    /// Values are offsets added to Message.ID.AudioCueStart, so inserting or reordering entries
    /// changes which message IDs they answer.
    /// </summary>
    public enum AudioCue
    {
        JellyfishAttack,
        PufferfishAttack,
        Boost,
        HealthLow,
        EatSmall,
        EatMedium,
        EatLarge,
        EatSoft,
        EatHard,
        LevelUp,
        NewShark,
        HealthCritical,
        TakeDamage,
        SharkSting,
        ButtonSelect,
        ButtonBack,
        TreasureCollected,
        HumanSting,
        MutantSting,
        Acrobatics,
        PredatorAttack,
        DiverAttack,
        EatGiant,
        HighScoreSting,
        TimeCritical,
        MissionFailed,
        ButtonPlay,
        HealthStarving,
        TimeWarning,
        RaceCheckpointCrossed,
        MissionCompleted,
        Warning,
        Disappointment
    }

    /// <summary>
    /// Compared by declaration order, None lowest, when Play decides whether a new sound may
    /// replace a busy source.
    /// </summary>
    public enum Priority
    {
        None,
        Low,
        Medium,
        High,
        VeryHigh
    }

    [SerializeField, Tooltip("The audio clips to play on certain cues")]
    private SimpleAudioCue[] m_audioCues;

    /// <summary>
    /// Number of AudioSources added in Start.
    /// </summary>
    [SerializeField, Tooltip("How many audio files can play at once")]
    private int m_numberAudioSources;

    /// <summary>
    /// Value holds the priority of the sound last started on each source and is overwritten by
    /// PlayInternal.
    /// </summary>
    private Tuple<AudioSource, Priority>[] m_audioSources;

    // The running stop timer of each looping source.
    private System.Collections.Generic.Dictionary<AudioSource, Coroutine> m_loopTimers = new System.Collections.Generic.Dictionary<AudioSource, Coroutine>();

    /// <summary>
    /// Master multiplier; the product with a cue's volume is clamped to 0 to 1.
    /// </summary>
    [SerializeField, Tooltip("Overall audio level for sound clips")]
    private float m_volume = 1;

    DataRef<Shark> m_shark = new DataRef<Shark>();

    /// <summary>
    /// Binds one AudioCue to a set of clips, a priority, a pitch range and a volume, and subscribes
    /// itself to that cue's message.
    /// </summary>
    [System.Serializable]
    class SimpleAudioCue
    {
        [SerializeField]
        string name;

        [SerializeField, Tooltip("Collection of audio clips to play from")]
        private AudioClip[] m_clips;

        [SerializeField, Tooltip("The event to cue the playing of a clip")]
        private SFXSystem.AudioCue m_event;

        [SerializeField, Tooltip("How important this sound is")]
        private SFXSystem.Priority m_priority;

        /// <summary>
        /// Added to a base pitch of 1, so min -0.2 and max 0.2 give pitches from 0.8 to 1.2.
        /// </summary>
        [SerializeField, Tooltip("Min value to randomly adjust the pitch by."), Range(-3.0f, 0.0f)]
        private float m_pitchAdjustMin;

        [SerializeField, Tooltip("Max value to randomly adjust the pitch by."), Range(0.0f, 2.0f)]
        private float m_pitchAdjustMax;

        [SerializeField, Tooltip("Audio level for this group of clips")]
        private float m_volume = 1;

        SFXSystem m_system;


        public void Init(SFXSystem system)
        {
            m_system = system;
            // With Boost at value 2, this subscribes to AudioCueStart + 2, the same ID Send
            // computes.
            Message.ID id = (Message.ID)((int)Message.ID.AudioCueStart + (int)m_event);
            MessageSystem.Receive<Message.Action>(id, new Message.Action(Trigger));
        }

        public void Cleanup()
        {
            // Rebuilds the ID exactly as Init does so it unsubscribes from the same message.
            Message.ID id = (Message.ID)((int)Message.ID.AudioCueStart + (int)m_event);
            MessageSystem.StopReceiving<Message.Action>(id, new Message.Action(Trigger));
        }

        /// <summary>
        /// An SFXData payload supplies a loop duration; any other or missing payload gives 0, a
        /// single play.
        /// </summary>
        void Trigger(Message.ID id, Message.Payload payload)
        {
            float duration = 0;

            Message.Payload.SFXData sfxData = payload as Message.Payload.SFXData;
            if(sfxData != null)
            {
                duration = sfxData.Duration;
            }

            if (m_clips != null && m_clips.Length > 0)
            {
                // The integer Random.Range excludes its upper bound, so every clip index is
                // possible.
                m_system.Play(m_clips[Random.Range(0, m_clips.Length)], Random.Range(m_pitchAdjustMin, m_pitchAdjustMax), m_volume, m_priority, duration);
            }
        }
    }

    /// <summary>
    /// An idle source is always preferred; otherwise the first source with the lowest priority is
    /// replaced only if strictly outranked: with Low, High, Low busy, a Medium sound takes index 0
    /// and a Low sound is dropped.
    /// </summary>
    public void Play(AudioClip clip, float pitchAdjustment, float volume, Priority priority, float duration = 0)
    {
        bool isPlaying = false;
        for (int i = 0; i < m_audioSources.Length; i++)
        {
            if(!m_audioSources[i].Key.isPlaying)
            {
                PlayInternal(clip, pitchAdjustment, volume, priority, m_audioSources[i], duration);
                isPlaying = true;
                break;
            }
        }

        if(!isPlaying)
        {
            int lowestPriorityIndex = -1;
            for(int i = 0; i < m_audioSources.Length; ++i)
            {
                if(lowestPriorityIndex < 0 || m_audioSources[lowestPriorityIndex].Value > m_audioSources[i].Value)
                {
                    lowestPriorityIndex = i;
                }
            }
            
            if(m_audioSources[lowestPriorityIndex].Value < priority)
            {
                PlayInternal(clip, pitchAdjustment, volume, priority, m_audioSources[lowestPriorityIndex], duration);
            }
        }
    }

    private void PlayInternal(AudioClip clip, float pitchAdjustment, float volume, Priority priority, Tuple<AudioSource, Priority> source, float duration = 0)
    {
        // Clamped so 0.8 times a master of 1.5 plays at 1.0.
        source.Key.volume = Mathf.Clamp01(volume * m_volume);
        source.Key.clip = clip;
        source.Key.pitch = 1.0f + pitchAdjustment;
        source.Key.Play();
        source.Value = priority;

        if(duration > 0)
        {
            source.Key.loop = true;
            // Only this source's earlier timer is stopped; other looping sources keep theirs.
            Coroutine timer;
            // Stopping this source's earlier timer lets a retrigger extend the loop instead of
            // being cut off by the old deadline.
            if (m_loopTimers.TryGetValue(source.Key, out timer))
                StopCoroutine(timer);
            m_loopTimers[source.Key] = StartCoroutine(LoopForDuration(duration, source.Key));
        }
        else
        {
            source.Key.loop = false;
        }
    }

    /// <summary>
    /// Waits in scaled time, then turns looping off and stops the source so it counts as idle
    /// again.
    /// </summary>
    System.Collections.IEnumerator LoopForDuration(float duration, AudioSource source)
    {
        yield return new WaitForSeconds(duration);

        source.loop = false;
        source.Stop();
    }

	// Use this for initialization
	void Start ()
    {
        // Cues subscribe before the pool is built, so Start must finish before any cue message is
        // handled.
        if (m_audioCues != null && m_audioCues.Length > 0)
        {
            for (int i = 0; i < m_audioCues.Length; i++)
            {
                m_audioCues[i].Init(this);
            }
        }

        m_audioSources = new Tuple<AudioSource, Priority>[m_numberAudioSources];
        for(int i = 0; i < m_numberAudioSources; i++)
        {
            // New sources start at Priority.None, the lowest rank.
            m_audioSources[i] = new Tuple<AudioSource, Priority>(gameObject.AddComponent<AudioSource>(), Priority.None);
        }

        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, new Message.Action(OnEndGame));
        MessageSystem.Receive<Message.Action>(Message.ID.SharkDeath, new Message.Action(OnSharkDeath));
    }

    void OnDestroy()
    {
        // Unsubscribes every cue and this component's own handlers.
        if(m_audioCues != null && m_audioCues.Length > 0)
        {
            for(int i = 0; i < m_audioCues.Length; i++)
            {
                m_audioCues[i].Cleanup();
            }
        }

        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, new Message.Action(OnEndGame));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SharkDeath, new Message.Action(OnSharkDeath));
    }

    // Update is called once per frame
    void Update ()
    {
        // Keeps this GameObject, which carries all pooled sources, at the shark's current
        // position.
        if (m_shark.IsValid)
        {
            // update position of audio source to current sharks position
            transform.position = m_shark.Data.CurrentPosition;
        }
    }

    /// <summary>
    /// Builds the same ID as SimpleAudioCue.Init; a non-null payload, such as SFXData with a
    /// duration, goes through the three-argument overload.
    /// </summary>
    public static void Send(AudioCue cue, Message.Payload payload = null)
    {
        Message.ID id = (Message.ID)((int)Message.ID.AudioCueStart + (int)cue);
        if (payload != null)
        {
            MessageSystem.Send(id, payload, true);
        }
        else
        {
            MessageSystem.Send(id);
        }
    }

    /// <summary>
    /// Stops every playing source at once, without fading.
    /// </summary>
    void OnEndGame( Message.ID message, Message.Payload payload )
    {
        for (int i = 0; i < m_audioSources.Length; ++i)
        {
            if (m_audioSources[i].Key.isPlaying)
            {
                m_audioSources[i].Key.Stop();
            }
        }
    }

    /// <summary>
    /// Same immediate stop as OnEndGame, for when the shark dies.
    /// </summary>
    void OnSharkDeath(Message.ID message, Message.Payload payload)
    {
        for(int i = 0; i < m_audioSources.Length; ++i)
        {
            if(m_audioSources[i].Key.isPlaying)
            {
                m_audioSources[i].Key.Stop();
            }
        }
    }
}
