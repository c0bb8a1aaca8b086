/*
 * Runs named clips on an Animator through a three-state tracker. A request plays the clip, waits
 * until layer 0 reports that state, then waits until layer 0 is in a state named Idle, when the
 * tracker goes idle and forgets the name. PlayIfInactive starts a clip only when idle,
 * PlayOverride starts one at any time unless the current clip is Death, and IsInIdle lets callers
 * wait for clips to end.
 */
using UnityEngine;

public class SharkMechanimController : MonoBehaviour
{
    enum AnimatorState
    {
        idle,
        waitingForAnim,
        playingAnim
    };

    private AnimatorState m_animatorState = AnimatorState.idle;

    [System.Serializable]
    class AnimationInfo
    {
        [SerializeField]
        private string m_animationName;
    }

    [SerializeField]
    private Animator m_animator;

    private bool m_animationTriggered = false;

    private bool m_transitioningToIdle = false;

    private DataRef<Shark> m_shark = new DataRef<Shark>();

    private string m_currentAnimName = string.Empty;

    void Start ()
    {

    }

    private void Update()
    {
        switch(m_animatorState)
        {
            case AnimatorState.idle:
            {
                if(m_currentAnimName != string.Empty)
                {
                    SwitchState(AnimatorState.waitingForAnim);
                }
                
                break;
            }

            // If the Animator never enters a state with this name, the tracker stays here and
            // IsInIdle keeps returning false.
            case AnimatorState.waitingForAnim:
            {
                if (m_animator.GetCurrentAnimatorStateInfo(0).IsName(m_currentAnimName))
                {
                    SwitchState(AnimatorState.playingAnim);
                }
                
                break;
            }

            case AnimatorState.playingAnim:
            {
                if(m_animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    SwitchState(AnimatorState.idle);
                }

                break;
            }
        }
    }

    private void SwitchState(AnimatorState state)
    {
        CleanupState(m_animatorState);

        m_animatorState = state;

        InitState(m_animatorState);
    }

    private void InitState(AnimatorState state)
    {
        switch(state)
        {
            case AnimatorState.idle:
            {
                m_currentAnimName = string.Empty;
                break;
            }

            case AnimatorState.waitingForAnim:
            {
                // Entering this state is what starts the clip, so an override restarts from here
                // even in the middle of another clip.
                m_animator.Play(m_currentAnimName);
                break;
            }

            case AnimatorState.playingAnim:
            {
                break;
            }
        }
    }

    private void CleanupState(AnimatorState state)
    {
        switch (state)
        {
            case AnimatorState.idle:
            {
                break;
            }

            case AnimatorState.waitingForAnim:
            {
                break;
            }

            case AnimatorState.playingAnim:
            {
                break;
            }
        }

    }

    public void PlayIfInactive(string animName)
    {
        if (m_animatorState == AnimatorState.idle)
        {
            m_currentAnimName = animName;
            SwitchState(AnimatorState.waitingForAnim);
        }
    }

    public void PlayOverride(string animName)
    {
        // Once Death has been requested the name stays Death until the tracker returns to idle, so
        // later overrides are refused.
        if (m_currentAnimName != "Death")
        {
            m_currentAnimName = animName;
            SwitchState(AnimatorState.waitingForAnim);
        }
    }

    public bool IsInIdle()
    {
        if (m_animatorState == AnimatorState.idle)
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// True once layer 0 is in Death with normalizedTime of at least 1, that is, after one full
    /// play of the clip.
    /// </summary>
    public bool IsDeathAnimFinished()
    {
        float progress = m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime;

        if (m_animator.GetCurrentAnimatorStateInfo(0).IsName("Death"))
        {
            if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                return true;
            }
        }

        return false;
    }
}
