using UnityEngine;

namespace HSVR
{
    public class SpeedController : MonoBehaviour
    {
		#region Boost
		public float BoostCameraSpeed = 15.0f;
		public float BoostTailSpeed = 10.0f;
		public float BoostTailHalfAmplitude = 15.0f;

		#endregion
		
		#region Normal
		public float NormalCameraSpeed = 10.0f;
		public float NormalTailSpeed = 5.0f;
		public float NormalTailHalfAmplitude = 10.0f;
		
		#endregion
		
		#region Slow
		public float SlowCameraSpeed = 5.0f;
		public float SlowTailSpeed = 2.5f;
		public float SlowTailHalfAmplitude = 5.0f;
		
		#endregion
		
		private CameraController m_cameraController;
        private SharkTail m_sharkTail;

        // Use this for initialization
        void Start()
        {
            m_cameraController = GameObject.FindWithTag("Player").GetComponent<CameraController>();
            m_sharkTail = GameObject.FindWithTag("Shark").GetComponent<SharkTail>();
        }
		
		private void SetSpeed(float _cameraSpeed, float _tailSpeed, float _tailHalfAmplitude)
		{
			if (m_cameraController != null)
			{
				m_cameraController.NormalSpeed = _cameraSpeed;
			}

			if (m_sharkTail != null)
			{
				m_sharkTail.tailSpeed = _tailSpeed;
				m_sharkTail.halfAmplitude = _tailHalfAmplitude;
			}
		}

		// Update is called once per frame
		public void Update()
        {
			float move = 0;
			
			#if UNITY_ANDROID
			// STEP 1 : GET INPUTS - Mobile
			move = Input.GetAxis("Vertical");
            #else
			// STEP 1 : GET INPUTS - PC
			move = Input.GetAxis("Vertical");
			#endif
			
			// STEP 2 : UPDATE VALUES LINEARLY
			float camSpeed = 0.0f;
			float tailSpeed = 0.0f;
			float tailHalfAmpl = 0.0f;
            if (move < 0)
            {
                camSpeed = (NormalCameraSpeed - SlowCameraSpeed) * move + NormalCameraSpeed;
				tailSpeed = (NormalTailSpeed - SlowTailSpeed) * move + NormalTailSpeed;
				tailHalfAmpl = (NormalTailHalfAmplitude - SlowTailHalfAmplitude) * move + NormalTailHalfAmplitude;
            }
            else
            {
                camSpeed = (BoostCameraSpeed - NormalCameraSpeed) * move + NormalCameraSpeed;
				tailSpeed = (BoostTailSpeed - NormalTailSpeed) * move + NormalTailSpeed;
				tailHalfAmpl = (BoostTailHalfAmplitude - NormalTailHalfAmplitude) * move + NormalTailHalfAmplitude;
            }
			
			SetSpeed(camSpeed, tailSpeed, tailHalfAmpl);
		}
    }

}
