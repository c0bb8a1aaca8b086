/*
 * Each LateUpdate, once the shark reference is valid, casts a ray of m_rayLength along the main
 * camera's forward. A hit tagged OutOfBounds or Environment turns the pivot along that surface and
 * sets FaceTargetActive false. No hit sets it true, and a hit on any other tag leaves it
 * unchanged. OnDrawGizmos repeats the cast in order to draw it.
 */
using UnityEngine;

public class SharkOrientationCorrection : MonoBehaviour
{

	[SerializeField][Tooltip("The gameobject for the shark pivot")]
    private GameObject m_sharkPivot;
	private Transform m_camTransform;

    [Tooltip("The length of the ray that the shark will fire.")]
    [SerializeField]
    private float m_rayLength = 5.0f;

    [SerializeField]
    private float m_correctionSpeed = 1.0f;

    private Vector3 m_tangentVec = Vector3.zero;

    private DataRef<Shark> m_shark = new DataRef<Shark>();

    void Start()
    {
    }

void LateUpdate()
    {
        if (m_shark.IsValid)
        {
            Vector3 camDirection = Camera.main.transform.forward;

            RaycastHit hit;
            Ray ray = new Ray(transform.position, camDirection);
            if (Physics.Raycast(ray, out hit, m_rayLength))
            {
                if (hit.collider.gameObject.tag == "OutOfBounds" || hit.collider.gameObject.tag == "Environment")
                {
                    Vector3 sharkToHit = hit.point - transform.position;
                    // Two cross products give n × (v × n) = v − n(n·v) for the unit normal n. That
                    // is the part of the shark-to-hit vector lying in the surface plane, and it is
                    // zero when the ray strikes head-on.
                    Vector3 perp1 = Vector3.Cross(sharkToHit, hit.normal);
                    Vector3 perp2 = Vector3.Cross(hit.normal, perp1);
                    // The pivot's forward is moved a fraction deltaTime × m_correctionSpeed toward
                    // it each frame, about 1/60 of the way at 60 fps with speed 1.
                    m_tangentVec = perp2;

                    // rotate the shark pivot to face preferred way.
                    m_sharkPivot.transform.forward = Vector3.Lerp(m_sharkPivot.transform.forward, perp2, GameTime.deltaTime * m_correctionSpeed);

                    m_shark.Data.FaceTargetActive = false;
                }
            }
            else
            {
                m_shark.Data.FaceTargetActive = true;
            }
        }
    }

    /// <summary>
    /// Green shows the whole ray. On a hit with either tag, red marks the shark and the segment to
    /// the hit, yellow shows the normal at 5 units, and blue shows the tangent from the hit point.
    /// </summary>
    void OnDrawGizmos() //purely for debug purpose
    {
        Transform camTransform = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform();
        Vector3 camDirection = Camera.main.transform.forward;

        RaycastHit hit;
        Ray ray = new Ray(transform.position, camDirection);

        Gizmos.color = Color.green;
        Gizmos.DrawLine(transform.position, transform.position + camDirection * m_rayLength);

        if (Physics.Raycast(ray, out hit, m_rayLength))
        {
            if (hit.collider.gameObject.tag == "OutOfBounds" || hit.collider.gameObject.tag == "Environment")
            {
                Vector3 sharkToHit = hit.point - transform.position;
                Vector3 perp1 = Vector3.Cross(sharkToHit, hit.normal);
                Vector3 perp2 = Vector3.Cross(hit.normal, perp1);
                
                Gizmos.color = Color.red;
                Gizmos.DrawSphere(transform.position, 0.25f);
                Gizmos.DrawLine(transform.position, hit.point);
                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(hit.point, hit.point + hit.normal * 5);
                Gizmos.color = Color.blue;
                Gizmos.DrawRay(hit.point, perp2);
            }
        }
    }
}
