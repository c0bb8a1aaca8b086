/*
 * Runs the shark's death sequence as a small state machine that the SharkDeath message starts. It
 * waits out the shark's slow-down time, then runs a timed phase where the shark rises and spins,
 * then moves the game to its end state. The shark comes through a DataRef, so it only moves once a
 * Shark has been provided. State changes go through SetCycleState, which cleans up the old state
 * before initialising the new one.
 */
using UnityEngine;
using System.Collections;

public class SharkDeathAnimation : MonoBehaviour
{
    [SerializeField]
    private float m_floatUpSpeed = 1.0f;

    private float m_deathAnimTimeStarted = 0;

    [SerializeField]
    private Vector3 m_rotationUpperLimit;
    [SerializeField]
    private Vector3 m_rotationLowerLimit;

    private DeathCycleState m_deathCycleState;

    private float m_deathAnimDuration = 2f;

    DataRef<Shark> m_shark = new DataRef<Shark>();

    public enum DeathCycleState
    {
        idle,
        slowingDown,
        playAnim,
        floatingShark,
        end
    };

    private SharkAnimationController m_animController;

    private Vector3 m_cachedRandomRotation;

    // Use this for initialization
    void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.SharkDeath, OnTriggerDeathAnimation);

        m_animController = GetComponentInChildren<SharkAnimationController>();

        // A per-axis spin rate, drawn once between the two limits; FloatUp applies it in degrees
        // per second.
        m_cachedRandomRotation = new Vector3(
            Random.Range(m_rotationUpperLimit.x, m_rotationLowerLimit.x),
            Random.Range(m_rotationUpperLimit.y, m_rotationLowerLimit.y),
            Random.Range(m_rotationUpperLimit.z, m_rotationLowerLimit.z));
    }

    // Update is called once per frame
    void Update()
    {
        switch (m_deathCycleState)
        {
            case DeathCycleState.idle:
                break;
            case DeathCycleState.slowingDown:
                // The death start time and slow-down duration both come from the Shark data, so
                // with no valid Shark this state never advances.
                if (m_shark.IsValid && (GameTime.time - m_shark.Data.DeathStartingTime) > m_shark.Data.DeathDurationOfSlow)
                {
                    SetCycleState(DeathCycleState.playAnim);
                }
                break;
            case DeathCycleState.playAnim:
                // Timed from m_deathAnimTimeStarted, which InitCycleState sets on entering
                // playAnim; entering at 10.0 with the 2 second duration switches to end at 12.0 or
                // later.
                if (GameTime.time - m_deathAnimTimeStarted >= m_deathAnimDuration)
                {
                    SetCycleState(DeathCycleState.end);
                }
                FloatUp();
                break;
            // Nothing leaves this state here, so the shark keeps floating and SetState(EndGame) is
            // repeated every frame while this component updates.
            case DeathCycleState.end:

                FloatUp();

                GameSingleton<MainGame>.Instance.SetState(MainGame.GameState.EndGame);
                break;
            default:
                break;
        }
    }

    private void FloatUp()
    {
        // Float up...
        if (m_shark.IsValid)
        {
            // Rises by speed times frame time from the transform position; a speed of 1.0 at a
            // 0.02 second frame lifts the shark 0.02 units.
            m_shark.Data.RigidBody.MovePosition(m_shark.Data.transform.position + Vector3.up * GameTime.deltaTime * m_floatUpSpeed);
            // The current rotation is turned into Euler angles and advanced by the cached spin
            // rate scaled by frame time.
            var euler = m_shark.Data.RigidBody.rotation.eulerAngles;
            euler += GameTime.deltaTime * m_cachedRandomRotation;
            m_shark.Data.RigidBody.MoveRotation(Quaternion.Euler(euler));
        }
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SharkDeath, OnTriggerDeathAnimation);
    }

    private void OnTriggerDeathAnimation(Message.ID message, Message.Payload payload)
    {
        SetCycleState(DeathCycleState.slowingDown);
    }

    /// <summary>
    /// Any caller can force a state here, not only the message handler and Update.
    /// </summary>
    public void SetCycleState(DeathCycleState state)
    {
        CleanupCycleState(m_deathCycleState);

        m_deathCycleState = state;

        InitCycleState(m_deathCycleState);
    }

    void InitCycleState(DeathCycleState state)
    {
        switch (state)
        {
            case DeathCycleState.idle:
                break;
            case DeathCycleState.playAnim:
                m_deathAnimTimeStarted = GameTime.time;
                break;
            default:
                break;
        }
    }

    void CleanupCycleState(DeathCycleState state)
    {
        switch (state)
        {
            default:
                break;
        }
    }

    /// <summary>
    /// Coroutine that switches to playAnim after the given delay in seconds.
    /// </summary>
    IEnumerator WaitToPlayAnim(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        SetCycleState(DeathCycleState.playAnim);
    }
}
