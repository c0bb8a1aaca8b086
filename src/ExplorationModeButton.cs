using UnityEngine;

public class ExplorationModeButton : MainMenuButton
{
    [SerializeField] private GameObject m_lock;
    
    #region Virtuals

    public override void Toggle(bool enable, bool forceHide = false)
    {
        // Unlocked once any GreatWhite collect best time has been recorded, that is, once it is
        // below the never-played time. A locked button stays disabled whatever enable is.
        bool unlocked = SaveData.Instance.GetBestTimes(Shark.SharkType.GreatWhite).collectBestTime < MissionBestTimes.NeverPlayedTime;

        m_lock.SetActive(!unlocked);

        m_collider.enabled = unlocked && enable;
        enabled = unlocked && enable;

        if (forceHide)
            m_buttonGroup.alpha = 0f;
    }

    #endregion
}
