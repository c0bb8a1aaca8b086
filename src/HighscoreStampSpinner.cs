/*
 * Turns the attached Image about its z axis by m_speed degrees per second of game time in each
 * LateUpdate, by reading and rewriting its Euler angles.
 */
using UnityEngine.UI;
using UnityEngine;

public class HighscoreStampSpinner : MonoBehaviour
{
    [SerializeField]
    private float m_speed;

    private Image m_image;
    private RectTransform m_rect;
    
    void Start()
    {
        m_image = GetComponent<Image>();
        m_rect = m_image.GetComponent<RectTransform>();
    }

    private void LateUpdate()
    {
        if (m_image)
        {
            Vector3 currentAngles = m_rect.rotation.eulerAngles;
            currentAngles.z += GameTime.deltaTime * m_speed;
            m_rect.rotation = Quaternion.Euler(currentAngles);
        }
    }
}
