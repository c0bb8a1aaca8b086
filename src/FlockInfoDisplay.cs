/*
 * Keeps a pooled flock info marker, with an optional tier icon, halfway between the camera and the
 * flock's average position, and moves it every late update. FlockInfoManager takes it from the
 * pool, calls Initialize with the flock and sprite, and later calls DestroyObject to return it.
 * Initialize must run before the first LateUpdate, because PutInPlace reads the flock.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FlockInfoDisplay : MonoBehaviour
{
    [SerializeField]
    Image           m_tierIcon;

    [SerializeField]
    CameraFacingBillboard m_billboard;

    FishFlock                   m_flock;
    List<FishLogic>             m_fishes;
    DataRef<Shark>              m_shark = new DataRef<Shark>();

    Transform                   m_cameraTransform;
    Transform                   m_transform;


    void Awake()
    {
        m_transform     = transform;
    }

    void LateUpdate()
    {
        PutInPlace();
    }

    public void DestroyObject()
    {
        // Clearing the cached camera makes the next reuse from the pool look up Camera.main again.
        m_cameraTransform   = null;
        ObjectPool.Destroy(gameObject);
    }

    public void Initialize(FishFlock flock, Sprite tierSprite)
    {
        m_flock             = flock;

        if(m_billboard)
        {
            m_billboard.m_Camera = Camera.main.transform;
            m_billboard.SetUpdateXYZ(true, false, false, true);
        }

        if(tierSprite != null)
        {
            m_tierIcon.sprite  = tierSprite;
        }

        PutInPlace();
    }

    void PutInPlace()
    {
        Vector3? position = m_flock.flockAvgPos;

        // A flock with no average position leaves the marker where it last was.
        if(!position.HasValue)
        {
            return;
        }

        // The marker sits at the midpoint between flock and camera: a flock at (0,0,10) with the
        // camera at the origin gives (0,0,5).
        Vector3 pos = position.Value;

        if(m_cameraTransform == null)
        {
            m_cameraTransform = Camera.main.transform;
        }

        // put slightly in from of pos, so sprite is in cameras view
        m_transform.position = pos - ((pos - m_cameraTransform.position) * 0.5f);
    }
}
