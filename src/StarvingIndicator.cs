/*
 * A HUD overlay that, while the shark is alive, asks each configured HUDFeedbackItem whether it
 * should activate and shows that item's localised text plus its extra text. When an item fires
 * while the overlay is inactive, it counts a repeat, takes the item's duration, resets loops or
 * turns the item back on as the HUDItem flags ask, and broadcasts TriggerHUDOn. On death the
 * duration is set to zero.
 */
using UnityEngine;

public class StarvingIndicator : HUDItem
{
    [Tooltip("The bounds at which starving info is displayed, and the text to display")]
    [SerializeField]
    FeedbackInfo[]      m_feedbackInfo;

    DataRef<Shark>      m_shark = new DataRef<Shark>();

    public override void Start()
    {
        // The feedback items are started before the base HUDItem setup.
        foreach(FeedbackInfo info in m_feedbackInfo)
        {
            info.FeedbackItem.Start();
        }
        base.Start();
    }

    public override void UpdateItem()
    {
        if(m_shark.IsValid)
        {
            // stop function if dead
            if(m_shark.Data.IsAlive)
            {
                foreach(FeedbackInfo info in m_feedbackInfo)
                {
                    // Each activating item overwrites the text, so when several fire in one frame,
                    // the last one in the array is what shows.
                    if(info.FeedbackItem.CheckForActivate())
                    {
                        // Trigger State
                        GetComponent<LocaliseText>().text   = (info.FeedbackItem.GetFeedbackText());

                        // Needs a LocaliseText on this object. The item's extra text is appended
                        // to OverlayText after the key has been pushed through that component.
                        string text     = OverlayText.text;
                        text            += info.FeedbackItem.GetExtraFeedbackText();
                        OverlayText.text = text;


                        if(OverlayStatePublic == OverlayState.inactive)
                        {
                            info.FeedbackItem.IncrementRepeats();
                            OverlayDuration = info.FeedbackItem.OverlayDuration;

                            if(OneShot)
                            {
                                ResetLoopCount();
                            }

                            if(FadeOnInactivity)
                            {
                                TriggerItemBackOn();
                            }

                            MessageSystem.Send(Message.ID.TriggerHUDOn);
                        }
                    }
                }
            }
            else
            {
                // Death, ensure overlay fades instantly
                OverlayDuration = 0.0f;
            }
        }

        // The base update runs every frame, whether or not the shark reference is valid.
        base.UpdateItem();
    }

    /// <summary>
    /// An inspector-editable entry that pairs a HUDFeedbackItem with a text and a colour.
    /// </summary>
    [System.Serializable]
    class FeedbackInfo
    {
        [SerializeField]
        string          m_feedbackText;

        [SerializeField]
        Color           m_feedbackColour;

        [SerializeField]
        HUDFeedbackItem m_feedbackItem;

        public string FeedbackText
        {
            get
            {
                return m_feedbackText;
            }
        }

        public HUDFeedbackItem FeedbackItem
        {
            get
            {
                return m_feedbackItem;
            }
        }

        public Color FeedbackColour
        {
            get
            {
                return m_feedbackColour;
            }
        }
    }
}
