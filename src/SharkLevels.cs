/*
 * Keeps an inspector-edited table of shark types, each with the experience needed to obtain it and
 * a demo-mode flag. The static Levels property loads a Resources prefab named SharkLevels and
 * returns its component's table.
 */
using System;
using UnityEngine;

public class SharkLevels : MonoBehaviour
{
    [Serializable]
    public class SharkLevel
    {
        [SerializeField]
        [Tooltip("The type of shark")]
        private Shark.SharkType m_type;
        [SerializeField]
        [Tooltip("The amount of experience required to obtail the shark")]
        private int m_experience;
        [SerializeField]
        [Tooltip("Whether this shark is available in the demo mode")]
        private bool m_demo;

        public Shark.SharkType Type
        {
            get { return m_type; }
        }

        public int Experience
        {
            get { return m_experience; }
        }

        public bool Demo
        {
            get { return m_demo; }
        }
    }

    [SerializeField]
    [Tooltip("The available sharks")]
    private SharkLevel[] m_sharks;

    public static SharkLevel[] Levels
    {
        get 
        { 
            // Loads on every read; if the prefab is missing or lacks the component, the next line
            // throws.
            var levels = Resources.Load<GameObject>("SharkLevels");
            return levels.GetComponent<SharkLevels>().m_sharks;
        }
    }
}
