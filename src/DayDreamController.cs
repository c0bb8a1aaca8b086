using UnityEngine;

/// <summary>
/// Controls the applying rotation to provided gameobjects.
/// </summary>
public class DayDreamController : MonoBehaviour
{
    [SerializeField]
    Transform m_controllerModel;

    [SerializeField]
    Vector3 m_accelerometerModifier;

    Vector3 eulers;
    Transform m_transform;

#region MonoBehaviour Methods

    protected void Awake()
    {
        m_transform = transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (GvrController.State == GvrConnectionState.Connected)
        {
            // Orientation is copied only while the controller is connected; otherwise the last
            // rotation is kept.
            m_transform.localRotation = GvrController.Orientation;
        }
    }

    #endregion
}
