/*
 * Batches score pickups into one floating bubble. Each CollectScore message adds to a cached total
 * and a position list and restarts a timer. Once m_scoreDelay passes without a new pickup, Update
 * shows one pooled bubble with the total and clears the batch. The bubble goes to the pickup
 * nearest the shark and is given the current camera, which is cached until EndGame clears it.
 * Explore mode disables the component, TriggerExploreMode stops a pending batch from showing while
 * keeping its total, and EndGame re-enables the component and marks it active.
 */
using System.Collections.Generic;

using UnityEngine;

public class ScoreDisplay : MonoBehaviour
{
    [SerializeField]
    private GameObject m_scoreDisplayPrefab;
    
    [SerializeField]
    [Tooltip("The Delay between collecting a score and showing it. If another score is collected in the meantime, the timer will be reset and the scores pooled.")]
    private float m_scoreDelay;
    
    [Tooltip("The Offset from the shark that the bubble will appear.")]
    [SerializeField]	
    private Vector3 m_bubbleOffset;
    
    private DataRef<Shark> m_shark = new DataRef<Shark>();

    private bool m_active;
    
    private int m_cachedScore;
    
    private Vector3 m_cachedPosition;

    private List<Vector3> m_cachedPosList;
    private float m_scoreCollectedTime;

    private Transform m_cameraPlacement;

    private void Start()
    {
        // offset the score bubble up by 35 (the old bubble location)
        m_bubbleOffset = new Vector3(0, 0, 35);    
        m_cachedPosList = new List<Vector3>();

        MessageSystem.Receive<Message.Action>(Message.ID.CollectScore, OnScoreCollected);
        MessageSystem.Receive<Message.Action>(Message.ID.TriggerExploreMode, OnHUDDisable);
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnEndGame);

    }

    private void Update()
    {
        // disable score popup when in explore mode
        if(Gameplay.Instance.CurrentGameType == OptionSelection.SelectionType.Explore)
        {
            this.enabled = false;
            return;
        }
        
        // Nothing is shown while no batch is pending or while the shark is dead; having no shark
        // at all does not block display.
        if (!m_active || (m_shark.IsValid && !m_shark.Data.IsAlive))
	        return;
 
        // With a delay of 0.5, pickups at 10.0 and 10.3 are shown together from 10.8 on, as one
        // bubble with their summed value.
        if (GameTime.time - m_scoreCollectedTime >= m_scoreDelay)
	        DisplayScore();
    }
	
    private void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.CollectScore, OnScoreCollected);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.TriggerExploreMode, OnHUDDisable);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnEndGame);
    }
	
    private void OnScoreCollected(Message.ID message, Message.Payload payload)
    {
        var collectPayload = payload as Message.Payload.CollectValue;
        if (collectPayload != null)
        {
	        // Each pickup restarts the delay, so a steady stream of pickups keeps putting the
	        // bubble off.
	        m_scoreCollectedTime = GameTime.time;
	        m_cachedScore += collectPayload.Value;
	        // Last pickup position, used when the list holds fewer than two entries.
	        m_cachedPosition = collectPayload.Position;
            m_cachedPosList.Add(collectPayload.Position);
	        m_active = true;
        }
    }
	
    private void DisplayScore()
    {
        // If the pool returns nothing, the batch is still cleared below and that score is not
        // shown.
        GameObject displayObj = ObjectPool.Instantiate(m_scoreDisplayPrefab);
        if (displayObj)
        {
            Transform displayTransform = displayObj.transform;
            // Fetched once and refreshed only after EndGame sets it back to null.
            if (m_cameraPlacement == null)
            {
                m_cameraPlacement = CameraManager.Instance.GetCurrentCameraTransform();
            }

	        // With several pickups the bubble goes to the one nearest the shark. Without a
	        // shark it goes to the first pickup.
	        if (m_cachedPosList.Count > 1)
	        {
	            Vector3 nearestPoint = m_cachedPosList[0];
	            if (m_shark.IsValid)
                {
	                // Keeps the pickup with the smallest distance to the shark; on a tie the
	                // earlier pickup stays.
	                for (int i = 0; i < m_cachedPosList.Count; ++i)
	                {
	                    Vector3 offset = m_cachedPosList[i] - m_shark.Data.transform.position;
	                    float distance = offset.magnitude;
	                    
                        Vector3 nearestOffset = nearestPoint - m_shark.Data.transform.position;
	                    float nearestDistance = nearestOffset.magnitude;	
	                    
                        if(distance < nearestDistance)
                                nearestPoint = m_cachedPosList[i];
	                }
                }
                
                
                displayTransform.position = nearestPoint;
	        }
	        else
	        {
	            // Covers a single pickup and also an empty list, as after EndGame, where the last
	            // cached position is reused.
	            displayTransform.position = m_cachedPosition;
            }
	        
	        // The prefab must carry a ScoreBubble component.
	        ScoreBubble bubble = displayObj.GetComponent<ScoreBubble>();
	        bubble.m_text.text = m_cachedScore.ToString();
            
	        bubble.m_camBillboard.m_Camera = m_cameraPlacement;
        }
        // Cleared after every display attempt, so the next pickup starts a fresh batch.
        m_cachedScore = 0;
        m_active = false;	
	    m_cachedPosList = new List<Vector3>();	
	    m_scoreCollectedTime = 0;
    }

    private void OnEndGame(Message.ID message, Message.Payload payload)
    {
        enabled = true;
        // Forces the next Update to display whatever is cached; m_scoreCollectedTime is 0 after a
        // display, so the delay has usually passed already.
        m_active = true;
        m_cameraPlacement = null;
    }
    
    private void OnHUDDisable(Message.ID message, Message.Payload payload)
    {
        m_active = false;
    }
}
