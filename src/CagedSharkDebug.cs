/*
 * Runs a caged shark display. On start it hides the key object and loops a clip named after the
 * selected shark type on both the cage and the shark. PlayFreedomAnimation then shows the key and
 * cross-fades both animations to their opening clips.
 */
using UnityEngine;

public class CagedSharkDebug : MonoBehaviour
{
    //Constants
    private const string SharkLoopAnimName = "_CageLoop";
    private const string SharkOpenAnimName = "_CageOpen";
    private const string CageLoopAnimName = "Cage_{0}_Loop";
    private const string CageOpenAnimName = "Cage_Open";

    //References
    [SerializeField] private Animation m_cageAnimation;
    [SerializeField] private Animation m_sharkAnimation;
    [SerializeField] private GameObject m_keyGo;

    //Parameters
    [SerializeField] private Shark.SharkType m_shark = Shark.SharkType.Hammerhead;

    protected void Start()
    {
        m_keyGo.SetActive(false);
        // For Hammerhead the cage plays "Cage_Hammerhead_Loop", and the next line plays
        // "Hammerhead_CageLoop" on the shark.
        m_cageAnimation.Play(string.Format(CageLoopAnimName, m_shark.ToString()));
        m_sharkAnimation.Play(m_shark.ToString() + SharkLoopAnimName);
    }

    public void PlayFreedomAnimation()
    {
        // Outside play mode nothing happens, so calling this from the editor leaves the scene
        // untouched.
        if (Application.isPlaying)
        {
            m_keyGo.SetActive(true);
            // The half-second cross-fade uses StopAll, so the looping clip on each animation is
            // stopped.
            m_cageAnimation.CrossFade(string.Format(CageOpenAnimName, m_shark.ToString()), 0.5f, PlayMode.StopAll);
            m_sharkAnimation.CrossFade(m_shark.ToString() + SharkOpenAnimName, 0.5f, PlayMode.StopAll);
        }
    }
}
