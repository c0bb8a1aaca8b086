/// <summary>
/// Plays looping background music and one-shot stings on a single AudioSource, driven by
/// message-system events that are subscribed in Awake and removed in OnDestroy. A PlayMusic request
/// records the wanted track in m_nextTrack. If music is playing, the fader takes the volume to 0
/// before OnFadeOutToStart swaps the clip, restores m_maxVolume and plays; otherwise the swap
/// happens at once. StopMusic fades out and then stops. ShowResults goes through the same path with
/// the Result track. StartGame and SharkDeath fire stings, and SharkDeath cuts the music first.
/// </summary>
[UnityEngine.RequireComponent(typeof(VolumeFader))]
public class MusicManager : UnityEngine.MonoBehaviour
{
    //------------------------------------------------------------------------//
    // ENUMS													   			  //
    //------------------------------------------------------------------------//
    public enum Tracks
    {
        None,               //!< No track playing
        FrontEnd,           //!< Front End music
        InGame,             //!< In game music
        MissionEat,         //!< Eat Mission music
        MissionRace,        //!< Race mission music
        MissionTreasureHunt,//!< Treasure Hunt mission music
        Result              //!< Result screen music
    }
    public enum Stings
    {
        None,	//!< No sting playing
        GameReady,	//!< Game ready sting
        GameOver	//!< Game over sting
    }

    //------------------------------------------------------------------------//
    // INSPECTOR VARIABLES													  //
    //------------------------------------------------------------------------//
    [UnityEngine.SerializeField] private UnityEngine.AudioSource m_audio = null;
    [UnityEngine.SerializeField] private UnityEngine.AudioClip m_frontEnd = null;
    [UnityEngine.SerializeField] private UnityEngine.AudioClip m_ingame = null;
    [UnityEngine.SerializeField] private UnityEngine.AudioClip m_missionEat = null;
    [UnityEngine.SerializeField] private UnityEngine.AudioClip m_missionRace = null;
    [UnityEngine.SerializeField] private UnityEngine.AudioClip m_missionTreasureHunt = null;
    [UnityEngine.SerializeField] private UnityEngine.AudioClip m_result = null;
    /// <summary>
    /// This is the volume the source is set to in Awake and forced back to before each new track
    /// starts.
    /// </summary>
    [UnityEngine.HeaderAttribute("Tracks")]
    [UnityEngine.SerializeField] private float m_maxVolume = 0.7f;
    
    /// <summary>
    /// The fader drives the music volume. Its fades run from the current volume to 0 over
    /// m_fadeOutDuration and then invoke a callback.
    /// </summary>
    [UnityEngine.HeaderAttribute("Tracks Fade Settings")]
    [UnityEngine.SerializeField] private VolumeFader m_fader;
    [UnityEngine.SerializeField] private float m_fadeOutDuration;
    
    /// <summary>
    /// Stings play as one-shots on the music source, so they overlap the music instead of replacing
    /// its clip.
    /// </summary>
    [UnityEngine.SerializeField] private UnityEngine.AudioClip m_gameReadySting = null;
    [UnityEngine.SerializeField] private UnityEngine.AudioClip m_gameOverSting = null;
    [UnityEngine.HeaderAttribute("Stings")]
    [UnityEngine.SerializeField] private float m_stingsDefaultVolume = 1f;

    /// <summary>
    /// One of these clips is picked at random for every GameOver sting, so the array needs at least
    /// one clip.
    /// </summary>
    [UnityEngine.SerializeField] private UnityEngine.AudioClip[] m_sharkDeaths = null;
    [UnityEngine.HeaderAttribute("Shark Death")]
    [UnityEngine.SerializeField] private float m_sharkDeathVolume = 0.7f;

    //------------------------------------------------------------------------//
    // METHODS																  //
    //------------------------------------------------------------------------//
	//!\ MONOBEHAVIOUR
	//--------------------------------------------------------------------------
	//! \brief MonoBehaviour Awake (cf. Unity doc)


	protected void Awake()
    {
        // The source loops tracks and never starts by itself; it is stopped here so that only a
        // PlayMusic message starts music.
        m_audio.volume = m_maxVolume;
        m_audio.playOnAwake = false;
        m_audio.loop = true;
        m_audio.Stop(); // Stopped in case it was playing from the editor.

        // PlayMusic and StopMusic share OnMusicRequested, which branches on the message ID;
        // OnDestroy must unsubscribe each pair with the same handler.
        MessageSystem.Receive<Message.Action>(Message.ID.PlayMusic, OnMusicRequested);
        MessageSystem.Receive<Message.Action>(Message.ID.PlaySting, OnStingRequested);
        MessageSystem.Receive<Message.Action>(Message.ID.SharkDeath, OnSharkDeath);
        MessageSystem.Receive<Message.Action>(Message.ID.ShowResults, OnShowResults);
        MessageSystem.Receive<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.Receive<Message.Action>(Message.ID.StopMusic, OnMusicRequested);
    }

    //--------------------------------------------------------------------------
    //!\brief MonoBehaviour OnDestroy (cf. Unity doc)

    protected void OnDestroy()
    {
        // Removes the same six registrations made in Awake, ID for ID and handler for handler.
        MessageSystem.StopReceiving<Message.Action>(Message.ID.PlayMusic, OnMusicRequested);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.PlaySting, OnStingRequested);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SharkDeath, OnSharkDeath);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.ShowResults, OnShowResults);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.StartGame, OnStartGame);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.StopMusic, OnMusicRequested);
    }

    //--------------------------------------------------------------------------
    //! \brief Method called once we fade out is complete methods
    //--------------------------------------------------------------------------
    private void OnFadeOutCompleted()
    {
        // Ends a StopMusic fade. The clip stays assigned, and OnFadeOutToStart restores the volume
        // before any new track plays.
        m_audio.Stop();
    }
    
    //--------------------------------------------------------------------------
    //! \brief Called once we fade out when we've asked to play another music
    //--------------------------------------------------------------------------
    private void OnFadeOutToStart()
    {
        // The source is stopped and its clip cleared first, so Tracks.None, or a track whose clip
        // is unassigned, ends in silence.
        m_audio.Stop();
        m_audio.clip = null;
        // A preceding fade-out leaves the volume at 0, so the level is restored before the new
        // clip plays.
        m_fader.ForceValue(m_maxVolume);
        // m_nextTrack is read only here, when the fade ends, so the track that starts is the last
        // one requested before this runs.
        switch (m_nextTrack)
        {
            case Tracks.FrontEnd:
                // Only the front-end track also asks an existing LoadingAudio instance to fade
                // out.
                if (LoadingAudio.Instance != null)
                {
                    LoadingAudio.Instance.FadeOut(true);
                }
                m_audio.clip = m_frontEnd;
                break;
            case Tracks.InGame:
                m_audio.clip = m_ingame;
                break;
            case Tracks.MissionEat:
                m_audio.clip = m_missionEat;
                break;
            case Tracks.MissionRace:
                m_audio.clip = m_missionRace;
                break;
            case Tracks.MissionTreasureHunt:
                m_audio.clip = m_missionTreasureHunt;
                break;
            case Tracks.Result:
                m_audio.clip = m_result;
                break;
        }

        if (m_audio.clip != null)
        {
            m_audio.Play();
        }
    }

    //--------------------------------------------------------------------------
    //Plays a sting. If volume omitted, uses the sting's default values
    void PlaySting(Stings sting, float volume = -1f)
    {
        UnityEngine.AudioClip stingClip = null;
        switch (sting)
        {
            case Stings.GameReady:
                stingClip = m_gameReadySting;
                break;
						
            case Stings.GameOver:
                stingClip = m_gameOverSting;
                // GameOver layers a random death clip at m_sharkDeathVolume under the sting.
                // Random.Range with ints excludes the upper bound, so three clips give index 0, 1
                // or 2.
                m_audio.PlayOneShot(
                    m_sharkDeaths[UnityEngine.Random.Range(0, m_sharkDeaths.Length)],
                    m_sharkDeathVolume);
                break;
        }
        
        if (stingClip != null)
        {
            m_audio.PlayOneShot(stingClip, volume != -1f ? volume : m_stingsDefaultVolume);
        }
    }

    //--------------------------------------------------------------------------
    //! \brief Called when a new Track is asked
    //--------------------------------------------------------------------------
    private void OnMusicRequested(Message.ID message, Message.Payload payload)
    { 
        // StopMusic does nothing when the source is silent; while music is playing it fades from
        // the current volume to 0 and then stops.
        if (message == Message.ID.StopMusic)
        {
            if (m_audio.isPlaying)
            {
                m_fader.Fade(m_fader.CurrentValue(), 0, m_fadeOutDuration, OnFadeOutCompleted);
            }
        }
        else if (message == Message.ID.PlayMusic)
        {
            // The track is stored before any fade so that the fade-out callback knows what to
            // start. With nothing playing, the track starts at once without a fade.
            m_nextTrack = ((Message.Payload.PlayMusicPayload)payload).track;
            if (m_audio.isPlaying)
            {
                m_fader.Fade(m_fader.CurrentValue(), 0, m_fadeOutDuration, OnFadeOutToStart);
            }
            else
            {
                OnFadeOutToStart();
            }
        }
    }

    //--------------------------------------------------------------------------
    //! \brief Called when a new Sting is asked
    //--------------------------------------------------------------------------
    private void OnStingRequested(Message.ID message, Message.Payload payload)
    {
        // The payload must be a PlayStingPayload, or the cast throws; a volume of -1 selects the
        // sting's default volume.
        Message.Payload.PlayStingPayload stingPayload = (Message.Payload.PlayStingPayload)payload;
        PlaySting(stingPayload.sting, stingPayload.volume);
    }

    //--------------------------------------------------------------------------
    //! \brief Called when result panel is about to be shown
    //--------------------------------------------------------------------------
    private void OnShowResults(Message.ID message, Message.Payload payload)
    {
        // This reuses the PlayMusic path, so the current track fades out before the result music
        // starts.
        OnMusicRequested(Message.ID.PlayMusic,new Message.Payload.PlayMusicPayload(Tracks.Result));
    }
    private void OnStartGame(Message.ID message, Message.Payload payload)
    {
        // No volume is passed, so the GameReady sting plays at m_stingsDefaultVolume.
        PlaySting(Stings.GameReady);
    }
    //--------------------------------------------------------------------------
    //! \brief Called when shark just died
    //--------------------------------------------------------------------------
    private void OnSharkDeath(Message.ID message, Message.Payload payload)
    {
        // The music is cut at once rather than faded, then the GameOver sting and a death clip
        // play on the same source.
        if (m_audio.isPlaying)
        {
            m_audio.Stop();
        }
        PlaySting(Stings.GameOver);
    }

    //------------------------------------------------------------------------//
    // ATTRIBUTES															  //
    //------------------------------------------------------------------------//    
    private Tracks m_nextTrack;
}
