/*
 * A single shared debug submenu backed by a mutable list. Plain actions are wrapped in CheatOption
 * with a title, and other options can be added directly. Options hands DebugMenu a fresh array
 * each time it is read.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheatMenu : DebugMenu.Menu
{
    /// <summary>
    /// Leaf entry: selecting it runs the stored action, and ToString supplies the title shown in
    /// the menu.
    /// </summary>
    private class CheatOption : DebugMenu.Menu.Option
    {
        private System.Action m_action;
        private string m_title;

        public CheatOption(System.Action action, string title)
        {
            m_action = action;
            m_title = title;
        }

        public override void Select(DebugMenu menu)
        {
            // A null action makes the entry selectable but inert.
            if (m_action != null)
                m_action();
        }

        public override string ToString()
        {
            return m_title;
        }
    }
    private List<DebugMenu.Menu.Option> m_optionList = new List<DebugMenu.Menu.Option>();

    /// <summary>
    /// The private constructor plus the static initializer mean s_instance is the only CheatMenu
    /// and is set before any static member runs.
    /// </summary>
    private CheatMenu() { }
    static CheatMenu s_instance = new CheatMenu();

    public static CheatMenu Menu { get { return s_instance; } }

    public override DebugMenu.Menu.Option[] Options
    {
        get { return m_optionList.ToArray(); }
    }

    public override string ToString()
    {
        return "Cheats";
    }

    public static void AddOption(System.Action action, string text)
    {
        if (s_instance != null)
            s_instance.m_optionList.Add(new CheatOption(action, text));
    }

    public static void AddOption(DebugMenu.Menu.Option option)
    {
        if (s_instance != null)
            s_instance.m_optionList.Add(option);
    }

    /// <summary>
    /// Matches on the displayed text and removes only the first match. The break matters because
    /// removing from a List during foreach would throw on the next iteration.
    /// </summary>
    public static void RemoveOption(string text)
    {
        if (s_instance != null)
        {
            foreach (var option in s_instance.m_optionList)
            {
                if (option.ToString() == text)
                {
                    s_instance.m_optionList.Remove(option);
                    break;
                }
            }
        }
    }

}
