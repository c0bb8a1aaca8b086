using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A general UI manager to control the Timer, Location marker, etc.
/// </summary>
public class UIDisplayManager : GameSingleton<UIDisplayManager>
{
   // Timer to stay on screen once some action over (location, powerup, etc.)
   private const float TimeToDisplayTimerFor = 4.0f;
   
   // Unique structure for defineing UI objects - use inspector for mapping
   [System.Serializable]
   class UIObject
   {
      // Base object to be enabled/disabled
      [SerializeField]
      [Tooltip("The root object")]
      private GameObject m_UIObject = null;
      public GameObject GameObject { get { return m_UIObject; } }

      // Text to display. Change its content via Text object
      [Tooltip("The text object used for displaying the content")]
      [SerializeField]
      private Text m_text;
      public Text Text { get { return m_text; } }

      // Target alpha value
      [Tooltip("Target alpha value to display")]
      [SerializeField]
      private float m_targetAlphaValue = 0.75f;
      public float TargetAlpha { get { return m_targetAlphaValue; } }

      // Offset from the camera at which the UI frame is displayed
      [SerializeField]
      [Tooltip("Offset from current camera position to display the object")]
      private Vector3 m_offset = Vector3.zero;
      public Vector3 Offset { get { return m_offset; } }

      // Lerping alpha for fading in/out
      [HideInInspector]
      public float m_currentAlpha = 0.0f;

      // Alpha value for this UI object to lerp to
      [HideInInspector]
      public float m_targetAlpha = 0.0f;

      // Distance to fade out minimum
      [SerializeField]
      [Tooltip("Minimum distance to display object before fading out")]
      private float m_fadeOutDistanceMin = 5.0f;
      public float FadeOutDistanceMin { get { return m_fadeOutDistanceMin; } }

      // Distance to fade out
      [Tooltip("Maximum distance to display object before fading out")]
      [SerializeField]
      private float m_fadeOutDistanceMax = 15.0f;
      public float FadeOutDistanceMax { get { return m_fadeOutDistanceMax; } }

      // The time this object was rendered - will fade a lot more after set time on display has elapsed
      [HideInInspector]
      public float m_timeOnDisplay = 0.0f;
   }

   // Timer linked to Timer powerup - shows on powerup collection
   [Tooltip("The on screen countdown timer")]
   [SerializeField]
   UIObject m_timer = null;
   
   // Current location name display - will fade with proximity
   [SerializeField]
   [Tooltip("The location name display")]
   UIObject m_locationName = null;

   // The remaining duration of the current timer
   float m_timeRemaining;

   /// <summary>
   /// Display Timer display over player's camera
   /// </summary>
   public void ShowTimerDisplay()
   {
      // Update transform
      m_timer.GameObject.transform.position = Camera.main.transform.position;
      // Offsets are applied along the camera's own axes, so the timer stays at the same spot
      // relative to the view whichever way the camera faces.
      m_timer.GameObject.transform.position += Camera.main.transform.forward * m_timer.Offset.z;
      m_timer.GameObject.transform.position += Camera.main.transform.up * m_timer.Offset.y;
      m_timer.GameObject.transform.position += Camera.main.transform.right * m_timer.Offset.x;
      Vector3 eulerAngles = Camera.main.transform.eulerAngles;
      // Roll is dropped so the timer text stays level when the camera banks.
      eulerAngles.z = 0.0f;
      m_timer.GameObject.transform.eulerAngles = eulerAngles;         

      // Setup alpha fading straight away - will fade back out in Update
      m_timer.m_currentAlpha = 0.0f;
      // Alpha restarts at zero and eases toward the target in FadeDisplay, so each show fades in
      // again from invisible.
      m_timer.m_targetAlpha = m_timer.TargetAlpha;
      // Starts the display window; FadeDisplay drops the target alpha once TimeToDisplayTimerFor
      // seconds have passed from here.
      m_timer.m_timeOnDisplay = GameTime.time;
   }

   /// <summary>
   /// Display Location display over player's camera
   /// </summary>
   public void ShowLocationDisplay(string text)
   {
      // Enable object if disabled
      if (!m_locationName.GameObject.activeInHierarchy)
      {
         // The object may have been switched off by HideLocationDisplay, so it has to be
         // re-enabled before it can be seen.
         m_locationName.GameObject.SetActive(true);
      }

      // Update transform
      if (Camera.main)
      {
         Vector3 pos = Camera.main.transform.position;
         pos += Camera.main.transform.forward * m_locationName.Offset.z;
         pos += Camera.main.transform.up * m_locationName.Offset.y;
         pos += Camera.main.transform.right * m_locationName.Offset.x;
         // Height is capped at 45 so the label is never placed above that world height, however
         // high the camera is.
         if (pos.y > 45.0f)
         {
            pos.y = 45.0f;
         }
         m_locationName.GameObject.transform.position = pos;
      }
      // Without a main camera the rotation falls back to zero while the position stays where it
      // was.
      Vector3 euler = (Camera.main) ? Camera.main.transform.eulerAngles : Vector3.zero;
      euler.z = 0.0f;
      // Pitch and roll are both dropped, so the label only turns about the vertical axis and stays
      // upright.
      euler.x = 0.0f;
      m_locationName.GameObject.transform.eulerAngles = euler;
      
      // Setup alpha fading straight away - will fade back out in Update
      m_locationName.m_currentAlpha = 0.0f;
      m_locationName.m_targetAlpha = m_locationName.TargetAlpha;
      m_locationName.m_timeOnDisplay = GameTime.time;

      // Update text
      m_locationName.Text.text = text;
   }

   /// <summary>
   /// Hides the current location display
   /// </summary>
   public void HideLocationDisplay()
   {
      // The object is switched off outright with no fade; ShowLocationDisplay turns it back on.
      m_locationName.GameObject.SetActive(false);
   }

   /// <summary>
   /// Hide/Reset all displays
   /// </summary>
   public void Reset()
   {
      ResetDisplay(m_timer);
      ResetDisplay(m_locationName);
   }

   /// <summary>
   /// Resets a single UI object
   /// </summary>
   /// <param name="obj"></param>
   private void ResetDisplay(UIDisplayManager.UIObject obj)
   {
      obj.m_currentAlpha = 0.0f;
      obj.m_targetAlpha = 0.0f;

      // Only the text alpha is cleared; the root objects stay active and keep their position.
      obj.Text.color = new Color(obj.Text.color.r, obj.Text.color.g, obj.Text.color.b, 0.0f);
   }

   /// <summary>
   /// Init
   /// </summary>
   void Awake()
   {
      Reset();

      // Timer values come only through this message; m_timeRemaining keeps its last value until
      // the next one arrives.
      MessageSystem.Receive<Message.Action>(Message.ID.TimerUpdate, OnTimerUpdated);
      MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnEndGame);
   }

   /// <summary>
   /// Cleanup
   /// </summary>
   void OnDestroy()
   {
      // Unregisters the handler so the message system does not call back into a destroyed object.
      MessageSystem.StopReceiving<Message.Action>(Message.ID.TimerUpdate, OnTimerUpdated);
      MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnEndGame);
   }

   /// <summary>
   /// Hide all displays once play ends, so no countdown shows on the results or the front end
   /// </summary>
   private void OnEndGame(Message.ID message, Message.Payload payload)
   {
      Reset();
   }

   /// <summary>
   /// On a timer update event, we update the display - text update managed in Update()
   /// </summary>
   /// <param name="message"></param>
   /// <param name="payload"></param>
   private void OnTimerUpdated(Message.ID message, Message.Payload payload)
   {
      // The cast gives null for any other payload type, and reading Time from it would then throw.
      Message.Payload.TimerUpdate updatePayload = payload as Message.Payload.TimerUpdate;
      m_timeRemaining = updatePayload.Time;
      ShowTimerDisplay();
   }

   /// <summary>
   /// Update
   /// </summary>
   void Update()
   {
      // Only update displays if in time attack mode
      if (GameSingleton<Gameplay>.Instance.CurrentGameType == OptionSelection.SelectionType.Arcade)
      {
         // Outside time attack the timer is never faded, so its alpha stays wherever Reset or the
         // last fade left it.
         FadeDisplay(m_timer);
      }

      // The text is refreshed while the timer is showing, even on frames where FadeDisplay is not
      // run.
      UpdateTimerDisplay();

      // Fade display
      FadeDisplay(m_locationName);
   }
   
   /// <summary>
   /// Updates the timer display text if it is being shown
   /// </summary>
   void UpdateTimerDisplay()
   {
      if (m_timer.m_targetAlpha > 0.0f)
      {
         // Update text
         // The last update of a countdown can fall just below zero, which would read "-01:59".
         float remaining = Mathf.Max(m_timeRemaining, 0.0f);
         // Worked example: 125.7 s gives 2 minutes, then floor(5.7) = 5 seconds, so the text reads
         // "02:05".
         int mins = Mathf.FloorToInt(remaining / 60.0f);
         int seconds = Mathf.FloorToInt(remaining - mins * 60);
         m_timer.Text.text = string.Format("{0:00}:{1:00}", mins, seconds);
      }
   }

   /// <summary>
   /// Perform a display fade if needed
   /// </summary>
   /// <param name="obj"></param>
   void FadeDisplay(UIObject obj)
   {
      // Reduce alpha to 0 if after set time
      if (GameTime.time > obj.m_timeOnDisplay + TimeToDisplayTimerFor)
      {
         // After the display window, alpha only goes down from here; only a new Show call raises
         // the target again.
         obj.m_targetAlpha = 0.0f;
      }

      // Follow player camera
      else if (Camera.main)
      {
         // Reduce alpha if too close to object
         float distance = (Camera.main.transform.position - obj.GameObject.transform.position).magnitude;
         // Inside the min/max distance band the target is left as it is; outside the band the
         // object fades out, and it does not fade back in if the distance returns to the band.
         if (distance < obj.FadeOutDistanceMin)
         {
            obj.m_targetAlpha = 0.0f;
         }
         // Reduce alpha if too far away
         else if (distance > obj.FadeOutDistanceMax)
         {
            obj.m_targetAlpha = 0.0f;
         }
      }

      // Update display alpha
      obj.m_currentAlpha = Mathf.Lerp(obj.m_currentAlpha, obj.m_targetAlpha, 2.0f * GameTime.deltaTime);
      obj.Text.color = new Color(obj.Text.color.r, obj.Text.color.g, obj.Text.color.b, obj.m_currentAlpha);
   }
}
