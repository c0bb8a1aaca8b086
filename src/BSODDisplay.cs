/*
 * Exposes a write-only Text property that forwards a string to the assigned UI Text component.
 */
using UnityEngine;
using UnityEngine.UI;


public class BSODDisplay : MonoBehaviour
{
    [SerializeField]
    private Text m_display;

    public string Text
    {
        set { m_display.text = value; }
    }
}
