/*
 * Plays background music and a looping, depth-based ambient sound bed, cross-fading between pools
 * of AudioSources that Start adds to this GameObject. Music requests go through SwitchMusicAudio,
 * which maps a MusicEvent to a cue (falling back to the default cue), fades out the current source
 * and fades in the first idle one; SFX changes follow the same pattern through SwitchSFXAudio.
 * While a game runs, Update calls UpdateWaterDepthSFX each frame, which compares the main camera's
 * height with equal bands between the two depth heights and moves the level by at most one band
 * per frame. Message handlers registered in Start set the shared flags that gate depth updates and
 * choose explore or arcade music, so Start must run before any switch call.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class AmbientSystem : MonoBehaviour
{
    #region AudioCue

    /// <summary>
    /// Empty common base for the two cue kinds; it adds no data or behaviour of its own.
    /// </summary>
    private class AudioCue
    {
    }

    /// <summary>
    /// Entry that binds one MusicEvent to a clip, a playback volume and fade timings; FindMusicCue
    /// and FindMusicClip search an array of these by Event.
    /// </summary>
    [System.Serializable]
    private class MusicCue : AudioCue
    {
        [SerializeField]
        string name;

        [SerializeField, Tooltip("Audio Clip to play.")]
        AudioClip m_clip;

        [SerializeField, Tooltip("The Event for the audio clip to be started.")]
        MusicEvent m_event;

        /// <summary>
        /// Cue-level volume; FadeInAudioSource multiplies it by the system-wide m_volume to get the
        /// target level, while FadeOutAudioSource starts its ramp from this value alone.
        /// </summary>
        [SerializeField, Tooltip("The volume to play the clip at")]
        float m_volume;

        /// <summary>
        /// Seconds of GameTime for the fade-out ramp; at zero the fade loop is skipped and the
        /// source stops at once.
        /// </summary>
        [SerializeField, Tooltip("The Fade out duration.")]
        float m_fadeOutDuration;

        /// <summary>
        /// Seconds for the fade-in ramp; at zero the loop is skipped and the source jumps straight
        /// to its final volume.
        /// </summary>
        [SerializeField, Tooltip("The Fade in duration.")]
        float m_fadeInDuration;

        public AudioClip Clip
        {
            get { return m_clip; }
        }

        public MusicEvent Event
        {
            get { return m_event; }
        }

        public float Volume
        {
            get { return m_volume; }
        }

        public float FadeOutDuration
        {
            get { return m_fadeOutDuration; }
        }

        public float FadeInDuration
        {
            get { return m_fadeInDuration; }
        }
    }

    /// <summary>
    /// Entry holding a set of ambient clips; the code picks cues by array position, using cue 0's
    /// clips as depth bands (index 0 is the top band) and cue 1's first clip for the caverns
    /// location.
    /// </summary>
    [System.Serializable]
    private class SFXCue : AudioCue
    {
        [SerializeField]
        string name;

        [SerializeField, Tooltip("Audio Clip to play. If ")]
        AudioClip[] m_clips;

        [SerializeField, Tooltip("The Event for the audio clip to be started.")]
        SFXEvent m_event;

        [SerializeField, Tooltip("The volume to play the clip at")]
        float m_volume;

        /// <summary>
        /// Used as the ramp length both when this cue's source fades out and when it fades in.
        /// </summary>
        [SerializeField, Tooltip("The Fade out duration.")]
        float m_fadeOutDuration;

        public AudioClip[] Clips
        {
            get { return m_clips; }
        }

        public SFXEvent Event
        {
            get { return m_event; }
        }

        public float Volume
        {
            get { return m_volume; }
        }

        public float FadeOutDuration
        {
            get { return m_fadeOutDuration; }
        }

    }

    #endregion

    // Event for audio to be played.
    public enum MusicEvent
    {
        /// <summary>
        /// The two Default entries are the fallbacks chosen by CheckIfLocationMusicIsPlaying and
        /// SwitchLocation, depending on m_exploreModeActive.
        /// </summary>
        DefaultArcade,
        DefaultExplore,
        Shallows,
        KelpForest,
        Graveyard,
        Abyss,
        Ruins,
        Caverns,
        Frontend,
        FrontendSting,
        GameOver,
        Results,
        Paused,
        EatMission,
        RaceMission,
        TreasureHuntMission,
    }

    // Event for SFX to be played.
    public enum SFXEvent
    {
        /// <summary>
        /// The code selects SFX cues by their index in m_sfxCues, not by this enum.
        /// </summary>
        Depth,
        Location
    }

    /// <summary>
    /// Master multiplier applied when fading in: a cue volume of 0.8 with a master of 0.5 settles
    /// at 0.4.
    /// </summary>
    [SerializeField, Tooltip("Overall audio level for sound clips")]
    private float m_volume = 1;

    /// <summary>
    /// Returned by the Find methods when no entry in m_musicCues matches; if its clip is null,
    /// SwitchMusicAudio does nothing for unmatched events.
    /// </summary>
    [SerializeField, Tooltip("The Default clip to play.")]
    MusicCue m_defaultCue;


    /// <summary>
    /// Searched in order and the first entry with a matching Event wins, so later duplicates are
    /// never reached.
    /// </summary>
    [SerializeField, Tooltip("A collection of ambient cues to play from")]
    MusicCue[] m_musicCues;


    [SerializeField, Tooltip("A collection of ambient SFX cues to play from")]
    private SFXCue[] m_sfxCues;

    /// <summary>
    /// A cross-fade needs at least two sources, because the fading-out source still reports
    /// isPlaying and is skipped when looking for a free one; with none free the new clip is not
    /// started.
    /// </summary>
    [SerializeField, Tooltip("How many music audio files can play at once")]
    int m_numberOfMusicSources;

    /// <summary>
    /// These sources loop, so an ambient bed keeps repeating until it is faded out or stopped.
    /// </summary>
    [SerializeField, Tooltip("How many SFX files can play at once.")]
    int m_numberOfSFXSources;

    /// <summary>
    /// Top of the depth range in world y; level 0 is the band directly below this height.
    /// </summary>
    [SerializeField]
    float m_maxDepthHeight;

    /// <summary>
    /// Bottom of the depth range; the span down to here is split into one band per depth clip.
    /// </summary>
    [SerializeField]
    float m_minDepthHeight;

    // Store Music Sources. 
    AudioSource[] m_musicSources;

    // Currently playing audioSource and its corresponding cue.
    Tuple<AudioSource, MusicCue> m_activeMusic;

    // The last playing audioSource and its corresponding cue.
    Tuple<AudioSource, MusicCue> m_previousMusic;

    // Store SFX Sources. 
    AudioSource[] m_sfxSources;

    // Currently playing audioSource and its corresponding cue.
    Tuple<AudioSource, SFXCue> m_activeSFX;

    // The last playing audioSource and its corresponding cue.
    Tuple<AudioSource, SFXCue> m_previousSFX;

    /// <summary>
    /// Depth updates only proceed while this reference is valid, though the height compared is the
    /// camera's.
    /// </summary>
    DataRef<Shark> m_shark = new DataRef<Shark>();

    /// <summary>
    /// Starts one band above the top: with max 0 and a band of 20, that band spans 0 to 20, so a
    /// camera anywhere below 0 moves to level 0 on the first update.
    /// </summary>
    int m_currentDepthLevel = -1;
    /// <summary>
    /// Written by SwitchLocation and compared in OnLocationEnter to ignore repeats of the same
    /// location.
    /// </summary>
    string m_currentLocationName;
    /// <summary>
    /// True at start and again after the front-end delay; OnStartGame clears it.
    /// </summary>
    bool m_inFrontend = true;

    /// <summary>
    /// Gates Update; set by OnStartGame and cleared by OnEndGame and OnSharkDeath.
    /// </summary>
    bool m_gameStarted = false;

    /// <summary>
    /// Height of one depth band, computed once in Start.
    /// </summary>
    float m_depthLevelInterval;

    /// <summary>
    /// While true, UpdateWaterDepthSFX returns at once so depth clips cannot replace the caverns
    /// clip; SwitchLocation clears it on every call and sets it again only for caverns.
    /// </summary>
    bool m_sfxOverride;

    /// <summary>
    /// Chooses location and explore music over arcade defaults; set by OnExploreMode, cleared at
    /// game end and shark death.
    /// </summary>
    bool m_exploreModeActive = false;

    void Start()
    {
        // Create a Music source to store clips and run them.
        m_musicSources = new AudioSource[m_numberOfMusicSources];
        for (int i = 0; i < m_numberOfMusicSources; i++)
        {
            // playOnAwake is off so a source stays silent until a switch assigns a clip and starts
            // it.
            m_musicSources[i] = gameObject.AddComponent<AudioSource>();
            m_musicSources[i].playOnAwake = false;
        }

        // Create a SFX source to store clips and run them.
        m_sfxSources = new AudioSource[m_numberOfSFXSources];
        for (int i = 0; i < m_numberOfSFXSources; i++)
        {
            m_sfxSources[i] = gameObject.AddComponent<AudioSource>();
            m_sfxSources[i].playOnAwake = false;
            // Music sources do not loop, so a finished track drops isPlaying, which
            // CheckIfLocationMusicIsPlaying takes as the signal to start a default track.
            m_sfxSources[i].loop = true;
        }

        // Calculate depth interval.
        int depthLevels = m_sfxCues[0].Clips.Length;
        // One band per clip in the first SFX cue: with max 0, min -100 and 5 clips, each band is
        // 20 units tall.
        float depthDifference = m_maxDepthHeight - m_minDepthHeight;
        m_depthLevelInterval = depthDifference / depthLevels;

        // These handlers flip the flags read by Update and by the music selection.
        MessageSystem.Receive<Message.Action>(Message.ID.TriggerExploreMode, new Message.Action(OnExploreMode));
        MessageSystem.Receive<Message.Action>(Message.ID.StartGame, new Message.Action(OnStartGame));
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, new Message.Action(OnEndGame));
        MessageSystem.Receive<Message.Action>(Message.ID.SharkDeath, new Message.Action(OnSharkDeath));
    }

    /// <summary>
    /// Unsubscribes the handlers so messages no longer reach this component after it is destroyed.
    /// </summary>
    void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EnterLocation, new Message.Action(OnLocationEnter));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.TriggerExploreMode, new Message.Action(OnExploreMode));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.StartGame, new Message.Action(OnStartGame));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, new Message.Action(OnEndGame));
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SharkDeath, new Message.Action(OnSharkDeath));
    }

    /// <summary>
    /// Depth tracking runs only between OnStartGame and game end or shark death.
    /// </summary>
    void Update()
    {
        if (m_gameStarted)
        {
            UpdateWaterDepthSFX();
        }
    }

    /// <summary>
    /// Starts the default track for the current mode when no music has been started yet or the
    /// active source has stopped.
    /// </summary>
    void CheckIfLocationMusicIsPlaying()
    {
        if (m_activeMusic != null)
        {
            if (!m_activeMusic.Key.isPlaying)
            {
                // Start default ambient
                if(m_exploreModeActive)
                {
                    SwitchMusicAudio(MusicEvent.DefaultExplore);
                }
                else
                {
                    SwitchMusicAudio(MusicEvent.DefaultArcade);
                }
            }
        }
        else
        {
            if (m_exploreModeActive)
            {
                SwitchMusicAudio(MusicEvent.DefaultExplore);
            }
            else
            {
                SwitchMusicAudio(MusicEvent.DefaultArcade);
            }
        }
    }

    /// <summary>
    /// True only when an active music source exists and is currently playing.
    /// </summary>
    bool CheckIfAudioIsPlaying()
    {
        if (m_activeMusic != null && m_activeMusic.Key.isPlaying)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Moves the depth level one band at a time toward the camera's height and switches the SFX bed
    /// to that level's clip.
    /// </summary>
    void UpdateWaterDepthSFX()
    {
        if (m_sfxOverride)
        {
            return;
        }

        // If null it's because the game has just started
        if (m_activeSFX == null)
        {
            // Clip index 1 is started before any level is computed, so the depth cue needs at
            // least two clips; this repeats while no source could be assigned.
            SwitchSFXAudio(m_sfxCues[0].Clips[1]);
        }

        if (m_shark.IsValid)
        {
            // The camera's height, not the shark's, decides the band.
            float pos = Camera.main.transform.position.y;

            float halfWay = m_depthLevelInterval / 2;
            // For level L the band spans max - (L+1) times interval up to max - L times interval;
            // with max 0, interval 20 and level 1, top is -20 and bottom -40.
            float currentLevelHeight = m_maxDepthHeight - (m_currentDepthLevel * m_depthLevelInterval);
            currentLevelHeight = currentLevelHeight - halfWay;

            float top = currentLevelHeight + halfWay;       // Top of boundary
            float bottom = currentLevelHeight - halfWay;    // Bottom of boundary

            // below bottom of current boundary if( yes, move down a level )
            if (pos < bottom)
            {

                // One step per frame, so a fast descent passes through intermediate clips on
                // consecutive frames; the level is clamped to the last clip index.
                int newLevel = m_currentDepthLevel + 1;

                if (newLevel >= m_sfxCues[0].Clips.Length)
                {
                    newLevel = m_sfxCues[0].Clips.Length - 1;
                }

                m_currentDepthLevel = newLevel;
                SwitchSFXAudio(m_sfxCues[0].Clips[newLevel]);
            }

            // above top of current boundary if( yes, move up a level)
            else if (pos > top)
            {
                // At level 0 the clamp keeps the level unchanged, and SwitchSFXAudio returns early
                // because the same clip is already playing.
                int newLevel = m_currentDepthLevel - 1;

                if (newLevel < 0)
                {
                    newLevel = 0;
                }

                m_currentDepthLevel = newLevel;
                SwitchSFXAudio(m_sfxCues[0].Clips[newLevel]);
            }

        }
    }

    /// <summary>
    /// Ignores payloads that are not EnterLocation and repeats of the location last passed to
    /// SwitchLocation.
    /// </summary>
    void OnLocationEnter(Message.ID message, Message.Payload payload)
    {
        Message.Payload.EnterLocation enterLocation = payload as Message.Payload.EnterLocation;
        if ( enterLocation != null && m_currentLocationName != enterLocation.Location)
        {
            if (enterLocation.Location != "")
            {
            }
        }
    }

    /// <summary>
    /// Maps a location name to music; named locations change music only in explore mode, while
    /// unknown names fall back to the mode's default track.
    /// </summary>
    void SwitchLocation(string locationName)
    {

        // switch off overide on sfx system
        m_sfxOverride = false;


        // Names are matched as exact, case-sensitive strings.
        switch (locationName)
        {
            case "SHALLOWS":

                if (m_exploreModeActive)
                {
                    SwitchMusicAudio(MusicEvent.Shallows);
                }

                break;
            case "KELP FOREST":

                if (m_exploreModeActive)
                {
                    SwitchMusicAudio(MusicEvent.KelpForest);
                }
                break;
            case "GRAVEYARD":
                if (m_exploreModeActive)
                {
                    SwitchMusicAudio(MusicEvent.Graveyard);
                }
                break;
            case "ABYSS":
                if (m_exploreModeActive)
                {
                    SwitchMusicAudio(MusicEvent.Abyss);
                }
                break;
            case "RUINS":
                if (m_exploreModeActive)
                {
                    SwitchMusicAudio(MusicEvent.Ruins);
                }
                break;
            case "CAVERNS":
                if (m_exploreModeActive)
                {
                    SwitchMusicAudio(MusicEvent.Caverns);
                }
                // Cue 1's first clip replaces the depth bed, and the override set next keeps later
                // depth updates from switching back.
                SwitchSFXAudio(m_sfxCues[1].Clips[0]);

                // switch on overide on sfx systems
                m_sfxOverride = true;
                break;
            default:
                if (m_exploreModeActive)
                {
                    SwitchMusicAudio(MusicEvent.DefaultExplore);
                }
                else
                {
                    SwitchMusicAudio(MusicEvent.DefaultArcade);
                }
                break;


        }
        // Recorded after switching so OnLocationEnter can skip the same location next time.
        m_currentLocationName = locationName;


    }


    /// <summary>
    /// Does nothing when the lookup yields no clip or that clip is already playing; otherwise fades
    /// out the current source and fades the new clip in on the first idle source.
    /// </summary>
    void SwitchMusicAudio(MusicEvent musicEvent)
    {
        AudioClip newClip = FindMusicClip(musicEvent);

        if (newClip)
        {

            if (m_activeMusic != null)
            {
                // No point changing if it's the same clip
                if (newClip == m_activeMusic.Key.clip
                    && m_activeMusic.Key.isPlaying)
                {
                    return;
                }

                // Kept as previous so the outgoing pair stays referenced while its fade-out
                // coroutine runs.
                m_previousMusic = m_activeMusic;
                if (m_previousMusic.Key.isPlaying)
                {
                    StartCoroutine(FadeOutAudioSource(GameTime.time, m_previousMusic.Key, m_previousMusic.Value));
                }
            }

            // pick an available audio player to use
            bool isFreeAudioSource = false;
            // The source just told to fade out still reports isPlaying here, so it is passed over
            // and cannot be reused mid-fade.
            for (int i = 0; i < m_musicSources.Length; i++)
            {
                if (!m_musicSources[i].isPlaying)
                {
                    isFreeAudioSource = true;
                    m_activeMusic = new Tuple<AudioSource, MusicCue>(m_musicSources[i], FindMusicCue(musicEvent));
                    break;
                }
            }

            // play the audio
            if (isFreeAudioSource)
            {
                // activate new clip
                m_activeMusic.Key.clip = newClip;
                // The coroutine runs up to its first yield immediately, so Play happens on this
                // frame with the source starting silent.
                StartCoroutine(FadeInAudioSource(GameTime.time, m_activeMusic.Key, m_activeMusic.Value));

            }
        }
    }

    /// <summary>
    /// Fades out the current music and clears m_activeMusic, so a following SwitchMusicAudio has
    /// nothing to compare or fade.
    /// </summary>
    void FadeOutActiveAudio()
    {
        if (m_activeMusic != null)
        {
            m_previousMusic = m_activeMusic;
            if (m_previousMusic.Key.isPlaying)
            {
                StartCoroutine(FadeOutAudioSource(GameTime.time, m_previousMusic.Key, m_previousMusic.Value));
            }

            m_activeMusic = null;

        }
    }

    /// <summary>
    /// Linear search returning the first match, or the default cue's clip when none matches.
    /// </summary>
    AudioClip FindMusicClip(MusicEvent musicEvent)
    {

        foreach (MusicCue cue in m_musicCues)
        {
            if (cue.Event == musicEvent)
            {
                return cue.Clip;
            }
        }

        return m_defaultCue.Clip;
    }

    /// <summary>
    /// Uses the same search order as FindMusicClip, so the returned cue owns the clip that clip
    /// lookup chose.
    /// </summary>
    MusicCue FindMusicCue(MusicEvent musicEvent)
    {

        foreach (MusicCue cue in m_musicCues)
        {
            if (cue.Event == musicEvent)
            {
                return cue;
            }
        }

        return m_defaultCue;
    }

    /// <summary>
    /// Same flow as SwitchMusicAudio for the ambient bed, skipping a clip that is already playing.
    /// </summary>
    void SwitchSFXAudio(AudioClip newClip)
    {
        if (newClip)
        {

            if (m_activeSFX != null)
            {
                // No point changing if it's the same clip
                if (newClip == m_activeSFX.Key.clip
                    && m_activeSFX.Key.isPlaying)
                {
                    return;
                }

                m_previousSFX = m_activeSFX;
                if (m_previousSFX.Key.isPlaying)
                {
                    StartCoroutine(FadeOutSFXSource(GameTime.time, m_previousSFX.Key, m_previousSFX.Value));
                }
            }

            // pick an available audio player to use
            bool isFreeAudioSource = false;
            for (int i = 0; i < m_sfxSources.Length; i++)
            {
                if (!m_sfxSources[i].isPlaying)
                {
                    isFreeAudioSource = true;
                    // Every new SFX source is paired with cue 0, so volume and fade timing come
                    // from the depth cue even for the caverns clip.
                    m_activeSFX = new Tuple<AudioSource, SFXCue>(m_sfxSources[i], m_sfxCues[0]);
                    break;
                }
            }

            // play the audio
            if (isFreeAudioSource)
            {
                // activate new clip
                m_activeSFX.Key.clip = newClip;
                StartCoroutine(FadeInSFXSource(GameTime.time, m_activeSFX.Key, m_activeSFX.Value));

            }

        }
    }

    /// <summary>
    /// Clears m_activeSFX only when its source has already stopped; while it is playing the method
    /// returns without change.
    /// </summary>
    void FadeOutSFXAudio()
    {
        if (m_activeSFX != null)
        {

            if (m_activeSFX.Key.isPlaying)
            {
                return;
            }
            m_previousSFX = m_activeSFX;
            if (m_previousSFX.Key.isPlaying)
            {
                StartCoroutine(FadeOutSFXSource(GameTime.time, m_previousSFX.Key, m_previousSFX.Value));
            }

            m_activeSFX = null;

        }
    }

    /// <summary>
    /// Enables depth updates from the next Update.
    /// </summary>
    void OnStartGame(Message.ID message, Message.Payload payload)
    {
        m_gameStarted = true;
        m_inFrontend = false;
    }

    /// <summary>
    /// Stops all SFX sources at once and clears m_activeSFX, so the next game start begins again
    /// with clip index 1; music is left playing.
    /// </summary>
    void OnEndGame(Message.ID message, Message.Payload payload)
    {
        foreach(AudioSource source in m_sfxSources)
        {
            if(source.isPlaying)
            {
                source.Stop();
            }
        }

        m_activeSFX = null;
        m_gameStarted = false;
        m_exploreModeActive = false;
    }

    void OnFrontEnd(Message.ID message, Message.Payload payload)
    {
        PlayFrontEndMusic();
    }

    void PlayFrontEndMusic()
    {
        StartCoroutine(DelayFrontEndCoroutine());
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so the 0.2 second delay stretches when Time.timeScale is
    /// below 1.
    /// </summary>
    IEnumerator DelayFrontEndCoroutine()
    {
        yield return new WaitForSeconds(0.2f);
        m_inFrontend = true;
        SwitchMusicAudio(MusicEvent.Frontend);
    }

    void OnShowResults(Message.ID message, Message.Payload payload)
    {
        SwitchMusicAudio(MusicEvent.Results);
    }

    /// <summary>
    /// Halts depth updates and leaves explore mode, but unlike OnEndGame leaves the SFX sources
    /// playing.
    /// </summary>
    void OnSharkDeath(Message.ID message, Message.Payload payload)
    {
        m_gameStarted = false;
        m_exploreModeActive = false;
    }

    /// <summary>
    /// Linear ramp from the cue volume to zero: with a 2 second fade, at 0.5 seconds the fraction
    /// is 0.25 and the volume 0.75 of the cue volume; it stops early if the source has already
    /// stopped, then stops the source so the pool can reuse it.
    /// </summary>
    IEnumerator FadeOutAudioSource(float startTime, AudioSource source, MusicCue cue)
    {
        while (GameTime.time - startTime < cue.FadeOutDuration)
        {
            if (!source.isPlaying)
            {
                break;
            }

            float timeTaken = (GameTime.time - startTime);
            float fraction = timeTaken / cue.FadeOutDuration;

            source.volume = Mathf.Lerp(cue.Volume, 0f, fraction);
            yield return null;
        }
        source.Stop();
    }

    /// <summary>
    /// Ramps from zero to cue volume times master; the last loop pass has a fraction below 1, so
    /// the assignment after the loop sets the exact target.
    /// </summary>
    IEnumerator FadeInAudioSource(float startTime, AudioSource source, MusicCue cue)
    {
        // need to make sure audiosource is not over written before fading in
        // issue was when a new sounds was trigered when a sound fading out was
        // over written by new audio source

        m_activeMusic.Key.Play();
        while (GameTime.time - startTime < cue.FadeInDuration)
        {
            float timeTaken = (GameTime.time - startTime);
            float fraction = timeTaken / cue.FadeInDuration;

            source.volume = Mathf.Lerp(0.0f, cue.Volume * m_volume, fraction);
            yield return null;
        }
        source.volume = cue.Volume * m_volume;
    }

    /// <summary>
    /// Same ramp as FadeOutAudioSource, using the SFX cue's volume and duration.
    /// </summary>
    IEnumerator FadeOutSFXSource(float startTime, AudioSource source, SFXCue cue)
    {
        while (GameTime.time - startTime < cue.FadeOutDuration)
        {
            if (!source.isPlaying)
            {
                break;
            }

            float timeTaken = (GameTime.time - startTime);
            float fraction = timeTaken / cue.FadeOutDuration;

            source.volume = Mathf.Lerp(cue.Volume, 0f, fraction);
            yield return null;
        }
        source.Stop();
    }

    /// <summary>
    /// The first pass runs this frame with fraction 0, so the looping bed starts silent and rises
    /// to cue volume times master.
    /// </summary>
    IEnumerator FadeInSFXSource(float startTime, AudioSource source, SFXCue cue)
    {
        // need to make sure audiosource is not over written before fading in
        // issue was when a new sounds was trigered when a sound fading out was
        // over written by new audio source

        m_activeSFX.Key.Play();
        while (GameTime.time - startTime < cue.FadeOutDuration)
        {
            float timeTaken = (GameTime.time - startTime);
            float fraction = timeTaken / cue.FadeOutDuration;

            source.volume = Mathf.Lerp(0.0f, cue.Volume * m_volume, fraction);
            yield return null;
        }
        source.volume = cue.Volume * m_volume;
    }

    /// <summary>
    /// Stays set until OnEndGame or OnSharkDeath clears it.
    /// </summary>
    void OnExploreMode( Message.ID message, Message.Payload payload)
    {
        m_exploreModeActive = true;
    }
}
