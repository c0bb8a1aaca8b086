/*
 * Draws a full-screen quad in m_fadeColour after its camera renders, with alpha from FadeManager;
 * the alpha is only refreshed when UpdateFade is called, and OnPostRender uses the last value.
 */
using UnityEngine;

public class CameraFade : MonoBehaviour 
{
    [Tooltip("Colour to fade to")]
    [SerializeField]
	private Color m_fadeColour = new Color(0.01f, 0.01f, 0.01f, 1.0f);

	private Material fadeMaterial = null;
	private float m_currentFadeAmount = 0.0f;
    private float FadeZVal = -12.0f; // Yes, this is hard coded, but try find another way to set this per camera

	void Awake()
	{
		// An untagged camera object is destroyed at once and gets no fade material.
		if(this.gameObject.tag == "Untagged")
        {
            Object.Destroy(this.gameObject);
            return;
        }
        
        fadeMaterial = new Material(Shader.Find("Unlit/UnlitAlphaWithColour"));
	}

    public void UpdateFade()
    {
        Color colour = m_fadeColour;
        m_currentFadeAmount = FadeManager.Instance.GetFadeAlpha();
        colour.a = m_currentFadeAmount;
        fadeMaterial.color = colour;
    }

    void OnPostRender()
	{
        // Zero alpha skips drawing; LoadOrtho maps 0 to 1 onto the viewport, so the quad covers
        // the whole screen.
        if (m_currentFadeAmount > 0)
        {
            fadeMaterial.SetPass(0);

            GL.PushMatrix();
            GL.LoadOrtho();
            GL.Color(fadeMaterial.color);

            GL.Begin(GL.QUADS);
            GL.Vertex3(0.0f, 0.0f, FadeZVal);
            GL.Vertex3(0.0f, 1.0f, FadeZVal);
            GL.Vertex3(1.0f, 1.0f, FadeZVal);
            GL.Vertex3(1.0f, 0.0f, FadeZVal);
            GL.End();

            GL.PopMatrix();
        }
    }
}
