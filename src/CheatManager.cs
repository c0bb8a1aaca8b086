/*
 * At Start, adds a Cheats submenu to the debug menu root and nests a teleport submenu inside it;
 * the Cheats entry is removed from the root on destroy.
 */
using UnityEngine;

public class CheatManager : MonoBehaviour {

    private DebugMenu.Menu.Option m_cheats;
    private DebugMenu.Menu.Option m_teleport;

    void Start()
    {
        m_cheats = new DebugMenu.Menu.OptionMenu(CheatMenu.Menu);
        DebugMenu.AddMenuOption(m_cheats);


        m_teleport = new DebugMenu.Menu.OptionMenu(TeleportMenu.Menu);
        CheatMenu.AddOption(m_teleport);
    }

    private void OnDestroy()
    {
        DebugMenu.RemoveMenuOption(m_cheats);
    }
}
