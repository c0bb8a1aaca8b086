/*
 * Shows the purchase screen when a DisplayUpsell message arrives, then reads gaze or pointer input
 * each frame while active. HandleShow and HandleHide are coroutines that wait on FadeManager and
 * switch the state. While active, aiming at the buy button and clicking starts the full-game
 * purchase. Any other selection click, or the back input, hides the screen and returns to the
 * frontend. A successful purchase hides the screen and unlocks the game.
 */
using System.Collections;
using UnityEngine;
using System;
using GALVIVO.Store;

/// <summary>
/// <para>Manages purchasing of IAP to unlock full game.</para>
/// </summary>
[Author("Alex Example", Version = "v1.0", Email = "alex.example@studio.example" )]
public class Upsell : MonoBehaviour
{
    enum State
    {
        Inactive = 0,
        Active,
        None
    }

    [SerializeField]
    private Collider m_restartButton;
    [SerializeField]
    private Collider m_buyButton;
    [SerializeField]
    private Transform m_cameraTransform;

    // Do not declare within update because it's too expensive
    private DataRef<DaydreamControllerManager> m_controller = new DataRef<DaydreamControllerManager>();
    private State m_state = State.None;

    // Subscribe to upsell display.
    void Start()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.DisplayUpsell, OnDisplay);
        // Update does nothing until Start moves the state from None to Inactive, and only the
        // Active state reads input.
        m_state = State.Inactive;
    }

    // Default update.
    void Update()
    {
        switch (m_state)
        {
            case State.Active: UpdateActive(); break;
        }
    }

    // Unsubscribe from message system.
    void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.DisplayUpsell, OnDisplay);
    }

    void OnDisplay(Message.ID message, Message.Payload payload)
    {
        StartCoroutine(HandleShow());
    }

    IEnumerator HandleShow()
    {
        // Hide other stuff.
        if (FadeManager.Instance.GetFadeAlpha() == 1.0f)
        {
            // FadeOut is called and awaited frame by frame only when the fade alpha is exactly 1,
            // before the camera moves.
            FadeManager.Instance.FadeOut();

            while (!FadeManager.Instance.FinishedFading())
                yield return null;
        }

        if (GameSingleton<Gameplay>.Instance != null)
            GameSingleton<Gameplay>.Instance.SetCameraStartPosition(m_cameraTransform);

        FadeManager.Instance.FadeIn();
        // Input is read only after this point, so clicks during the fade wait are ignored.
        m_state = State.Active;
    }

    IEnumerator HandleHide(bool unlock)
    {
        FadeManager.Instance.FadeOut();

        while (!FadeManager.Instance.FinishedFading())
            yield return null;

        // True unlocks the full game; false sends MainGame back to the Frontend state and reloads
        // the front end.
        if(unlock)
        {
            GameSingleton<MainGame>.Instance.Unlock();
        }
        else
        {
            GameSingleton<MainGame>.Instance.SetState(MainGame.GameState.Frontend, false);
            GameSingleton<OBROFENFrontEndManager>.Instance.Reload();
        }

        m_state = State.Inactive;
    }

    void UpdateActive()
    {
        bool raycast = false;

        RaycastHit hit;
        Transform castTransform = null;

        if (Features.HasFeature(Features.Feature.MenuGazeHighlight))
        {
            raycast = Camera.main != null;
            if (raycast)
                castTransform = Camera.main.transform;
        }

        // This check runs after the gaze check, so with both features on, the controller reticle
        // wins. If the controller is not valid, raycast becomes false even when a camera was
        // found.
        if (Features.HasFeature(Features.Feature.MenuPointerHighlight))
        {
            raycast = m_controller.IsValid && m_controller.Data != null;
            if (raycast)
                castTransform = m_controller.Data.reticleTransform;
        }
        
        if (raycast)
        {
            Vector3 forward = castTransform.forward;
            Ray ray = new Ray(castTransform.position, forward);
            int layerMask = LayerMask.GetMask("FrontendSelection");

            if (Physics.Raycast(ray, out hit, 10000.0f, layerMask))
            {
                // Set every frame the ray stays on it, since UISelectable clears Highlight in its
                // LateUpdate.
                UISelectable selectable = hit.collider.GetComponent<UISelectable>();
                if (selectable)
                    selectable.Highlight = true;

                if ((GvrController.State == GvrConnectionState.Connected && GvrController.ClickButtonDown) || Input.GetMouseButtonDown(0))
                {
                    // Any collider on the layer other than the buy button, including the restart
                    // button, counts as a non-buy click.
                    HandleClick(hit.collider == m_buyButton);
                }
            }
        }

        if (Input.GetKeyDown(KeyCode.Backspace) || GvrController.AppButtonDown)
        {
            HandleClick(false);
        }
    }

    void HandleClick(bool buy)
    {
        if(buy)
        {
            GameSingleton<NetworkIAP>.Instance.InitiatePurchaseOfFullGame((result, error) =>
            {
                // A false result leaves the screen active, and the error value is not read.
                if (result)
                {
                    StartCoroutine(HandleHide(true));
                }
            });
        }
        else
        {
            StartCoroutine(HandleHide(false));
        }
    }
}
