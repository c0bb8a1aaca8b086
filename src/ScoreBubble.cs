/*
 * Floating score text that moves by m_velocity per GameTime second along its local axes; when
 * OnDepooled runs, it waits m_lifetime seconds and hands itself back through ObjectPool.Destroy.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScoreBubble : MonoBehaviour
{
    //
    // Data.
    //
    [SerializeField] private float m_lifetime;
    [SerializeField] private Vector3 m_velocity;
    
    public Text m_text;
    public CameraFacingBillboard m_camBillboard;
    private Transform m_transform;

    void Awake()
    {
        m_transform = transform;
    }

    void OnDepooled()
    {
        StartCoroutine(WaitForDespawn());
    }

    IEnumerator WaitForDespawn()
    {
        yield return new WaitForSeconds(m_lifetime);
        ObjectPool.Destroy(gameObject);
    }

    void Update()
    {
        m_transform.Translate(m_velocity * GameTime.deltaTime);
    }
}
