using UnityEngine;

/// <summary>
/// Mouse and keyboard look: each frame adds yaw and pitch to the current angles; yaw is kept
/// relative to m_followOrientation's yaw.
/// </summary>
public class CameraFirstPerson : MonoBehaviour
{
    [Tooltip("Additional object to use for carrying the camera and inheriting orientation")]
    [SerializeField]
    private Transform m_followOrientation;

    private float m_currentX = 0.0f;
    private float m_currentY = 0.0f;

    private bool m_allowMovement = false;

    private float m_xVelocity = 0.0f;
    private float m_yVelocity = 0.0f;

    private float m_xSpeed = 180.0f;
    private float m_ySpeed = 80.0f;

    private float m_xAcceleration = 2.0f;
    private float m_yAcceleration = 2.0f;

    private float m_xInertia = 12.0f;
    private float m_yInertia = 12.0f;

    private float m_xMaxAcc = 0.05f;
    private float m_yMaxAcc = 0.05f;

    private bool m_usingMouse = true;

    private Transform m_transform;

    void Awake()
    {
        m_transform = transform;
    }

    void Update()
    {
        Vector3 currRotation = m_transform.eulerAngles;

        float mouseX = Input.GetAxis("Mouse X");
        float mouseY = Input.GetAxis("Mouse Y");

        float keyboardX = Input.GetAxis("Horizontal");
        float keyboardY = Input.GetAxis("Vertical");

        float parentY = m_followOrientation ? m_followOrientation.transform.eulerAngles.y : 0f;

        // The mouse is scaled by 0.01. Keys are scaled by 0.004 for yaw and 0.008 for pitch.
        // Example: a mouse X of 1 adds 1.8 degrees. Mouse Y is subtracted because a positive Euler
        // x pitches down. Yaw is kept relative to m_followOrientation, and pitch stops short of
        // straight up or down so the view never flips over.
        m_currentX = currRotation.y - parentY + (mouseX * m_xSpeed * 0.01f) + (keyboardX * m_xSpeed * 0.004f);
        m_currentY = ClampAngle(Mathf.DeltaAngle(0f, currRotation.x) - (mouseY * m_ySpeed * 0.01f) - (keyboardY * m_ySpeed * 0.008f), -89f, 89f);

        var rotation = Quaternion.Euler(m_currentY, m_currentX + parentY, 0);
        m_transform.rotation = rotation;

        // The last device with input above 0.02 wins; idle frames keep the previous choice.
        if (Mathf.Abs(mouseX) > 0.02f || Mathf.Abs(mouseY) > 0.02f)
        {
            m_usingMouse = true;
        }
        else if (Mathf.Abs(keyboardX) > 0.02f || Mathf.Abs(keyboardY) > 0.02f)
        {
            m_usingMouse = false;
        }

        if (!m_usingMouse)
        {
            m_currentX = Mathf.Lerp(m_currentX, 0f, 2f * GameTime.deltaTime);
            m_currentY = Mathf.Lerp(m_currentY, 0f, 2f * GameTime.deltaTime);
        }

        m_xVelocity = Mathf.Clamp(m_xVelocity, -m_xMaxAcc, m_xMaxAcc);
        m_yVelocity = Mathf.Clamp(m_yVelocity, -m_yMaxAcc, m_yMaxAcc);

        var forward = this.transform.forward;
        var right = this.transform.right;
        var moveForward = forward * m_xVelocity;
        var moveRight = right * m_yVelocity;

        m_transform.position = m_transform.position + moveForward;
        m_transform.position = m_transform.position + moveRight;

        // Decay uses a fixed 1/60 step: 12/60 = 0.2, so 20% is lost per frame whatever the frame
        // rate.
        m_xVelocity = Mathf.Lerp(m_xVelocity, 0, m_xInertia * (1.0f / 60.0f));
        m_yVelocity = Mathf.Lerp(m_yVelocity, 0, m_yInertia * (1.0f / 60.0f));
    }

    /// <summary>
    /// Folds by a single 360 and then clamps: -400 becomes -40 before clamping.
    /// </summary>
    private float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360)
            angle += 360;

        if (angle > 360)
            angle -= 360;

        return Mathf.Clamp(angle, min, max);
    }
}
