/*
 * Collects debug geometry about the shark for editor gizmos. RegisterDamage records a line from a
 * hit point to where the shark was at that moment, coloured by damage. Attackers are kept in a
 * dictionary keyed by the attacker object and drawn as lines from the shark's current position.
 * Instance is set in Awake, so the last one awakened is the one that callers reach.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugDamageDisplay : MonoBehaviour
{
    private class Damage
    {
        public Vector3 DamageLocation;
        public Vector3 SharkLocation;
        public Color Colour;
        public string Text;
    }

    public static DebugDamageDisplay Instance { get; private set; }

    [SerializeField]
    private Color m_startColour = Color.white;

    [SerializeField]
    private Color m_endColour = Color.red;

    [SerializeField]
    private Color m_attackColour = Color.green;

    /// <summary>
    /// Damage and attacker lines are only recorded or drawn while this reference resolves to a
    /// shark.
    /// </summary>
    private DataRef<Shark> m_shark = new DataRef<Shark>();

    private List<Damage> m_damageValues = new List<Damage>();

    /// <summary>
    /// One position per attacker object; guarded by a lock in every method that reads or writes it.
    /// </summary>
    private Dictionary<object, Vector3> m_attackers = new Dictionary<object,Vector3>();

    private void Awake()
    {
        Instance = this;      
    }

    private void OnDrawGizmos()
    {
        Color old = Gizmos.color;
        foreach (var damage in m_damageValues)
        {
            Gizmos.color = damage.Colour;
            Gizmos.DrawLine(damage.DamageLocation, damage.SharkLocation);
        }

        if (m_shark.IsValid)
        {
            Vector3 sharkPosition = m_shark.Data.CurrentPosition;
            Gizmos.color = m_attackColour;
            // Locks the same dictionary as RegisterAttacker and UnregisterAttacker, so drawing
            // never sees it mid-update.
            lock (m_attackers)
            {
                foreach (var attacker in m_attackers.Values)
                {
                    Gizmos.DrawLine(sharkPosition, attacker);
                }
            }
        }
        Gizmos.color = old;
    }

    public void RegisterDamage(Vector3 location, float damage, string text)
    {
        // Damage reported while no shark is available is dropped.
        if (m_shark.IsValid)
        {
            Damage damageValue = new Damage();
            damageValue.DamageLocation = location;
            damageValue.SharkLocation = m_shark.Data.CurrentPosition;
            // Damage is read on a 0 to 100 scale: 50 gives the colour halfway between start and
            // end. Color.Lerp clamps, so 150 gives the end colour and negative values give the
            // start colour.
            damageValue.Colour = Color.Lerp(m_startColour, m_endColour, (damage / 100f));
            damageValue.Text = text;

            m_damageValues.Add(damageValue);
        }
    }

    public void RegisterAttacker(object attacker, Vector3 location)
    {
        lock (m_attackers)
        {
            // The indexer inserts or overwrites, so registering the same attacker again just moves
            // its line.
            m_attackers[attacker] = location;
        }
    }

    public void UnregisterAttacker(object attacker)
    {
        lock (m_attackers)
        {
            m_attackers.Remove(attacker);
        }
    }
}
