/*
 * On each LateUpdate, once the shark reference is valid, this places the HUD object at the shark's
 * position shifted by m_offset along the shark's local right and up axes; the offset's z component
 * is not used.
 */
using ObneTo.Gameplay.Data;
using ObneTo.Action.Sharks;
using UnityEngine;

public class LockHUDToShark : MonoBehaviour
{
	[SerializeField, Tooltip("Offset to re-position the HUD object by.")]
	private Vector3 m_offset;

	DataRef<Shark> m_shark = new DataRef<Shark>();

	private void LateUpdate()
	{
		if (m_shark.IsValid)
		{
			transform.position = m_shark.Data.transform.position + (m_shark.Data.transform.right * m_offset.x) + (m_shark.Data.transform.up * m_offset.y);
		}
	}
}
