using UnityEngine;

/// <summary>
/// Sits on a flock's outline mesh (FishFlock.m_outlineMesh). TransIn shows the mesh and grows the
/// outline width to the target, holds it for the active time (if above zero), then TransOut shrinks
/// it and hides the mesh. The colour tells whether the shark can eat the flock.
/// </summary>
public class FlockOutlineController : MonoBehaviour
{
    public enum TransitionState
    {
        TransIn,
        TransOut
    }

    private const string sk_outlineWidthName = "_OutlineWidth";

    private TransitionState m_state = TransitionState.TransOut;

    private float m_targetWidth;
    private float m_transitionIn;
    private float m_transitionOut;
    private float m_activeTime;
    private Color m_edibleColour;
    private Color m_inedibleColour;
    private bool m_canEat;

    private float m_width;
    private float m_activeTimer;

    public void SetOutlineValues(float targetWidth, float transitionIn, float transitionOut, float activeTime, Color edibleColour, Color inedibleColour)
    {
        m_targetWidth = targetWidth;
        m_transitionIn = transitionIn;
        m_transitionOut = transitionOut;
        m_activeTime = activeTime;
        m_edibleColour = edibleColour;
        m_inedibleColour = inedibleColour;
    }

    public void SetCanEat(bool canEat)
    {
        m_canEat = canEat;
    }

    public void SwitchState(TransitionState state)
    {
        m_state = state;
        m_activeTimer = 0f;

        if (state == TransitionState.TransIn)
        {
            gameObject.SetActive(true);
        }
    }

    protected void Update()
    {
        float deltaTime = GameTime.deltaTime;

        if (m_state == TransitionState.TransIn)
        {
            m_width = Mathf.Min(m_width + (m_targetWidth * deltaTime / m_transitionIn), m_targetWidth);

            if ((m_width >= m_targetWidth) && (m_activeTime > 0f))
            {
                m_activeTimer += deltaTime;

                if (m_activeTimer >= m_activeTime)
                {
                    m_state = TransitionState.TransOut;
                }
            }
        }
        else if (m_width > 0f)
        {
            m_width = Mathf.Max(m_width - (m_targetWidth * deltaTime / m_transitionOut), 0f);
        }
        else
        {
            // Faded out: the mesh is hidden until the next TransIn.
            gameObject.SetActive(false);
            return;
        }

        Material material = GetComponent<Renderer>().material;
        material.SetFloat(sk_outlineWidthName, m_width);
        material.color = m_canEat ? m_edibleColour : m_inedibleColour;
    }
}
