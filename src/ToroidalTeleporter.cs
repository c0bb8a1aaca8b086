/*
 * On entering a ToroidalPortal-tagged trigger, moves this object to the position that portal
 * computes and, if a shark is linked, moves the shark there with this object's rotation; nothing
 * moves outside the InGame state.
 */
using UnityEngine;

public class ToroidalTeleporter : MonoBehaviour
{
    private Transform m_transform;

    #region Monobehaviour

    protected void Awake()
    {
        m_transform = transform;
    }

    protected void OnTriggerEnter(Collider coll)
    {
        if (coll.tag == "ToroidalPortal")
        {
            Vector3                 position = coll.GetComponent<ToroidalPortal>().GetNewPosition(m_transform);
            ResetCamera(position);
        }
    }
    #endregion

    private DataRef<Shark> m_shark = new DataRef<Shark>();

    private void ResetCamera(Vector3 position)
    {
        if (GameSingleton<MainGame>.Instance.CurrentState == MainGame.GameState.InGame)
        {
            m_transform.position = position;

            Vector3 eulerAngles = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform().rotation.eulerAngles;
            // When the camera pitch is above 45 and at most 135 degrees, this object's height is
            // capped at 45, so a y of 60 becomes 45, while the shark keeps the uncapped position.
            if (eulerAngles.x > 45 && eulerAngles.x <= 135)
            {
                Vector3 camPos = m_transform.position;
                if (camPos.y > 45.0f)
                    camPos.y = 45.0f;
                m_transform.position = camPos;
            }

            if (m_shark.IsValid)
            {
                Transform sharkTransform = m_shark.Data.transform;
                sharkTransform.position = position;
                sharkTransform.rotation = m_transform.rotation;
            }
        }
    }
}
