/*
 * Holds an inspector-set integer award value, exposed read-only through Value.
 */
using UnityEngine;

public class ValueCarrier : MonoBehaviour {

   [SerializeField]
   [Tooltip("How much to award the player/shark")]
   private int m_value = 0;
   public int Value { get { return m_value; } }
}
