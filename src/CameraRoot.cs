/*
 * Unity component holding an inspector-assigned reference to an attached GameObject.
 */
using UnityEngine;

public class CameraRoot : MonoBehaviour {
    [SerializeField]
    public GameObject m_attachmentObject;
}
