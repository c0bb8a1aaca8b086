/*
 * Holds one area's environment settings for other code to read: fog colour, gradient, density and
 * planes, ambient sky, equator and ground colours, caustic blend, far clip plane, seabed level and
 * a name. AmbientColours is a serializable triple with copy, lerp and value equality. A zone
 * flagged global registers itself as the static Global on Awake, takes its radius from a
 * SphereCollider and disables that collider, and records another Zone on the same object as its
 * ExitZone. Gizmos draw a vertical line from a fixed surface height down to the seabed.
 */
using UnityEngine;

public class Zone : MonoBehaviour
{
    [System.Serializable]
    public class AmbientColours
    {
        [SerializeField]
        private Color m_skyColour;
        [SerializeField]
        private Color m_equatorColour;
        [SerializeField]
        private Color m_groundColour;

        /// <summary>
        /// Used by Lerp to build its result; all colours start clear.
        /// </summary>
        private AmbientColours()
        {
            m_skyColour = Color.clear;
            m_equatorColour = Color.clear;
            m_groundColour = Color.clear;
        }

        /// <summary>
        /// Copies the three colours from another instance.
        /// </summary>
        public AmbientColours(AmbientColours colour)
        {
            m_skyColour = colour.SkyColour;
            m_equatorColour = colour.EquatorColour;
            m_groundColour = colour.GroundColour;
        }

        public AmbientColours(Color skyColour, Color equatorColour, Color groundColour)
        {
            m_skyColour = skyColour;
            m_equatorColour = equatorColour;
            m_groundColour = groundColour;
        }

        public Color SkyColour
        {
            get { return m_skyColour; }
        }
        public Color EquatorColour
        {
            get { return m_equatorColour; }
        }
        public Color GroundColour
        {
            get { return m_groundColour; }
        }

        /// <summary>
        /// Color.Lerp clamps t to 0..1, so t = 0.25 gives colours a quarter of the way from a to b,
        /// and t = 2 gives b.
        /// </summary>
        public static AmbientColours Lerp(AmbientColours a, AmbientColours b, float t)
        {
            var colour = new AmbientColours();
            colour.m_skyColour = Color.Lerp(a.SkyColour, b.SkyColour, t);
            colour.m_equatorColour = Color.Lerp(a.EquatorColour, b.EquatorColour, t);
            colour.m_groundColour = Color.Lerp(a.GroundColour, b.GroundColour, t);
            return colour;
        }

        /// <summary>
        /// When either side is null the result is false, so even two null references compare
        /// unequal and != returns true; use ReferenceEquals to test for null.
        /// </summary>
        public static bool operator ==(AmbientColours a, AmbientColours b)
        {
            if(object.ReferenceEquals(a, null) ||
               object.ReferenceEquals(b, null))
            {
                return false;
            }

            return  (a.SkyColour == b.SkyColour) && 
                    (a.EquatorColour == b.EquatorColour) &&
                    (a.GroundColour == b.GroundColour);
        }

        public static bool operator !=(AmbientColours a, AmbientColours b)
        {
            return !(a == b);
        }
    }

    [SerializeField]
    private Color m_fogColour;

    [SerializeField]
    private Gradient m_fogGradient;

    [SerializeField]
    [Tooltip("Average level for the seabed")]
    private float m_seaBedLevel;

    [SerializeField]
    private AmbientColours m_ambientColours;

    [SerializeField]
    private float m_fogDensity;

    [SerializeField]
    private Vector2 m_fogPlanes;

    [SerializeField]
    private float m_causticBlendFactor = 0.5f;

    [SerializeField]
    private float m_farClipPlane = -1;

    [SerializeField]
    private string m_name;

    [SerializeField]
    private bool m_globalZone;

    public Color FogColour {
        get { return m_fogColour;  }
    }

    public Gradient FogGradient
    {
        get { return m_fogGradient; }
    }

    public float SeaBedLevel
    {
        get { return m_seaBedLevel;  }
    }
    public AmbientColours AmbientLightColours
    {
        get { return m_ambientColours;  }
    }
    public float FogDensity
    {
        get { return m_fogDensity; }
    }
    public Vector2 FogPlanes
    {
        get { return m_fogPlanes; }
        // FogPlanes and FarClipPlane are the only settings other code can change.
        set { m_fogPlanes = value; }
    }

    public float CausticBlendFactor
    {
        get { return m_causticBlendFactor; }
    }

    public float FarClipPlane
    {
        get { return m_farClipPlane; }
        set { m_farClipPlane = value; }
    }

    public string Name
    {
        get { return m_name; }
    }

    public float Radius { get; private set; }

    public Zone ExitZone { get; private set; }

    public static Zone Global { get; private set; }

    private void Awake()
    {
        if(m_globalZone)
        {
            // Set global zone
            if(Global)
            {
                // Only a warning is logged; the zone that wakes later becomes Global.
                Debug.LogWarningFormat("Attempting to set global zone ({0}) when one already exists ({1})", name, Global.name);
            }

            Global = this;
            var collider = GetComponent<SphereCollider>();
            if(collider)
            {
                // The radius is the collider's local value, not scaled by the transform.
                Radius = collider.radius;
                collider.enabled = false;
            }

            // ExitZone ends up as the last other Zone in component order and stays null when there
            // is none; it is only set on the global zone.
            var zones = GetComponents<Zone>();
            foreach(var zone in zones)
            {
                if(zone != this)
                    ExitZone = zone;
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        var surface = transform.position;
        surface.y = 50.0f; // Magic sea level
        var floor = surface;
        floor.y = SeaBedLevel;

        Gizmos.DrawLine(surface, floor);
    }
}
