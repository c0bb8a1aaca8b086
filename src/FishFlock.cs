using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FishFlock : MonoBehaviour
{
	//	ties the flock to the global shark it can ready interact with the flock
	//	we add criteria to control spawnability from there
	public enum SpawnCriteria
	{
		all_sharks,
		only_this_shark,
		this_shark_and_above
	};

	private const float InitialSpawnCheckTime = 3.0f;

	[SerializeField]
	[Tooltip("The area in which the fish can swim")]
	private float m_radius;

	[SerializeField] GameObject m_logicPrefab;
	[SerializeField] float m_height = -1;
	[SerializeField] float m_respawnTime = -1;
	[SerializeField] [Range(0, 100)] int m_percentageChanceOfSpawn = 100;
	[SerializeField] Shark.SharkType m_sharkSpecificSpawn = Shark.SharkType.START;
	[SerializeField] SpawnCriteria m_spawnCriteria = SpawnCriteria.all_sharks;
	[SerializeField] SkinnedMeshRenderer m_outlineMesh = null;
	[SerializeField]
	FlockOutlineController m_outlineController;
	[SerializeField] float m_collisionDetectionRadius = 1.0f;

	DataRef<CameraFollow> m_camera = new DataRef<CameraFollow>();

	Vector3 m_position;
	bool m_isActive = false;

	FishLogicHelper m_helper;
	MovePath m_path;
	bool m_isValid = false;
	bool m_disposed = false;

	public List<FishLogic> Fish { get { return m_helper.fishLogicList; } }

	private Vector3 m_defaultBoundsSize = new Vector3(40.0f, 40.0f, 40.0f);
	private SkinnedMeshRenderer m_geometryMeshRenderer;
	private Coroutine m_respawnCoroutine;

	//	control the current number of fish in the flock - enough to determine if we need to respawn
	private float m_fishCounter = 0.0f;
	public float FishCounter
	{
		get
		{ 
			return m_fishCounter;
		}
		set
		{ 
			m_fishCounter = value;
			// Only flocks with a positive respawn time respawn; each time the count reaches zero
			// any pending check is restarted.
			if (m_fishCounter <= 0.0f && m_respawnTime > 0.0f)
			{
				if (m_respawnCoroutine != null)
				{
					StopCoroutine(m_respawnCoroutine);
					m_respawnCoroutine = null;
				}
				m_respawnCoroutine = StartCoroutine(CheckForSpawnabilityAndDo(ResetAllFish));
			}
		}
	}

	//	default the outline to avoid flicker when respawn - but switch back as soon as we are viewable
	public void SetDefaultBounds(bool shouldDefault)
	{
		SkinnedMeshRenderer mesh = m_geometryMeshRenderer;
		// A flock whose only skinned mesh is the outline has no geometry mesh to change.
		if (mesh == null)
			return;
		if (shouldDefault)
		{
			mesh.updateWhenOffscreen = false;
			if (mesh.enabled)
			{
				var bounds = mesh.localBounds;
				// Fixed 40 unit box keeps the mesh from being culled or flickering while fish are
				// being repositioned.
				bounds.size = m_defaultBoundsSize;
				mesh.localBounds = bounds;
			}
		}
		else
		{
			mesh.updateWhenOffscreen = true;
		}
	}


	public float Radius { get { return m_radius; } }
	public Vector3 Position { get { return m_position; } }
	public bool DisplayingFlockInfo { get; set; }
	public bool IsActive { get { return m_isActive; } }
	public Vector3 LocalCameraPosition { get; private set; }


	public SkinnedMeshRenderer OutlineMesh { get { return m_outlineMesh; } }

	public SkinnedMeshRenderer GeometryMeshRenderer { get { return m_geometryMeshRenderer; } }

	public SkinnedMeshRenderer[] skinnedMeshRenderers { get; private set; }

	public OcclusionRoot occlusionRoot { get; private set; }

	public FlockOutlineController OutlineController
	{
		get
		{
			return m_outlineController;
		}
	}

	Vector3 zero = new Vector3 (0,0,0);
	public Vector3? flockAvgPos
	{
		get
		{
			return m_flockAvgPos;
		}
	}
	public string FlockName
	{
		get
		{
			if (m_helper.cachedFish)
			{
				return m_helper.cachedFish.DisplayName;
			}
			return string.Empty;
		}
	}

	public int EatLevel
	{
		get
		{
			if (m_helper.cachedFish)
			{
				return m_helper.cachedFish.EatLevel;
			}
			return -1;
		}
	}

	public int AttackLevel
	{
		get
		{
			if (m_helper.cachedFish)
			{
				return m_helper.cachedFish.AttackLevel;
			}
			return -1;
		}
	}

	//	determine if the point is in side our area of influence
	public bool IsInside(Vector3 position)
	{
		bool ret = true;
		// Compared squared to avoid a square root; the check is a sphere, optionally cut to a
		// vertical slab when m_height is positive.
		float radSqr = Radius * Radius;
		var diff = Position - position;

		//	first see if we are within the radius
		if (diff.sqrMagnitude >= radSqr)
			ret = false;
		else
		{
			//	now check for cylindrical height
			float positionY = position.y;
			// Height is measured against the flock centre, e.g. height 10 allows 5 above and 5
			// below.
			float halfHeight = m_height / 2.0f;
			if (m_height > 0)
			{
				if(positionY > Position.y + halfHeight ||
					positionY < Position.y - halfHeight)
					ret = false;
			}
		}

		return ret;
	}

	//	use unwound Awake/Start to avoid dependancies on other objects being configured
	void Awake()
	{
		m_position = transform.position;
		m_path = GetComponent<MovePath>();

		m_fishCounter = 0.0f;

		occlusionRoot = UnityUtils.GetComponentInSelfOrParent<OcclusionRoot>(gameObject);
		// Picks the first renderer that is not the outline as the geometry mesh; it stays null if
		// only the outline exists.
		skinnedMeshRenderers = occlusionRoot.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int c = 0; c < skinnedMeshRenderers.Length; c++)
		{
			var mesh = skinnedMeshRenderers[c];
			if (mesh != m_outlineMesh)
			{
				m_geometryMeshRenderer = mesh;
				break;
			}
		}

		m_helper = new FishLogicHelper(this, m_logicPrefab, m_collisionDetectionRadius);
	}

	public bool CanBeEaten(Shark shark)
	{
		return m_helper.cachedFish.CanBeEaten(shark);
	}

	public bool ShouldAttack(int level)
	{
		return m_helper.cachedFish.ShouldAttack(level);
	}

	private bool m_hasSpawnedInitial = false;

	void OnEnable()
	{
		// After the first spawn, re-enabling either resets at once or waits the respawn delay
		// before trying again.
		if (m_hasSpawnedInitial)
		{
			if (CanSpawn())
			{
				//	do our spawn
				ResetAllFish();
			}
			else
			{
				if (m_respawnCoroutine != null)
				{
					StopCoroutine(m_respawnCoroutine);
					m_respawnCoroutine = null;
				}
				m_respawnCoroutine = StartCoroutine(CheckForSpawnabilityAndDo(ResetAllFish));
			}
		}
		else
		{
			if (CanSpawn())
			{
				FirstTimeSpawnShoal();
			}
			else
			{
				//	disable
				SetFlockEnable(false);

				//	defer check to allow for all info to be in place
				m_respawnCoroutine = StartCoroutine(CheckForSpawnabilityAndDo(FirstTimeSpawnShoal));
			}
		}
	}

	void OnDisable()
	{
		if (m_respawnCoroutine != null)
		{
			StopCoroutine(m_respawnCoroutine);
			m_respawnCoroutine = null;
		}

		SetFlockEnable(false);
		// Set directly rather than through the property so disabling does not start a respawn
		// coroutine.
		m_fishCounter = 0.0f;
	}

	void FirstTimeSpawnShoal()
	{
		m_hasSpawnedInitial = true;
		SetFlockEnable(true);
	}
	void SetFlockEnable(bool enable)
	{
		m_isActive = enable;
		SetRenderers(enable);

		if (m_helper != null)
		{
			m_helper.OnFishFlockEnable(enable);
		}

		if (enable)
		{
			GameSingleton<FishManager>.Instance.RegisterFlock(this);
		}
		else
		{
			GameSingleton<FishManager>.Instance.UnregisterFlock(this);
		}
	}

	void SetRenderers(bool enable)
	{
		if (skinnedMeshRenderers != null && skinnedMeshRenderers.Length > 0)
		{
			for (int i = 0; i < skinnedMeshRenderers.Length; ++i)
			{
				skinnedMeshRenderers[i].enabled = enable;
			}
		}
	}

	//	wait for specific time before seeing if we should be able to spawn
	IEnumerator CheckForSpawnabilityAndDo(System.Action onCanSpawn)
	{
		// The first attempt waits the fixed initial time; later ones wait m_respawnTime.
		yield return new WaitForSeconds(m_hasSpawnedInitial ? m_respawnTime : InitialSpawnCheckTime);

		// Cleared before the chance roll so a retry below can store its own handle.
		m_respawnCoroutine = null;

		if (CanSpawn())
		{
			if (onCanSpawn != null)
				onCanSpawn();
		}
		else
		{
			// Retries indefinitely with a fresh roll each time until spawning is allowed.
			m_respawnCoroutine = StartCoroutine(CheckForSpawnabilityAndDo(onCanSpawn));
		}
	}

	//		See if we meet the correct criteria to spawn in
	bool CanSpawn()
	{
		// Integer range 0 to 99, and the test is greater than, so 0 percent never passes the roll
		// and 100 always does.
		int spawnPercentage = Random.Range(0, 100);
		bool spawnOk = (m_percentageChanceOfSpawn > spawnPercentage);
		bool shouldSpawnInCurrentLevel = true;

		//		We may have a chance of spawning but we also may only spawn in our gameplay for a specific shark(boss levels)
		Shark.SharkType currentShark = GameSingleton<Gameplay>.Instance.currentShark; 
		switch (m_spawnCriteria)
		{
		case SpawnCriteria.only_this_shark:
			shouldSpawnInCurrentLevel = currentShark == m_sharkSpecificSpawn;
			break;
		case SpawnCriteria.this_shark_and_above:
			// Relies on the declared order of the shark enum.
			shouldSpawnInCurrentLevel = currentShark >= m_sharkSpecificSpawn;
			break;
		default:
			break;
		}

		return spawnOk && shouldSpawnInCurrentLevel;
	}
	//	resets all the fish
	public void ResetAllFish()
	{
		if (m_path)
		{
			m_path.Reset();
		}

		//		controls all the fish behaviours and reset
		m_helper.ResetFish();

		//		start all the renderers
		SetFlockEnable(true);

		//		control how many fish are here and whether we should respawn or not
		m_fishCounter = m_helper.fishLogicList.Count;

		//	make sure nothing can see outside of this fish until we start away from the camera again
		SetDefaultBounds(false);
		StartCoroutine(WaitForTimeAndDo(1.0f, () => SetDefaultBounds(true) ));
	}

	IEnumerator WaitForTimeAndDo(float time, System.Action action)
	{
		yield return new WaitForSeconds(time);

		if (action != null)
			action();
	}
		
	private void OnDrawGizmosSelected()
	{
		// show spawn radius
		Color col = Gizmos.color;
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, m_radius);
		if (m_height > 0)
			Gizmos.DrawWireCube(transform.position, new Vector3(m_radius * 2, m_height, m_radius * 2));

		Gizmos.color = col;
	}
	
	void OnDrawGizmos()
	{
		if (m_flockAvgPos.HasValue)
		{
			Gizmos.color = Color.black;
			Gizmos.DrawSphere((Vector3)m_flockAvgPos, 5);
		}
	}

	public void MainUpdate()
	{
		if (m_camera.IsValid)
		{
			LocalCameraPosition = m_camera.Data.CameraTransform.InverseTransformPoint(transform.position);
		}
		m_position = transform.position;
		// The average is null only before the first update; after that it is reset to zero each
		// frame and rebuilt by ReportFish.
		if (m_flockAvgPos != null)
		{
			AdjustBounds();
		}
		m_flockAvgPos = zero;
		m_numFish = 0;
	}

	int m_numFish = 0;
	Vector3? m_flockAvgPos;

	public void ReportFish(Vector3 pos)
	{
		Vector3 total;

		// Running mean: with two fish averaged at x equals 2, reporting x equals 5 gives (4 plus
		// 5) divided by 3, which is 3.
		total = (Vector3)m_flockAvgPos * m_numFish;
		++m_numFish;
		m_flockAvgPos = (total + pos) / m_numFish;
	}
	
	void AdjustBounds()
	{
		if (m_geometryMeshRenderer != null)
		{
			//	just adjust our bounds based upon where they were
			SkinnedMeshRenderer mesh = m_geometryMeshRenderer;
			if (mesh != null && mesh.enabled)
			{
				//	copy local bounds
				var bounds = mesh.localBounds;
				// Only the centre moves to the fish average; the size is kept.
				Vector3 center = Vector3.zero;
				if (mesh.rootBone != null)
					center = mesh.rootBone.InverseTransformPoint((Vector3)m_flockAvgPos);
				else
					center = mesh.transform.InverseTransformPoint((Vector3)m_flockAvgPos);

				bounds.center = center;
				mesh.localBounds = bounds;
			}
		}
	}

	public void SetOutlineMeshActive(bool active, Color color)
	{
		m_outlineMesh.gameObject.SetActive(active);
		m_outlineMesh.material.color = color;
	}

	public void SetOutlineMeshActive(bool active)
	{
		m_outlineMesh.gameObject.SetActive(active);
	}

	public bool IsAnyFishInsideOrOutsideBounds(Bounds testBounds, bool inside)
	{
		if (m_helper != null)
		{
			return m_helper.IsAnyFishInsideOrOutsideBounds(testBounds, inside);
		}
		return false;
	}
}//	 end of class FishFlock
