/*
 * Moves the object along the main camera's forward at NormalSpeed and turns it about its own up
 * axis by an amount driven by the camera's roll. Start finds the camera by the MainCamera tag, and
 * without it Update does nothing. Roll is smoothed through a held peak, m_rollInertia, mapped
 * through rollSpeedCurve, and scaled by one of two pitch curves depending on whether the camera
 * looks up or down.
 */
using System;
using UnityEngine;

namespace HSVR
{
    public class CameraController : MonoBehaviour
    {

        public AnimationCurve rollSpeedCurve = new AnimationCurve();
        public AnimationCurve pitchUpAttenuationCurve = new AnimationCurve();
        public AnimationCurve pitchDownAttenuationCurve = new AnimationCurve();

        public float rollMaxSpeed = 100f;

        /// <summary>
        /// At 0 the held roll follows the current roll exactly; at 1 it keeps the held peak while
        /// the sign stays the same.
        /// </summary>
        [Range(0f,1f)]
        public float rollInertiaFactor = 0.5f;
        private float m_normalSpeed;

        private Transform m_transform;
        private Transform m_mainCameraTransform;
        private Transform m_sharkTargetTransform;

        private float m_rollInertia;

        public float NormalSpeed
        {
            get
            {
                return m_normalSpeed;
            }
            set
            {
                m_normalSpeed = value;
            }
        }

        private void Awake()
        {
            m_transform = transform;
        }

        private void Start()
        {

            GameObject mainCamera = GameObject.FindWithTag("MainCamera");
            m_mainCameraTransform = mainCamera ? mainCamera.transform : null;
            if (m_mainCameraTransform == null)
            {
                Debug.LogError("CameraController : could not find 'Main Camera' as child");
            }
            else
            {
                m_sharkTargetTransform = m_mainCameraTransform.FindChild("Shark Target Transform");
                if (m_sharkTargetTransform == null)
                {
                    Debug.LogError("CameraController : could not find 'Shark Target Transform' as child of 'Main Camera'");
                }
            }

            if (pitchDownAttenuationCurve == null
                || pitchUpAttenuationCurve == null
                || rollSpeedCurve == null)
            {
                Debug.LogError("CameraController : roll speed and pitch attenuation curves should not be null");
            }
        }

        /// <summary>
        /// Maps a 0 to 360 angle to a signed one with the sign flipped: 30 becomes -30 and 330
        /// becomes 30.
        /// </summary>
        void CenterAngle(ref float angle)
        {
            if (angle >= 0 && angle < 180)
            {
                angle = -angle;
            }
            else
            {
                angle = 360 - angle;
            }
        }

        public void Update()
        {

            if (m_mainCameraTransform != null)
            {
                var moveBy = m_mainCameraTransform.forward * (NormalSpeed) * GameTime.deltaTime;
                m_transform.Translate(moveBy, Space.World);

                if (rollSpeedCurve == null
                    || pitchUpAttenuationCurve == null
                    || pitchDownAttenuationCurve == null)
                {
                    return;
                }

                Vector3 angles = m_mainCameraTransform.eulerAngles;

                float roll = angles.z;
                float pitch = angles.x;

                CenterAngle(ref roll);
                CenterAngle(ref pitch);

                // Dividing by 90 makes a 90 degree tilt equal 1.
                float normalizedRoll = roll / 90;
                float rollAbsNormalized = Mathf.Abs(normalizedRoll);
                float pitchAbsNormalized = Mathf.Abs(pitch / 90);

                // The held value first grows to the larger magnitude on its own side, then is
                // blended toward the current roll: with a factor of 0.5, held 0.6 and roll 0.2
                // give 0.4, then 0.3 on the next frame.
                if (m_rollInertia <= 0)
                {
                    m_rollInertia = Mathf.Min(m_rollInertia, normalizedRoll);
                }
                else
                {
                    m_rollInertia = Mathf.Max(m_rollInertia, normalizedRoll);
                }

                m_rollInertia = Mathf.Lerp(normalizedRoll, m_rollInertia, rollInertiaFactor);

                float rollInertiaAbs = Mathf.Abs(m_rollInertia);

                float rollSpeed = 0;
                // This happens after a sign change: held -0.2 and roll 0.6 blend to 0.2, so the
                // curve reads the roll's own 0.6.
                if (m_rollInertia > 0 && normalizedRoll > m_rollInertia)
                {
                    rollSpeed = rollSpeedCurve.Evaluate(rollAbsNormalized);
                }
                else
                {
                    rollSpeed = rollSpeedCurve.Evaluate(rollInertiaAbs);
                }
                // Direction follows the sign of the current roll, not of the held value.
                if (roll < 0)
                {
                    rollSpeed = rollSpeed * -1;
                }

                float pitchAttenuation = 0.0f;
                // After CenterAngle, positive pitch means the camera looks up.
                if (pitch >= 0)
                {
                    pitchAttenuation = pitchUpAttenuationCurve.Evaluate(pitchAbsNormalized);
                }
                else
                {
                    pitchAttenuation = pitchDownAttenuationCurve.Evaluate(pitchAbsNormalized);
                }

                float rollDelta = rollSpeed * rollMaxSpeed * pitchAttenuation * GameTime.deltaTime;

                // Rotating about its own up axis through its own position turns the object in
                // place by rollDelta degrees.
                m_transform.RotateAround(m_transform.position, m_transform.up, rollDelta);
            }
        }
    }
}
