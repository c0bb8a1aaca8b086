/*
 * Registers itself with DataProvider on Awake and then hides its object. It exposes the reticle
 * transform and the laser's direction, and Show toggles its visibility.
 */
using UnityEngine;

public class DaydreamControllerManager : MonoBehaviour
{
    //References
    [SerializeField] private LaserController m_laser;
    [SerializeField] private Transform m_reticleTransform;
    
    public Transform reticleTransform
    {
        get { return m_reticleTransform; }
    }

    public Vector3 laserDirection
    {
        get { return m_laser.direction; }
    }

    protected void Awake()
    {
        DataProvider.Provide<DaydreamControllerManager>(this);
        // It is hidden only after registering, so other code can reach it through DataProvider
        // while it stays invisible until Show(true).
        gameObject.SetActive(false);
    }

    public void Show(bool isVisible)
    {
        gameObject.SetActive(isVisible);
    }
}
