using UnityEngine;

namespace HSVR
{
    /// <summary>
    /// Moves the shark toward the target transform each frame and keeps it facing the look-at
    /// transform. Speed grows with the square of the gap, so a far shark catches up quickly.
    /// Example with factor 0.5, gap 4 and cam speed 10: 0.5*16 + 9.9 = 17.9 units per second.
    /// </summary>
    public class SharkController : MonoBehaviour
    {
        /// <summary>
        /// The speed factor for the shark
        /// Shark speed is = 0.99 * cam speed + SharkSpeedFactor * distSharkCam ²
        /// </summary>
        [Tooltip("Shark speed is = 0.99 * cam speed + SharkSpeedFactor * distSharkCam ²")]
		public float SharkSpeedFactor = 0.5f;
		
		// Transforms
		private Transform m_transform;
		private Transform m_lookAtTransform;
		private Transform m_sharkTargetTransform;
		
		private CameraController m_cameraController;
		
        void Awake()
        {
			m_transform = transform;
        }

		// Use this for initialization
		void Start ()
		{
			// FindWithTag returns null when no object carries the tag, so reading .transform here
			// throws if either tag is absent from the scene.
			m_lookAtTransform = GameObject.FindWithTag("LookAtTransform").transform;
			m_sharkTargetTransform = GameObject.FindWithTag("SharkTargetTransform").transform;
			
			m_cameraController = GameObject.FindWithTag("Player").GetComponent<CameraController>();
		}
		
		// Update is called once per frame
		public void Update ()
		{
			// Skips all movement until every reference has been found.
			if (m_lookAtTransform != null && m_sharkTargetTransform != null && m_cameraController != null)
			{
				// The speed of the camera
				float camSpeed = m_cameraController.NormalSpeed;
				
				// Compute the shark speed
				Vector3 diffSharkCam = m_sharkTargetTransform.position - m_transform.position;
				
				// Compute the module of the vector
				float normVecSharkCam = Vector3.Magnitude(diffSharkCam);
				
				// Compute speed gain
				float speed = SharkSpeedFactor * Mathf.Pow(normVecSharkCam, 2) + 0.99f * camSpeed;
				
				// Compute the direction
				Vector3 dirShark = Vector3.Normalize(diffSharkCam);
				
				// Space.World is needed because the direction is a world-space vector; a local
				// translate would rotate it by the shark's own facing.
				m_transform.Translate(dirShark * speed * GameTime.deltaTime, Space.World);
				// Runs after the move so the facing uses this frame's position.
				m_transform.LookAt(m_lookAtTransform);
			}
		}
	}
}
