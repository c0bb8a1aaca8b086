/*
 * A cage treasure for hunt missions whose content depends on the shark type and the mission mode;
 * it opens only after the tracker reports the cage unlocked. Opening plays the cage animation,
 * turns on god mode and stops fish aggression, then after a fixed wait restores both and reports
 * the collection to the tracker. In time attack or as GreatWhite the content is a spinning prefab;
 * otherwise it is a caged shark model with its own loop and open animations.
 */
using UnityEngine;
using System.Collections;

public class MissionTreasureCage : MissionTreasure
{
    [SerializeField] private GameObject[]       m_prefabs;
    [SerializeField] private Animation          m_cageAnim;
    [SerializeField] private GameObject         m_cageKey;
    [SerializeField] private Collider           m_outofboundsCollider;

    private const string        SharkLoopAnimName   = "_CageLoop";
    private const string        SharkOpenAnimName   = "_CageOpen";
    private const string        CageLoopAnimName    = "Cage_{0}_Loop";
    private const string        CageOpenAnimName    = "Cage_Open";

    private GameObject          m_cageContent;

    private DataRef<PlayerHealth> m_playerHealth    = new DataRef<PlayerHealth>();
    private DataRef<Shark>      m_shark             = new DataRef<Shark>();

    #region Virtuals

    /// <summary>
    /// Runs from the base Initialize after m_tracker is set, which IsTimeAttackMission needs.
    /// </summary>
    protected override void Initialize()
    {
        bool isGreatWhite = GameSingleton<Gameplay>.Instance.currentShark == Shark.SharkType.GreatWhite;

        m_cageKey.SetActive(false);
        Transform selfTransform = transform;
        if (m_tracker.IsTimeAttackMission() || isGreatWhite)
        {
            // GreatWhite takes the second-to-last prefab even in time attack, and any other shark
            // in time attack takes the last one.
            m_cageContent = Instantiate(isGreatWhite ? m_prefabs[m_prefabs.Length -2] : m_prefabs[m_prefabs.Length - 1]);
            Transform contentTransform = m_cageContent.transform;
            contentTransform.SetParent(selfTransform, true);
            contentTransform.localPosition = Vector3.zero;

            // The content copies the cage's bobbing and spin settings so that both move alike.
            var positionAnimation = contentTransform.GetComponent<PingPongPositionAnimation>();
            positionAnimation.m_speed = m_positionAnimation.m_speed;
            positionAnimation.m_amplitudePerAxis = m_positionAnimation.m_amplitudePerAxis;
            var rotationAnimation = contentTransform.GetComponent<RotationAnimation>();
            rotationAnimation.m_rotationSpeedPerAxis = m_rotationAnimation.m_rotationSpeedPerAxis;
        }
        
        else
        {
            // The prefab index is the shark enum value minus 3, so the current shark's value must
            // be at least 3 and must land inside m_prefabs.
            m_cageContent = Instantiate(m_prefabs[(int)GameSingleton<Gameplay>.Instance.currentShark-3]);
            Transform contentTransform = m_cageContent.transform;
            contentTransform.SetParent(selfTransform, true);
            contentTransform.localPosition = Vector3.zero;
            contentTransform.localRotation = Quaternion.Euler(0, 90, 0);
            // Animation names use the name of the enum value one above the current shark; for a
            // value of 4, the name of value 5 fills Cage_{0}_Loop.
            string sharkType = ((Shark.SharkType)((int)GameSingleton<Gameplay>.Instance.currentShark + 1)).ToString();
            m_cageAnim.Play( string.Format(CageLoopAnimName, sharkType));
            contentTransform.GetComponent<Animation>().Play(sharkType + SharkLoopAnimName);
        }
    }

    protected override void CollectOnEnter()
    {
        // Contact while the shark is dead is ignored and shows no message.
        if (!m_shark.Data.IsAlive)
            return;

        if (!m_tracker.isCageUnlocked)
        {
            GameSingleton<FGOLHUDManager>.Instance.ShowMessage(HUDMessageData.Types.MissionHuntNeedKeys);
            return;
        }
        m_collected = true;
        // Both colliders are switched off so that neither fires again during the opening sequence.
        m_collider.enabled = m_outofboundsCollider.enabled = false;
        m_tracker.CageReached();
        SFXSystem.Send(SFXSystem.AudioCue.TreasureCollected);
        MessageSystem.Send(Message.ID.UpgradingShark, new Message.Payload.BooleanPayload(true), true);

        RuleAgro.AgroFish = false;
        m_playerHealth.Data.ToggleGodMode(true);
        m_cageKey.SetActive(true);
        
        string sharkType = ((Shark.SharkType)((int)GameSingleton<Gameplay>.Instance.currentShark + 1)).ToString();
        m_cageAnim.CrossFade(string.Format(CageOpenAnimName, sharkType), 0.5f, PlayMode.StopAll);

        if (m_tracker.IsTimeAttackMission() || GameSingleton<Gameplay>.Instance.currentShark == Shark.SharkType.GreatWhite)
        {
            // The spin speeds up fiftyfold; for example, a per-axis speed of 2 becomes 100.
            m_cageContent.GetComponent<RotationAnimation>().m_rotationSpeedPerAxis *= 50f;
            // The wait is 3 seconds for spinning content and 7 for the shark's open animation,
            // after which the coroutine undoes god mode and aggression.
            StartCoroutine(WaitForAnimationsCoroutine(3f));
        }
        else
        {
            m_cageContent.GetComponent<Animation>().CrossFade(sharkType + SharkOpenAnimName, 0.5f, PlayMode.StopAll);
            StartCoroutine(WaitForAnimationsCoroutine(7f));
        }
    }

    private IEnumerator WaitForAnimationsCoroutine(float timeToWait)
    {
        yield return new WaitForSeconds(timeToWait);

        // Undoes the upgrade message, god mode and the aggression change from CollectOnEnter, then
        // tells the tracker.
        MessageSystem.Send(Message.ID.UpgradingShark, new Message.Payload.BooleanPayload(false), true);
        m_playerHealth.Data.ToggleGodMode(false);
        RuleAgro.AgroFish = true;
        m_tracker.Collected();
    }

    #endregion
}
