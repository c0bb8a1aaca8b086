/*
 * Sends the player back to the closest reset point when an EnterLocation message names the "TURN
 * BACK" zone. A three-state machine drives it: the message moves Idle to FadeOut, and Update moves
 * FadeOut to FadeIn and FadeIn to Idle once more than m_fadeDuration seconds of GameTime have
 * passed in each. SwitchState cleans up the old state before initialising the new one, and the
 * teleport of camera rig and shark sits in the FadeOut cleanup, so it happens while the screen is
 * faded out. Start and Stop bracket the message subscription, and Update must run every frame for
 * the timers to advance.
 */
using System;
using DataRef.Extensions;
using UnityEngine;

[Rule(IRule.Type.OutOfBounds)]
public class RuleOutOfBounds : Rule<RuleOutOfBounds>
{
    private enum TransitionState
    {
        Idle,
        FadeOut,
        FadeIn
    }

    /// <summary>
    /// Starts at Idle, the enum's default value, so no transition runs until a "TURN BACK" message
    /// arrives.
    /// </summary>
    private TransitionState m_state;
    /// <summary>
    /// GameTime stamps taken in InitState; Update measures each fade's elapsed time from them.
    /// </summary>
    private float m_fadeinTimer;
    private float m_fadeoutTimer;
    /// <summary>
    /// Written when a transition starts but never read.
    /// </summary>
    private float m_lastOutOfBounds;
    /// <summary>
    /// Shared by both fades, so a whole transition lasts a little over twice this value, about 0.5
    /// seconds.
    /// </summary>
    private float m_fadeDuration = 0.25f;


    private DataRef<Shark> m_shark = new DataRef<Shark>();

    /// <summary>
    /// Never read; the transition starts as soon as the location message arrives.
    /// </summary>
    private float m_outOfBoundsDelay = 3.0f;





    public override void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.EnterLocation, OnEnterLocation);
    }

    public override void Stop()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EnterLocation, OnEnterLocation);
    }

    public override void Update()
    {
        switch (m_state)
        {
            case TransitionState.Idle:
                break;

            case TransitionState.FadeOut:
                // Strict comparison: the switch happens on the first frame after more than
                // m_fadeDuration has passed since the fade out began.
                if (GameTime.time - m_fadeoutTimer > m_fadeDuration)
                {
                    SwitchState(TransitionState.FadeIn);
                }

                break;

            case TransitionState.FadeIn:
                // Returning to Idle lets the next "TURN BACK" message start a new transition.
                if (GameTime.time - m_fadeinTimer > m_fadeDuration)
                {
                    
                    SwitchState(TransitionState.Idle);
                }

                break;
        }
    }

    private void OnEnterLocation(Message.ID message, Message.Payload payload)
    {
        var location = payload as Message.Payload.EnterLocation;

        // Payloads of another type, and every other location name, are ignored.
        if(location != null && location.Location == "TURN BACK")
        {
            // A "TURN BACK" message arriving mid-transition is dropped, so a running transition is
            // never restarted.
            if(m_state == TransitionState.Idle)
            {
                m_lastOutOfBounds = GameTime.time;
                SwitchState(TransitionState.FadeOut);
            }
        }
    }

    private void SwitchState(TransitionState state)
    {
        // Cleanup of the old state runs first; for FadeOut that is the teleport, which therefore
        // lands between the two fades.
        CleanUpState(m_state);
        m_state = state;
        InitState(m_state);
    }

    private void CleanUpState(TransitionState state)
    {
        switch (state)
        {
            case TransitionState.Idle:
                break;

            case TransitionState.FadeOut:
                // Moves the camera's parent, the rig, rather than the camera itself, onto the
                // closest reset point.
                GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform().parent.transform.position = GameSingleton<Gameplay>.Instance.GetClosestReset().position;

                // Read before the rotations are reset below, so it holds the camera's pitch at the
                // moment of the teleport. eulerAngles.x lies from 0 to 360, so a pitch of -10
                // degrees reads as 350.
                Vector3 rotation = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform().rotation.eulerAngles;

                // Upward pitch, x above 180, puts the rig at height 0; x = 350 takes this branch.
                if(rotation.x > 180.0f && rotation.x <= 360.0f)
                {
                    Vector3 position = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform().parent.transform.position;
                    position.y = 0.0f;
                    GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform().parent.transform.position = position;
                }

                // Downward pitch, x above 0 up to 180, puts the rig at height 40. An x of exactly
                // 0 matches neither branch and keeps the reset point's height.
                if(rotation.x > 0.0f && rotation.x <= 180.0f)
                {
                    Vector3 position = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform().parent.transform.position;
                    position.y = 40.0f;
                    GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform().parent.transform.position = position;
                }

                // Rig and camera both take the reset point's rotation, discarding the pitch read
                // above.
                GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform().parent.transform.rotation = GameSingleton<Gameplay>.Instance.GetClosestReset().rotation;


                GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform().rotation = GameSingleton<Gameplay>.Instance.GetClosestReset().rotation;
                // The shark goes to the reset point's own position, without the height change
                // applied to the rig.
                m_shark.Data.transform.position = GameSingleton<Gameplay>.Instance.GetClosestReset().position;
                break;

            case TransitionState.FadeIn:
                break;

        }
    }

    private void InitState(TransitionState state)
    {
        switch (state)
        {
            case TransitionState.Idle:
                break;

            case TransitionState.FadeOut:
                // The fade starts and its start time is recorded in the same frame, matching the
                // duration Update waits for.
                m_fadeoutTimer = GameTime.time;
                FadeManager.Instance.FadeOut(m_fadeDuration);
                break;

            case TransitionState.FadeIn:
                m_fadeinTimer = GameTime.time;
                FadeManager.Instance.FadeIn(m_fadeDuration);
                break;

        }
    }
}
