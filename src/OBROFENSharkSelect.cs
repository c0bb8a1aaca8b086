/*
 * Spawns the selectable sharks for the shark select screen, keeps the chosen one posed at a target
 * transform and hands it to gameplay when play starts. ShowSharks subscribes to spawn
 * notifications and requests the sharks. OnSharkSpawned collects each shark, tints sharks that are
 * not unlocked with a separate material, and tells the UI to pick an initial shark once enough
 * have arrived. The UI then drives SwitchShark, while Update re-poses every shark each frame.
 * StartGame or Dispose ends the session; both finish with Clean, which unsubscribes, destroys the
 * tint materials and disables Update.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class controls the Shark Select Screen Scene. More specifically:
/// - Shark animations
/// - Calls to Shark Select UI
/// </summary>
public class OBROFENSharkSelect : MonoBehaviour
{
	#region Inspector Properties
	[SerializeField] private UISharkSelectMenu  m_sharkSelectUI          = null;
    [SerializeField] private Transform          m_activeSharkTargetTransform = null;

    [SerializeField] private Color m_lockedColor = new Color(0.15f, 0.15f, 0.15f, 1f);
    /// <summary>
    /// Written to the shader's _SharkBlendFactor on locked sharks.
    /// </summary>
    [SerializeField] private float m_lockedBlend = 0.12f;
    #endregion

    #region Private Properties
    private List<Shark> m_sharks = new List<Shark>();
    /// <summary>
    /// Materials created for locked sharks; Clean destroys them explicitly, since destroying a
    /// shark object does not destroy a material created with new.
    /// </summary>
    private List<Material> m_lockedSharkMaterials = new List<Material>();
    private int m_currentSharkIndex = 0;
    private Shark m_currentShark    = null;

    /// <summary>
    /// Same value as Vector3.zero, used as the parking position and to clear velocities.
    /// </summary>
    private Vector3 m_vZero;
    #endregion

    #region MonoBehaviour Overridden Methods
    protected void Awake()
    {
        m_vZero = new Vector3(0f, 0f, 0f);
    }

    protected void Update()
    {
        // Runs only while the component is enabled, from ShowSharks until Clean.
        for (int i = 0; i < m_sharks.Count; i++)
        {
            Transform sharkTransform = m_sharks[i].transform;
            Rigidbody sharkRigidbody = m_sharks[i].GetComponent<Rigidbody>();

            // Only the selected shark sits at the target; the rest are moved to the world origin.
            if (m_currentSharkIndex == i)
            {
                // YAAAAAAAAAAAAY !!!
                sharkTransform.position = m_activeSharkTargetTransform.position;
            }
            else
            {
                // Oh, oh off screen !
                sharkTransform.position = m_vZero;
            }

            sharkTransform.rotation = m_activeSharkTargetTransform.rotation;
            // Zeroing both velocities each frame keeps physics from drifting or spinning the
            // sharks away from their poses.
            sharkRigidbody.velocity = sharkRigidbody.angularVelocity = m_vZero;
        }
    }
    #endregion

    /// <summary>
    /// Destroys the unselected sharks and starts the level.
    /// </summary>
    public void StartGame()
    {
        MessageSystem.Send(Message.ID.PlayMusic, new Message.Payload.PlayMusicPayload(MusicManager.Tracks.InGame), true);
        
        // Sent with a null transform before the sharks are handed over.
        MessageSystem.Send(Message.ID.SetSpawnTransform, new Message.Payload.SpawnTransform(null), true);

        for (int i = 0; i < m_sharks.Count; i++)
        {
            // Every shark except the chosen one is despawned; the chosen one becomes Gameplay's
            // selectedShark and is relinked.
            if (m_sharks[i] != m_currentShark)
            {
                MessageSystem.Send(Message.ID.DespawnSharkStill, new Message.Payload.DespawnShark(m_sharks[i]), true);
            }
            else
            {
                Gameplay.Instance.selectedShark = m_sharks[i];
                MessageSystem.Send(Message.ID.RelinkShark, new Message.Payload.NewShark(m_sharks[i]), true);
            }
        }

        // The state is switched to InGame before Gameplay starts the run with the game type chosen
        // in the main menu.
        GameSingleton<MainGame>.Instance.SetState(MainGame.GameState.InGame, false);
        Gameplay.Instance.StartGame(Gameplay.Instance.CurrentGameType);
        
        Clean();
    }

    /// <summary>
    /// Spawns all the sharks in the scene
    /// </summary>
    public void ShowSharks()
    {
        MessageSystem.Receive<Message.Coroutine>(Message.ID.NewShark, OnSharkSpawned);
        // A fresh list, so sharks from an earlier session are not reused.
        m_sharks = new List<Shark>();

        Vector3 vZero = Vector3.zero;
        Quaternion noRotation = Quaternion.identity;

        // Requests shark types 3 to 7, five in all, at the origin without rotation; the count
        // check in OnSharkSpawned relies on this total.
        for (int i = 3; i < 8; i++)
        {
            MessageSystem.Send(Message.ID.SpawnShark, new Message.Payload.SpawnSharkPlus((Shark.SharkType)i, false, vZero, noRotation), true);
        }

        // Turns on Update so the spawned sharks are posed.
        enabled = true;
    }

    /// <summary>
    /// Destroys all the Sharks in the scene
    /// </summary>
    public void Dispose()
    {
        for (int i = 0; i < m_sharks.Count; i++)
        {
            // Destroys the shark objects directly instead of sending despawn messages.
            Destroy(m_sharks[i].gameObject);
        }

        m_sharks.Clear();

        Clean();
    }

    /// <summary>
    /// Called by the <see cref="UISharkSelectMenu"/> system through an event whenever the current shark index changes.
    /// </summary>
    /// <param name="sharkIndex">Index from the active shark.</param>
    public void SwitchShark(int sharkIndex)
    {
        // Indices at or beyond the spawned count are ignored, so a switch made before that shark
        // has arrived leaves the selection unchanged.
        if (sharkIndex < m_sharks.Count)
        {
            m_currentShark = m_sharks[sharkIndex];
            m_currentSharkIndex = sharkIndex;
        }
    }

    /// <summary>
    /// Stops receiving the shark spawn message.
    /// </summary>
    private void Clean()
    {
        MessageSystem.StopReceiving<Message.Coroutine>(Message.ID.NewShark, OnSharkSpawned);

        for (int i = 0; i < m_lockedSharkMaterials.Count; i++)
        {
            Destroy(m_lockedSharkMaterials[i]);
        }

        m_lockedSharkMaterials.Clear();

        enabled = false;
    }

    /// <summary>
    /// Called by the Message System whenever a new Shark has been spawned.
    /// </summary>
    /// <returns>The shark spawn coroutine.</returns>
    private IEnumerator OnSharkSpawned(Message.ID message, Message.Payload payload)
    {
        Message.Payload.NewShark spawn = payload as Message.Payload.NewShark;

        if(spawn != null)
        {
            // Waits one frame before touching the shark.
            yield return null;

			Shark shark = spawn.Shark;
			shark.PlayerUp = transform;
            
            // The START type is never tinted; every other type is tinted unless the save data
            // marks it unlocked.
            if (shark.Type != Shark.SharkType.START && !SaveData.Instance.IsSharkUnlocked(shark.Type))
            {
                SkinnedMeshRenderer skinnedMesh = shark.GetComponentInChildren<SkinnedMeshRenderer>();

                if (skinnedMesh != null)
                {
                    // The copy gets the dark locked colour and blend factor, and is tracked so
                    // Clean can destroy it.
                    Material mat = new Material(skinnedMesh.material);
                    mat.SetColor("_Color", m_lockedColor);
                    mat.SetFloat("_SharkBlendFactor", m_lockedBlend);
                    m_lockedSharkMaterials.Add(mat);
                    skinnedMesh.material = mat;
                }
            }

            m_sharks.Add(shark);

            // Fires once the fifth shark has arrived, matching the five requested in ShowSharks;
            // any further arrival would call it again.
            if (m_sharks.Count >= 5)
            {
                m_sharkSelectUI.SetInitialShark();
            }
        }
    }
}
