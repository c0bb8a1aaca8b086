/*
 * Owns the player's shark: it maps shark types to prefabs, instantiates them at a spawn point or
 * at a given pose, and publishes the current one through DataProvider. Spawn requests, despawns,
 * spawn-point overrides and relinks arrive as messages. Spawning always despawns the held shark
 * first by adding SharkCleanup, which turns the old body toward m_despawnTarget and moves it there
 * until it is destroyed a moment later. A request that is current and not of type START waits
 * m_spawnDelay in a coroutine. Cheat menu entries respawn the last type, toggle the shark or send
 * SpawnShark for any configured type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class SharkSpawner : MonoBehaviour
{
    /// <summary>
    /// Serializable, so the type and prefab pairs can be filled in through the inspector.
    /// </summary>
    [Serializable]
    private class SharkPrefab
    {
        [SerializeField]
        private Shark.SharkType m_type;

        [SerializeField]
        private Shark m_prefab;

        public Shark.SharkType Type { get { return m_type; } }
        public Shark Prefab { get { return m_prefab; } }
    }

    /// <summary>
    /// Added to a shark that is being despawned; while it exists it steers its object toward
    /// Target.
    /// </summary>
    private class SharkCleanup : MonoBehaviour
    {
        private float m_time;
        private Quaternion m_rotation;

        
        public float Speed
        {
            get;
            set;
        }

        public Vector3 Target
        {
            get;
            set;
        }

        void Start()
        {
            m_rotation = transform.rotation;
        }

        void Update()
        {    
            // The slerp factor grows at twice game time, so it reaches 1 after half a second; from
            // then on the object faces the target exactly.
            m_time += GameTime.deltaTime * 2;

            Vector3 direction = (Target - transform.position); 
            transform.rotation = Quaternion.Slerp(m_rotation, Quaternion.LookRotation(direction), m_time);
            // Moves Speed units per second; a Speed of zero leaves the body in place while it
            // still turns.
            transform.position += direction.normalized * Speed * GameTime.deltaTime;
        }
    }

    [SerializeField]
    private SharkPrefab[] m_sharks;

    [Tooltip("Where despawned sharks should swim towards")]
    [SerializeField]
    private Transform m_despawnTarget;

    [Tooltip("The delay to check if the shark isn't eating before switching over the shark. (ie. if the shark is swimming through a shoal it won't switch out")]
    [SerializeField]
    private float m_spawnDelay = 0.5f;

    private bool m_delaySpawn;
    /// <summary>
    /// True from the moment a delayed spawn is scheduled until a spawn request has run.
    /// </summary>
    private bool m_spawningShark;

    private Transform m_overrideSpawnPoint;

    private Shark m_shark;
    /// <summary>
    /// MAX means nothing has been spawned yet; until then the Respawn cheat does nothing.
    /// </summary>
    private Shark.SharkType m_currentType = Shark.SharkType.MAX;

    private DebugSharkMenu m_menuOption;

    private void Awake()
    {
        m_menuOption = new DebugSharkMenu(m_sharks);

        CheatMenu.AddOption(() => 
        {
            if (m_currentType != Shark.SharkType.MAX)
            {
	            // Respawn reuses the last spawned type and publishes the result as the current
	            // shark, with no spawn delay.
	            m_shark = Spawn(m_currentType);
	            PublishShark();
            }
        }, "Respawn");
        CheatMenu.AddOption(new DebugMenu.Menu.OptionMenu(m_menuOption));

        CheatMenu.AddOption(ToggleShark, "Toggle Shark");

        MessageSystem.Receive<Message.Action>(Message.ID.SpawnShark, OnSpawnShark);
        MessageSystem.Receive<Message.Action>(Message.ID.SetSpawnTransform, OnSetSpawnPoint);
        MessageSystem.Receive<Message.Action>(Message.ID.DespawnShark, OnDespawnShark);
        MessageSystem.Receive<Message.Action>(Message.ID.DespawnSharkStill, OnDespawnSharkStill);
        MessageSystem.Receive<Message.Action>(Message.ID.RelinkShark, OnRelinkShark);
        MessageSystem.Receive<Message.Action>(Message.ID.CollectScore, OnScoreCollected);

        DataProvider.Provide<SharkSpawner>(this);
    }

    private void OnDestroy()
    {
        MessageSystem.StopReceiving<Message.Action>(Message.ID.RelinkShark, OnRelinkShark);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.DespawnShark, OnDespawnShark);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.DespawnSharkStill, OnDespawnSharkStill);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SetSpawnTransform, OnSetSpawnPoint);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.SpawnShark, OnSpawnShark);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.CollectScore, OnScoreCollected);


        CheatMenu.RemoveOption("Toggle Shark");
        // The spawn menu's ToString returns "Spawn", so this removes that menu.
        CheatMenu.RemoveOption(m_menuOption.ToString());
        CheatMenu.RemoveOption("Respawn");
    }

    public Shark CurrentShark { get { return m_shark; } }

    public void ToggleShark()
    {
        if (m_shark != null)
            m_shark.gameObject.SetActive(!m_shark.gameObject.activeSelf);
    }

    private Shark SpawnShark(Shark prefab, Shark.SharkType type)
    {
        if (m_shark)
            Despawn(m_shark);

        // An override set through SetSpawnTransform wins; otherwise the spawner's own transform is
        // the spawn point.
        Transform spawnPoint = (m_overrideSpawnPoint == null ? transform : m_overrideSpawnPoint);
        Shark shark = (Instantiate(prefab.gameObject, spawnPoint.position, spawnPoint.rotation) as GameObject).GetComponent<Shark>();
        shark.Type = type;
		// NewShark is sent for every spawn, current or not.
		MessageSystem.Send(Message.ID.NewShark, new Message.Payload.NewShark(shark));

        return shark;
    }

    private Shark SpawnShark(Shark prefab, Shark.SharkType type, Vector3 position, Quaternion rotation)
    {
        if (m_shark)
            Despawn(m_shark);

        Shark shark = (Instantiate(prefab.gameObject, position, rotation) as GameObject).GetComponent<Shark>();
        shark.Type = type;
		MessageSystem.Send(Message.ID.NewShark, new Message.Payload.NewShark(shark));
        return shark;
		
    }

    private void Despawn(Shark shark)
    {
        if (shark != null)
        {
            GameObject obj = shark.gameObject;
            SharkCleanup cleanup = obj.AddComponent<SharkCleanup>();
            // The body moves off at twice the shark's speed. The Shark component is destroyed,
            // leaving only the cleanup motion, and the object itself is destroyed one second
            // later.
            cleanup.Speed = shark.Speed * 2;
            cleanup.Target = m_despawnTarget.position;
            Destroy(shark);
            Destroy(obj, 1f);
        }
    }
    private void DespawnStill(Shark shark)
    {
        if (shark != null)
        {
            GameObject obj = shark.gameObject;
            SharkCleanup cleanup = obj.AddComponent<SharkCleanup>();
            // Speed is multiplied by zero, so the body only turns toward the target before it is
            // removed after 0.75 seconds.
            cleanup.Speed = shark.Speed * 0;
            cleanup.Target = m_despawnTarget.position;
            Destroy(shark);
            Destroy(obj, 0.75f);
        }
    }

    /// <summary>
    /// The first configured entry with a matching type wins; a type with no entry returns null and
    /// leaves m_currentType as it was.
    /// </summary>
    public Shark Spawn(Shark.SharkType type)
    {
        foreach (SharkPrefab prefab in m_sharks)
        {
            if (prefab.Type == type)
            {
                m_currentType = type;
                return SpawnShark(prefab.Prefab, type);
            }
        }

        return null;
    }
	public Shark Spawn(Shark.SharkType type, Vector3 position, Quaternion rotation)
	{
		foreach (SharkPrefab prefab in m_sharks)
		{
			if (prefab.Type == type)
			{
				m_currentType = type;
				return SpawnShark(prefab.Prefab, type, position, rotation);
			}
		}
		
		return null;
	}

    public void DestroyExistingShark()
    {
        if (m_shark)
        {
            // Destroys the shark without the move-away cleanup and publishes null, so lookups see
            // no shark.
            Destroy(m_shark.gameObject);
            m_shark = null;
            PublishShark();
        }
    }

    private void PublishShark()
    {
        DataProvider.Provide<Shark>(m_shark);
    }

    private void OnSpawnShark(Message.ID message, Message.Payload payload)
    {
        if (payload != null)
        {
	        if (payload is Message.Payload.SpawnShark)
	        {
	            Message.Payload.SpawnShark spawnRequest = payload as Message.Payload.SpawnShark;
	            if (spawnRequest != null)
	            {
	                // START and non-current requests spawn at once; a current request of any other
	                // type waits m_spawnDelay first, so one sent at time 3 spawns at 3 plus the
	                // delay.
	                if (spawnRequest.Type == Shark.SharkType.START || !spawnRequest.IsCurrent)
	                    SpawnShark(spawnRequest);
	                else
	                {
		                m_spawningShark = true;
		                StartCoroutine(SpawnSharkDelay(spawnRequest));
	                }
		                
	               
	            }
	        }
	        // The same rule applies to requests that carry an explicit position and rotation.
	        if(payload is Message.Payload.SpawnSharkPlus){
		        Message.Payload.SpawnSharkPlus spawnRequest = payload as Message.Payload.SpawnSharkPlus;
		        if (spawnRequest != null)
		        {
			        if (spawnRequest.Type == Shark.SharkType.START || !spawnRequest.IsCurrent)
				        SpawnShark(spawnRequest);
			        else
			        {
				        m_spawningShark = true;
				        StartCoroutine(SpawnSharkDelay(spawnRequest));
			        }
				        
			       
		        }

	        }
        }
    }

    private void SpawnShark(Message.Payload.SpawnShark spawnRequest)
    {
        Shark shark = Spawn(spawnRequest.Type);
        // Only current requests replace and publish m_shark; other requests still spawn, still
        // despawn the held shark first and still update m_currentType.
        if (spawnRequest.IsCurrent)
        {
            m_shark = shark;
            PublishShark();
        }

        m_spawningShark = false;
    }

    private void SpawnShark(Message.Payload.SpawnSharkPlus spawnRequest)
    {
        Shark shark = Spawn(spawnRequest.Type, spawnRequest.position, spawnRequest.rotation);
        if (spawnRequest.IsCurrent)
        {
            m_shark = shark;
            PublishShark();
        }

        m_spawningShark = false;
    }

    private void OnSetSpawnPoint(Message.ID message, Message.Payload payload)
    {
        // Cleared first, so a message without a SpawnTransform payload restores the default spawn
        // point.
        m_overrideSpawnPoint = null;

        Message.Payload.SpawnTransform setSpawnRequest = payload as Message.Payload.SpawnTransform;
        if (setSpawnRequest != null)
        {
            m_overrideSpawnPoint = setSpawnRequest.Transform;
        }
    }

    private void OnDespawnShark(Message.ID message, Message.Payload payload)
    {
        Message.Payload.DespawnShark despawnRequest = payload as Message.Payload.DespawnShark;
        if (despawnRequest != null)
        {
            Despawn(despawnRequest.Shark);
        }
    }
    private void OnDespawnSharkStill(Message.ID message, Message.Payload payload)
    {
        Message.Payload.DespawnShark despawnRequest = payload as Message.Payload.DespawnShark;
        if (despawnRequest != null)
        {
            DespawnStill(despawnRequest.Shark);
        }
    }

    private void OnRelinkShark(Message.ID message, Message.Payload payload)
    {
        // Adopts an existing shark without spawning one; the payload's Shark must be non-null
        // because its Type is read.
        Message.Payload.NewShark relinkRequest = payload as Message.Payload.NewShark;
        if (relinkRequest != null)
        {
            m_shark = relinkRequest.Shark;
            m_currentType = m_shark.Type;
            PublishShark();
        }
    }

    private IEnumerator SpawnSharkDelay(Message.Payload.SpawnShark spawnRequest)
    {
        // The request is not checked again after the wait, so it spawns even if another spawn
        // happened in the meantime.
        yield return new WaitForSeconds(m_spawnDelay);
        SpawnShark(spawnRequest);
    }
    private IEnumerator SpawnSharkDelay(Message.Payload.SpawnSharkPlus spawnRequest)
    {
        yield return new WaitForSeconds(m_spawnDelay);
        SpawnShark(spawnRequest);
    }

    private void OnScoreCollected(Message.ID message, Message.Payload payload)
    {
        if (m_spawningShark)
        {
            m_delaySpawn = true;
        }
    }

    /// <summary>
    /// Holds one option per configured prefab, in array order, and each option sends a SpawnShark
    /// message.
    /// </summary>
    private class DebugSharkMenu : DebugMenu.Menu
    {
        private class DebugSharkMenuOption : Option
        {
            private Shark.SharkType m_type;
            public DebugSharkMenuOption(Shark.SharkType type)
            {
                m_type = type;
            }

            public override void Select(DebugMenu menu)
            {
                // Goes through OnSpawnShark, so that handler's rules for this payload decide
                // whether the spawn is delayed and whether it replaces the current shark.
                MessageSystem.Send(Message.ID.SpawnShark, new Message.Payload.SpawnShark(m_type));
            }

            public override string ToString()
            {
                return m_type.ToString();
            }
        }

        public DebugSharkMenu(SharkPrefab[] types)
        {
            m_options = new Option[types.Length];

            for (int i = 0; i < types.Length; ++i)
            {
                m_options[i] = new DebugSharkMenuOption(types[i].Type);
            }
        }

        public override string ToString()
        {
            return "Spawn";
        }
    }
}
