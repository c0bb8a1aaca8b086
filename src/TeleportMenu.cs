/*
 * A single shared debug-menu page listing every registered TeleportPoint. Points add and remove
 * themselves through the static methods, Options wraps each point as a menu option, and selecting
 * one calls the point's Teleport.
 */
using UnityEngine;
using System.Collections.Generic;

public class TeleportMenu : DebugMenu.Menu
{
    private static TeleportMenu s_instance = new TeleportMenu();

    List<TeleportOption> m_teleportPoints = new List<TeleportOption>();

    public static void AddPoint(TeleportPoint point)
    {
        if (s_instance != null)
        {
            s_instance.m_teleportPoints.Add(new TeleportOption(point));
        }
    }

    public static void RemovePoint(TeleportPoint point)
    {
        if (s_instance != null)
        {
            // Only the first matching entry is removed, so a point added twice needs two removals.
            for (int i = 0; i < s_instance.m_teleportPoints.Count; ++i)
            {
                if (s_instance.m_teleportPoints[i].Point == point)
                {
                    s_instance.m_teleportPoints.RemoveAt(i);
                    break;
                }
            }
        }
    }
    
    public static TeleportMenu Menu
    {
        get
        {
            return s_instance;
        }
    }

    public override string ToString()
    {
        return "Teleport";
    }

    public override DebugMenu.Menu.Option[] Options
    {
        get
        {
            // Returns a new array, so points added or removed later do not change options already
            // handed out.
            return m_teleportPoints.ToArray();
        }
    }

    private class TeleportOption : Option
    {
        private TeleportPoint m_point;
        public TeleportOption(TeleportPoint point)
        {
            m_point = point;
        }
        public TeleportPoint Point
        {
            get { return m_point; }
        }

        public override void Select(DebugMenu menu)
        {
            m_point.Teleport();
        }

        public override string ToString()
        {
            // The option label is the point's GameObject name.
            return m_point.name;
        }
    }
}
