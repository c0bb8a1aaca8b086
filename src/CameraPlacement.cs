/*
 * Gives the camera root a placement to attach to and mirrors its pose. Start retries
 * CameraManager.AttachToNewPlace each frame until it succeeds, which reparents the camera root
 * beside this object. LateUpdate then copies the camera root's local position, and its rotation
 * unless direction is locked, so this transform matches the camera's world pose for movement code
 * that reads its forward.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraPlacement : GameSingleton<CameraPlacement>
{
    Transform m_cameraPlacement;
    Transform m_transform;

    void Awake()
    {
        m_transform = transform;   
    }

    /// <summary>
    /// Register the transform as a camera holder with the camera manager
    /// The camera will be forcibly snapped to position
    /// </summary>
    /// <returns></returns>
    IEnumerator Start()
    {
        // A local copy is needed because this cannot be passed by ref.
        CameraPlacement placement = this;
        if (GameSingleton<CameraManager>.Instance)
        {
            // Fails while the manager has no camera root; each failure waits one frame, and
            // without a manager nothing attaches.
            while (!GameSingleton<CameraManager>.Instance.AttachToNewPlace(ref placement))
            {
                yield return null;
            }
        }
    }

    void LateUpdate()
    {
        if (GameSingleton<CameraManager>.Instance)
        {
            m_cameraPlacement = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform();

            if (m_cameraPlacement)
            {
                m_transform.localPosition = m_cameraPlacement.localPosition;

                if(!RuleCameraLook.LockDirection)
                {
                    m_transform.localRotation = m_cameraPlacement.localRotation;
                }
            }
        }
    }
}
