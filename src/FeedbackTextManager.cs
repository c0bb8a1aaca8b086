/*
 * Listens on MessageSystem for the level-up fanfare and score messages, subscribing in Awake and
 * unsubscribing in OnDestroy. A fanfare stores a localisation key, takes a pooled copy of the
 * LevelUp prefab, writes the key into every LocaliseText under it and points any
 * CameraFacingBillboard at the main camera; the score handler does nothing.
 */
using UnityEngine;
using System;

public class FeedbackTextManager : MonoBehaviour
{
    public enum FeedbackType
    {
        LevelUp,
        DisplayScore
    }

    [Serializable]
    private class FeedbackObject
    {
        [SerializeField]
        [Tooltip("GameObject Prefab for the Feedback Text.")]
        private GameObject m_prefab = null;

        [SerializeField]
        private FeedbackType m_type;

        public GameObject Prefab { get { return m_prefab; } }
        public FeedbackType Type { get { return m_type; } }
    }

    /// <summary>
    /// GetFeedbackObject indexes this array by enum value, so element 0 must be the LevelUp entry
    /// and element 1 the DisplayScore entry; a shorter array throws IndexOutOfRangeException.
    /// </summary>
    [SerializeField] private FeedbackObject[] m_feedbackObjects;

    private string m_feedbackString;
    private float m_score;

    private void Awake()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.TriggerLevelUpFanfare, OnTriggerFanfare);
        MessageSystem.Receive<Message.Action>(Message.ID.CollectScore, OnScoreReceived);
        m_feedbackString = string.Empty;
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.TriggerLevelUpFanfare, OnTriggerFanfare);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.CollectScore, OnScoreReceived);
    }

    private void DisplayFeedback(FeedbackObject feedbackObj)
    {
        GameObject feedback = ObjectPool.Instantiate(feedbackObj.Prefab);

        // Unity's bool conversion is false for a null or destroyed object, so nothing is set up
        // when the pool returns none.
        if (feedback)
        {
            LocaliseText[] localiseTexts = feedback.GetComponentsInChildren<LocaliseText>();

            if (localiseTexts.Length > 0)
            {
                foreach (var localiseText in localiseTexts)
                {
                    localiseText.text = m_feedbackString;
                }
            }

            CameraFacingBillboard billboard = feedback.GetComponentInChildren<CameraFacingBillboard>();

            if (billboard)
            {
                billboard.m_Camera = Camera.main.transform;
            }
        }
    }

    private void OnTriggerFanfare(Message.ID message, Message.Payload payload)
    {
        m_feedbackString = "STR_UI_LevelUp";
        DisplayFeedback(GetFeedbackObject(FeedbackType.LevelUp));
    }

    private void OnScoreReceived(Message.ID message, Message.Payload payload)
    {
    }

    private FeedbackObject GetFeedbackObject(FeedbackType type)
    {
        return m_feedbackObjects[(int)type];
    }
}
