/*
 * Bobs the object up and down on a sine wave around the local position captured on enable. It also
 * spins the object at a constant rate and can swing its rotation around the rotation captured on
 * enable. Disabling puts the captured position back, and OverridePosition moves the centre that
 * the wave is applied around.
 */
using UnityEngine;

public class Bob : MonoBehaviour
{
    public float BobSpeed = 3.0f;
    public float BobScale = 0.2f;
    public Vector3 BobRotationScale = Vector3.zero;
    public float BobOffset = 0.5f;
    public Vector3 axisSpeed;
    public bool BobRotation = false;

    private float m_bobAngle = 0.0f;
    private Vector3 m_originalPosition = Vector3.zero;
    private Vector3 m_originalRotation = Vector3.zero;

    /// <summary>
    /// Replaces the centre of the bob. OnEnable overwrites it with the current local position, so
    /// an override made while the component is disabled is lost when it is enabled again.
    /// </summary>
    public void OverridePosition(Vector3 pos)
    {
        m_originalPosition = pos;
    }

	private void OnEnable() {
		m_originalPosition = transform.localPosition;
		m_originalRotation = transform.eulerAngles;
	}

	private void OnDisable() {
		transform.localPosition = m_originalPosition;
	}

    private void Update()
    {
        UpdateMovement();
    }

    private void UpdateMovement()
    {
        // The phase wraps after passing 2π; e.g. a speed of 3 at 60 fps adds 0.05 per frame,
        // giving one full bob about every 2.1 s.
        m_bobAngle += GameTime.deltaTime * BobSpeed;
        if (m_bobAngle > (Mathf.PI * 2))
        {
            m_bobAngle -= (Mathf.PI * 2);
        }

        float flapYOffset = Mathf.Sin(m_bobAngle) * BobScale;
        transform.localPosition = new Vector3(m_originalPosition.x, m_originalPosition.y + flapYOffset, m_originalPosition.z);
        transform.Rotate(axisSpeed * GameTime.deltaTime);

        if (BobRotation)
        {
            // BobOffset shifts the phase of the rotation swing relative to the vertical bob.
            float rotationBobAngle = m_bobAngle + BobOffset;
            Vector3 rotationFlap = Mathf.Sin(rotationBobAngle) * BobRotationScale;

            Vector3 eulerAngles = transform.rotation.eulerAngles;
            // All three axes are replaced with the original rotation plus the swing, so when
            // BobRotation is on, this frame's Rotate spin from axisSpeed above does not carry into
            // the final rotation.
            eulerAngles.x = m_originalRotation.x + rotationFlap.x;
            eulerAngles.y = m_originalRotation.y + rotationFlap.y;
            eulerAngles.z = m_originalRotation.z + rotationFlap.z;

            transform.rotation = Quaternion.Euler(eulerAngles);
        }
    }
}
