/*
 * Stack-based debug menu driven by input commands. A Menu supplies Options; an OptionMenu entry
 * pushes its submenu when selected. Entries added through AddMenuOption collect in a persistent
 * root menu. Open starts at the root with an empty stack. PushMenu saves the current menu, and
 * Back pops to it or closes when nothing is left. Each menu change destroys the item objects and
 * instantiates one prefab per option. Update redraws the highlight every frame and re-reads titles
 * when the current menu is flagged Dirty.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class DebugMenu : MonoBehaviour {

    [System.Serializable]
    public class Menu
    {
        [System.Serializable]
        public abstract class Option
        {
            public abstract void Select(DebugMenu menu);

            /// <summary>
            /// Titles default to ToString, so subclasses only need to override ToString to name
            /// themselves.
            /// </summary>
            public virtual string Title { get { return ToString(); } }
        }

        [System.Serializable]
        public class OptionMenu : Option
        {
            protected Menu m_menu;

            public OptionMenu(Menu menu)
            {
                m_menu = menu;
            }

            public override void Select(DebugMenu menu)
            {
                // Leaves the actual navigation to the DebugMenu, which saves the current menu
                // before switching.
                menu.PushMenu(m_menu);
            }

            public override string ToString()
            {
                return m_menu.ToString();
            }
        }
        protected Option[] m_options;

        public virtual Option[] Options { get { return m_options; } }

        /// <summary>
        /// Set through SetDirty when option titles change; Update then rewrites every displayed
        /// item's text and clears the flag.
        /// </summary>
        public bool Dirty { get; set; }
    }

    [System.Serializable]
    private class RootMenu : Menu
    {
        private List<Option> m_optionList = new List<Option>();

        public void AddOption(Option option)
        {
            m_optionList.Add(option);
        }

        public void RemoveOption(Option option)
        {
            m_optionList.Remove(option);
        }

        public override Option[] Options
        {
            get { return m_optionList.ToArray(); }
        }
    }


    [Tooltip("The root of the menu system to add elements to")]
    [SerializeField]
    private Transform m_menuRoot;

    [Tooltip("Items to be instantiated for menu items")]
    [SerializeField]
    private GameObject m_menuItemPrefab;


    /// <summary>
    /// Survives Open and Close, so options added through AddMenuOption stay until removed.
    /// </summary>
    RootMenu m_rootMenu = new RootMenu();
    Menu m_currentMenu;
    /// <summary>
    /// Null while the menu is closed; Open creates a fresh stack each time.
    /// </summary>
    Stack<Menu> m_menuStack;

    int m_currentHighlighted;

    /// <summary>
    /// Static handle for AddMenuOption and RemoveMenuOption. The last Awake wins, with a warning if
    /// another instance was already set.
    /// </summary>
    private static DebugMenu Instance;

    void Awake()
    {
        PlayerInput.RegisterCommand(PlayerInput.Command.DebugMenuOpen, Open);
        PlayerInput.RegisterCommand(PlayerInput.Command.DebugMenuClose, Close);

        PlayerInput.RegisterCommand(PlayerInput.Command.DebugMenuBack, Back);
        PlayerInput.RegisterCommand(PlayerInput.Command.DebugMenuSelect, Select);
        PlayerInput.RegisterCommand(PlayerInput.Command.DebugMenuUp, Up);
        PlayerInput.RegisterCommand(PlayerInput.Command.DebugMenuDown, Down);

        // Starts closed: removes any items and disables every child graphic.
        Close();

        if (Instance != null && Instance != this)
        {
            Debug.LogWarningFormat("Two debug menus found in the scene! ({0}/{1})", this.gameObject.name, Instance.gameObject.name);
        }
        Instance = this;
    }

    void Update()
    {
        UpdateHighlights();

        if ((m_currentMenu != null) && (m_currentMenu.Dirty))
        {
            // Items keep their Option reference, so titles can be refreshed without rebuilding the
            // list.
            foreach (var option in m_menuRoot.GetComponentsInChildren<DebugMenuItem>())
            {
                option.Text = option.Option.Title;
            }
            m_currentMenu.Dirty = false;
        }
    }

    void OnDestroy()
    {
        PlayerInput.UnregisterCommand(PlayerInput.Command.DebugMenuDown, Down);
        PlayerInput.UnregisterCommand(PlayerInput.Command.DebugMenuUp, Up);
        PlayerInput.UnregisterCommand(PlayerInput.Command.DebugMenuSelect, Select);
        PlayerInput.UnregisterCommand(PlayerInput.Command.DebugMenuBack, Back);

        PlayerInput.UnregisterCommand(PlayerInput.Command.DebugMenuClose, Close);
        PlayerInput.UnregisterCommand(PlayerInput.Command.DebugMenuOpen, Open);
    }

    public void PushMenu(Menu menu)
    {
        // The previous menu is pushed even when it is the root, so Back can walk up one level at a
        // time.
        m_menuStack.Push(m_currentMenu);
        m_currentMenu = menu;

        Clear();
        Populate();
    }

    public void Open()
    {
        // Reopening while open closes first, so Open always lands at the root with an empty stack.
        if (m_currentMenu != null)
        {
            Close();
        }

        foreach (var menuItem in GetComponentsInChildren<MaskableGraphic>())
        {
            menuItem.enabled = true;
        }

        m_currentMenu = m_rootMenu;
        m_menuStack = new Stack<Menu>();
        Populate();
    }

    public void Close()
    {
        Clear();
        foreach (var menuItem in GetComponentsInChildren<MaskableGraphic>())
        {
            menuItem.enabled = false;
        }
        m_menuStack = null;
        m_currentMenu = null;
    }

    public static bool AddMenuOption(Menu.Option option)
    {
        if (Instance)
        {
            Instance.m_rootMenu.AddOption(option);
            return true;
        }
        return false;
    }

    public static void RemoveMenuOption(Menu.Option option)
    {
        if (Instance)
        {
            Instance.m_rootMenu.RemoveOption(option);
        }
    }

    private void Clear()
    {
        // Children are copied to a list first so the transform is not enumerated while objects are
        // destroyed. Unity defers Destroy to the end of the frame, so the old items remain
        // children of m_menuRoot until then.
        var children = new List<GameObject>();
        foreach (Transform child in m_menuRoot)
            children.Add(child.gameObject);

        foreach (var child in children)
        {
            Destroy(child);
        }
    }

    private void Populate()
    {
        foreach (var option in m_currentMenu.Options)
        {
            var go = Instantiate(m_menuItemPrefab);
            // Items are created in Options order, so a child's index matches the option index used
            // by m_currentHighlighted.
            go.transform.SetParent(m_menuRoot, false);
            var menuItem = go.GetComponentInChildren<DebugMenuItem>();
            if (menuItem)
            {
                menuItem.Text = option.Title;
                menuItem.Option = option;
                menuItem.Deselect();
            }
        }

        // Every newly shown menu starts with its first entry highlighted.
        m_currentHighlighted = 0;
    }

    private void UpdateHighlights()
    {
        // Runs every frame so the highlight follows Up and Down without any rebuild.
        for (int i = 0; i < m_menuRoot.childCount; i++)
        {
            var option = m_menuRoot.GetChild(i).GetComponentInChildren<DebugMenuItem>();
            if (option)
            {
                if (i == m_currentHighlighted)
                    option.Highlight();
                else
                    option.Deselect();
            }
        }
    }

    private void Up()
    {
        if (m_currentMenu != null)
        {
            m_currentHighlighted--;

            // Moving up from the first entry wraps to the last: with 3 options, 0 becomes 2.
            if (m_currentHighlighted < 0)
                m_currentHighlighted = m_currentMenu.Options.Length - 1;
        }
    }

    private void Down()
    {
        if (m_currentMenu != null && m_currentMenu.Options.Length > 0)
        {
            // Wraps forward with modulo: with 3 options, 2 becomes 0. The length check avoids a
            // modulo by zero on an empty menu.
            m_currentHighlighted = (m_currentHighlighted + 1) % m_currentMenu.Options.Length;
        }
    }

    private void Back()
    {
        // From root, then Cheats, then a submenu: Back returns to Cheats, then to the root, and a
        // third Back closes the menu because the stack is empty.
        if ((m_menuStack != null) && (m_menuStack.Count > 0))
        {
            Clear();
            m_currentMenu = m_menuStack.Pop();
            Populate();
        }
        else
        {
            Close();
        }
    }

    private void Select()
    {
        // The highlighted index is used to pick from the current Options array, so it must stay
        // within that array's bounds.
        if (m_currentMenu != null)
            m_currentMenu.Options[m_currentHighlighted].Select(this);
    }

    /// <summary>
    /// Only flags the menu currently shown; a menu that is not on screen is not marked.
    /// </summary>
    public void SetDirty()
    {
        if (m_currentMenu != null)
            m_currentMenu.Dirty = true;
    }
}
