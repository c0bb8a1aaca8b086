/*
 * Drives the game's top-level state machine and the switch between demo and full game. Other code
 * requests a state through SetState, which only records it as pending; Update applies it on the
 * next frame through SetStateInternal, which loads a scene, fades, or sends start and end messages
 * depending on the state entered. UpdateCurrentState watches the EndGame fade and queues Results
 * once it finishes. Changing the unlock flag, from Unlock or the debug menu option, fades out,
 * returns to Frontend, reloads front-end objects and fades back in, while Update also rethrows any
 * stored save exception and quits on Escape.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;


/// <summary>
/// Simple game manager.
/// </summary>
/// 
public class MainGame : GameSingleton<MainGame>
{
  private bool m_frontendAlreadyLoaded;
  private StringTable m_stringTableObject;
  /// <summary>
  /// Written by the CurrentState setter, so it holds the state that was current just before the
  /// latest assignment.
  /// </summary>
  private GameState m_previousState = GameState.None;
  
  [Tooltip("Main level to load for game scene")]
  [SerializeField]
  private string MainLevelName = "Test Scene";

  private GameState m_currentState = GameState.None;
  /**
    The current state, we've entered this new state
  */
  public GameState CurrentState
  { 
    get { return m_currentState; }
    // Every assignment, including the nested Frontend switch made from Results, shifts the old
    // value into m_previousState; going Results then Frontend leaves PreviousState as Results.
    private set
    { 
      m_previousState = m_currentState; 
      m_currentState = value;
    }
  }

  public GameState PreviousState { get { return m_previousState; } }
  public bool IsSignedIn { get; set; }
  public bool SignInFailed { get; set; }
  public bool SignInSucces { get; set; }

  /// <summary>
  /// Written by SetState, then applied and cleared by Update; None means no change is waiting, and
  /// a second SetState before the next frame replaces the first request.
  /// </summary>
  private GameState m_pendingState = GameState.None;
  
  /// <summary>
  /// Becomes true only when Splash is entered and is not reset in this class.
  /// </summary>
  private bool m_runningFullGame = false;
  public bool RunningFullGame { get { return m_runningFullGame; } }

  
  public enum GameState
  {
    None = -1,
    Splash,
    Frontend,
    SharkSelect,
    InGame,
    EndGame,
    Results,
    Leaderboard,
    Settings,
    Upsell
  }
  
  public static bool IsFullGame { get { return SaveData.Instance.HasUnlocked; } }

  /// <summary>
  /// Only queues the state, so the change takes effect in the next Update. With loadingFreshScene
  /// the camera is detached right away, ahead of the scene change.
  /// </summary>
  public void SetState( GameState newState, bool loadingFreshScene = false )
  {
    m_pendingState = newState;
    
    if ( loadingFreshScene ) GameSingleton<CameraManager>.Instance.DetachCamera();
  }

  public StringTable GetStringTable()
  {
    return m_stringTableObject;

  }
  
  public void Unlock()
  {
    SaveData.Instance.HasUnlocked = true;
    // Runs the fade-out, front-end reload and fade-in sequence so the new unlock value shows in
    // the front end.
    StartCoroutine( HandleSwitchGameType() );
  }
  
  private void Awake()
  {
    // The unlock flag is set at startup, so IsFullGame reads true until the debug toggle flips it.
    SaveData.Instance.HasUnlocked = true;
    m_stringTableObject = GetComponent<StringTable>();
  }

  /// <summary>
  /// IsSignedIn mirrors the result while the two status flags get opposite values, so exactly one
  /// of them is true after a result arrives.
  /// </summary>
  private void OnSignedIn(bool success)
  {
    IsSignedIn = success;
    if (success)
    {
      SignInFailed = false;
      SignInSucces = true;
      Debug.Log( "Signed in" );
    }
    else
    {
      SignInFailed = true;
      SignInSucces = false;
      SignInName.SetSignedInState("Signing In Failed");
      Debug.LogError("Not signed in");
    }
  }
  
  /// <summary>
  /// Waits for the fade-out to finish before queuing Frontend and reloading objects, so the reload
  /// happens while faded out; the fade-in starts in the same frame, before Update has applied the
  /// queued state.
  /// </summary>
  private System.Collections.IEnumerator HandleSwitchGameType()
  {
    FadeManager.Instance.FadeOut();
    
    while ( !FadeManager.Instance.FinishedFading())
    {
      yield return null;
    }
    
    SetState( GameState.Frontend );
    
    GameSingleton<OBROFENFrontEndManager>.Instance.Reload();
    DemoModeEnable.ReloadObjects();

    FadeManager.Instance.FadeIn();
  }
  
  private System.Collections.IEnumerator Start()
  {
    // The toggle flips the unlock flag rather than setting it, then runs the same switch sequence
    // as Unlock.
    m_toggleFullGame.Toggle = () => 
    { 
      SaveData.Instance.HasUnlocked = !SaveData.Instance.HasUnlocked; 
      StartCoroutine( HandleSwitchGameType() );
    };
    
  
  
    // AddMenuOption is retried once per frame until it returns true.
    while(!DebugMenu.AddMenuOption( m_toggleFullGame ))
    {
      yield return null;
    }
  }

  /// <summary>
  /// Clears both result flags so neither reports an old result while signing in.
  /// </summary>
  public void SignIn()
  {
    SignInSucces = false;
    SignInFailed = false;
    Debug.Log( "Signing in" );
    SignInName.SetSignedInState("Signing In");

  }

  private void OnDestroy()
  {
    DebugMenu.RemoveMenuOption( m_toggleFullGame );
  }
  
  private void Update()
  {
    // A failure stored by the save system is rethrown here on the main thread, every frame while
    // it stays set.
    if ( SaveData.Instance.SaveException != null ) throw SaveData.Instance.SaveException;
  
    // UpdateCurrentState runs first, so a transition it queues, such as EndGame to Results, is
    // applied in this same frame. A pending state equal to the current one is dropped without
    // re-entering it.
    if ( UpdateCurrentState() && m_pendingState != GameState.None )
    {
      if ( m_currentState != m_pendingState )
      {
        SetStateInternal( m_pendingState );
      }

      m_pendingState = GameState.None;
    }
    
    if ( Input.GetKeyDown( KeyCode.Escape ) ) Application.Quit();
    
  }
  
  private ToggleFullGameOption m_toggleFullGame = new ToggleFullGameOption();
  
  
  /// <summary>
  /// Assigns the state first and then performs its entry action; states without a case, such as
  /// SharkSelect or Leaderboard, only change the value.
  /// </summary>
  private void SetStateInternal( GameState newState )
  {
    CurrentState = newState;
    switch ( m_currentState )
    {
      case GameState.InGame:
      // Entering either InGame or None broadcasts StartGame.
      case GameState.None:
        MessageSystem.Send( Message.ID.StartGame );
        break;

      case GameState.Splash:
        m_runningFullGame = true;
        SceneManager.LoadSceneAsync( "Splash" );
        break;

      case GameState.Frontend:
        // The main level scene is loaded only the first time Frontend is entered; later returns to
        // Frontend load nothing.
        if ( !m_frontendAlreadyLoaded )
        {
          m_frontendAlreadyLoaded = true;
          SceneManager.LoadSceneAsync( MainLevelName );
        }
        break;

      case GameState.EndGame:
        FadeManager.Instance.FadeOut();
        break;
        
      case GameState.Results:
        // Results is queued only after the EndGame fade has finished, so this check normally
        // passes. Arcade games show results; other game types end the session and move straight to
        // Frontend by recursion, bypassing the pending-state queue.
        if ( FadeManager.Instance.FinishedFading() )
        {
          MessageSystem.Send( Message.ID.EndGame );
          if ( Gameplay.Instance.CurrentGameType == OptionSelection.SelectionType.Arcade ) ResultsManager.Instance.ShowResults();
          else
          {
            MessageSystem.Send( Message.ID.EndSession );
            SetStateInternal( GameState.Frontend );
          }
        }
        break;
    }
  }

  /// <summary>
  /// Polls states that advance by themselves. It always returns true, so Update never holds back a
  /// pending state.
  /// </summary>
  private bool UpdateCurrentState()
  {
    switch ( m_currentState )
    {
      case GameState.EndGame:
      
        if ( FadeManager.Instance.FinishedFading() )
        {
          SetState( GameState.Results );
        }
      
      break;
    }
   
    return true;
  }
  
  /// <summary>
  /// Debug menu entry whose selection invokes the Toggle delegate assigned in Start.
  /// </summary>
  private class ToggleFullGameOption : DebugMenu.Menu.Option
  {
    public Action Toggle;
    
    public override void Select( DebugMenu menu ) => Toggle();
    
    public override string ToString() => "Toggle demo mode";
  }
  
}
