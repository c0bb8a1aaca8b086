/*
 * Handles two mission messages while alive. RepositionCameraOnMission pins the gameplay camera to
 * the payload's shark placement and asks the payload's manager to show the mission description at
 * the panel placement. MissionStarted releases the camera and re-enables camera following.
 */
using UnityEngine;

public class MissionCameraManager : MonoBehaviour
{
    [SerializeField] private CameraFollow m_cameraFollow;

    protected void Awake()
    {
        MessageSystem.Receive<Message.Action>(Message.ID.MissionStarted, OnMissionStarted);
        MessageSystem.Receive<Message.Action>(Message.ID.RepositionCameraOnMission, OnRepositionCamera);
    }

    protected void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.MissionStarted, OnMissionStarted);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.RepositionCameraOnMission, OnRepositionCamera);
    }

    public void OnRepositionCamera(Message.ID message, Message.Payload payload)
    {
        // The cast needs this message to carry a RepositionCameraOnMission payload; any other
        // payload type throws InvalidCastException.
        Message.Payload.RepositionCameraOnMission repositionPayload = (Message.Payload.RepositionCameraOnMission)payload;
        GameSingleton<Gameplay>.Instance.ForceCameraToTransform(repositionPayload.sharkPlacement);
        repositionPayload.manager.ShowMissionDescription(repositionPayload.panelPlacement.position);
    }

    public void OnMissionStarted(Message.ID message, Message.Payload payload)
    {
        GameSingleton<Gameplay>.Instance.StopForcingCamera();
        // CameraFollow is only re-enabled here, once the forced camera has been released.
        m_cameraFollow.enabled = true;
    }
}
