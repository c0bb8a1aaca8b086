/*
 * ScriptableObject asset exposing read-only mine data, creatable from the Unity Assets menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EntityData", menuName="OBROFEN/Data/Entities")]
public class EntityData : ScriptableObject {

    [SerializeField] private MineData m_mines;

    public MineData mineData { get { return m_mines; } }
}
