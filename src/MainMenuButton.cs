/*
 * Front-end button tagged with the option it stands for, which UIMainMenu reads.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuButton : FrontEndButton
{
    [SerializeField] private OptionSelection.SelectionType m_type = OptionSelection.SelectionType.None;

    public OptionSelection.SelectionType type
    {
        get { return m_type; }
    }
}
