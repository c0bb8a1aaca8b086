/*
 * Splits a box-shaped region into a grid of trigger cells and switches the GameObjects registered
 * in each cell on or off as the cell becomes wanted or unwanted. OcclusionRoot components register
 * objects by position, and OcclusionTrigger callbacks set a cell's wanted state through
 * EnableOcclusionZone. Each Update compares every cell's wanted state with the state last applied
 * and queues that cell's objects for a change. A coroutine drains the enable and disable queues a
 * limited number per frame. Fish flocks that the cell-bounds check still places in a cell being
 * switched off are held in a limbo list and disabled only once the check against every active
 * cell's bounds fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OcclusionManager : GameSingleton<OcclusionManager>
{ 
	/// <summary>
	/// Per-frame caps for the UpdateEnableDisable coroutine; whatever exceeds them stays queued for
	/// later frames.
	/// </summary>
	const int sk_numEnablePerFrame = 50; 
    const int sk_numDisablePerFrame = 50;
    /// <summary>
    /// Seconds after each OnEnable before flocks can be put into, or released from, limbo.
    /// </summary>
    const float initialDelay = 5f;

    /// <summary>
    /// Per-cell state: the registered objects, the state the triggers ask for (m_shouldRender) and
    /// the state last applied (m_isRendering); Update acts only when the two differ.
    /// </summary>
    class OcclusionData 
    {
        public List<GameObject> m_objectList;
        public bool m_shouldRender;
        public bool m_isRendering;

        public OcclusionData()
        {
            m_objectList = new List<GameObject>();
            // Starting as rendering but not wanted makes the first Update after activation disable
            // the objects of every cell that no trigger has flagged yet.
            m_isRendering = true;
            m_shouldRender = false;
        }
    }

    private GameObject[] m_triggerBox;     // The trigger box of each occlusion cell
    private BoxCollider[] m_triggerColliders;
    /// <summary>
    /// The three arrays are indexed alike by cell index, z * (extentX * extentY) + y * extentX + x.
    /// </summary>
    private OcclusionData[] m_occlusionData;

	[SerializeField] int m_occlusionExtentX = 6;		// How many triggerboxes along the x
	[SerializeField] int m_occlusionExtentY = 6;		// How many triggerboxes along the y
	[SerializeField] int m_occlusionExtentZ = 2;		// How many triggerboxes along the z

    // Size of each occlusion cell
    [SerializeField] Vector3 m_occlusionSize = new Vector3(208.0f, 208.0f, 208.0f);   

    // Centre of the occlusion region
    [SerializeField] Vector3 m_occlusionCentrePos = Vector3.zero;

    Bounds m_bounds = new Bounds();

    /// <summary>
    /// -1 selects no cell; OnDrawGizmos marks the matching cell with a cyan sphere.
    /// </summary>
    int m_highlightedCell = -1;

    /// <summary>
    /// Filled by Update, EnableObjects and DisableObjects, and drained in order by the
    /// UpdateEnableDisable coroutine.
    /// </summary>
    Queue<GameObject> m_enableList = new Queue<GameObject>();
    Queue<GameObject> m_disableList = new Queue<GameObject>();

    /// <summary>
    /// False for initialDelay seconds after each OnEnable; while false, DisableObjects queues
    /// flocks for disabling directly and Update skips the limbo scan.
    /// </summary>
    bool checkFlocksInLimbo = false;

    /// <summary>
    /// min and max are set once in Awake from m_occlusionCentrePos, so the grid bounds match the
    /// trigger boxes.
    /// </summary>
    Vector3 min = Vector3.zero;
    Vector3 max = Vector3.zero;
    /// <summary>
    /// Distance from the region centre to the centre of the outermost cell on each axis; with 6
    /// cells of 208 that is 208 * (3 - 0.5) = 520.
    /// </summary>
    Vector3 halfOcclusionSize = Vector3.zero;
    /// <summary>
    /// Flocks kept active after their cell was switched off; scanned every Update once
    /// checkFlocksInLimbo is true.
    /// </summary>
    List<FishFlock> flocksInLimbo = new List<FishFlock>();
    /// <summary>
    /// Rebuilt every Update with each cell index whose m_isRendering is true, for the limbo scan.
    /// </summary>
    List<int> activeCells = new List<int>();
    /// <summary>
    /// Scratch list, so flocksInLimbo is not modified while the index loop over it is running.
    /// </summary>
    List<FishFlock> flocksToRemoveFromLimbo = new List<FishFlock>();
    
	public void HighlightCell (int cell)
	{
		// Only OnDrawGizmos reads this; a value matching no cell index highlights nothing.
		m_highlightedCell = cell;
	}

	/// <summary>
	/// Files the object under the cell that holds its current position; objects on the
	/// IgnoreOcclusion layer are never tracked. The position is expected to lie between min and
	/// max, and the int casts truncate toward zero.
	/// </summary>
	public void AddOcclusionRoot( ref GameObject root )
	{   
        if (root.layer == LayerMask.NameToLayer("IgnoreOcclusion"))
        {
            return;
        }

        Vector3 rootPosition = root.transform.position;

        // We need to see which cell index this object belongs to and put it into the correct cell
        int x = (int)((rootPosition.x - min.x) / m_occlusionSize.x);
        int y = (int)((rootPosition.y - min.y) / m_occlusionSize.y);
        int z = (int)((rootPosition.z - min.z) / m_occlusionSize.z);

        // With a 6 x 6 x 2 grid, x = 2, y = 3, z = 1 gives 1 * 36 + 3 * 6 + 2 = 56, the inverse of
        // the split done in Awake.
        int index = (z * (m_occlusionExtentX * m_occlusionExtentY)) + (y * m_occlusionExtentX) + x;

        m_occlusionData[index].m_objectList.Add(root);
        // If no trigger wants the cell, this mismatch makes the next Update disable the whole cell
        // again, the new object included; if the cell is wanted, nothing changes.
        m_occlusionData[index].m_isRendering = true;
    }

    /// <summary>
    /// Searches only the cell of the object's current position, then also drops the FishFlock found
    /// on the object or its children from limbo.
    /// </summary>
    public void RemoveOcclusionRoot(ref GameObject root)
    {
        if (root.layer == LayerMask.NameToLayer("IgnoreOcclusion"))
        {
            return;
        }

        Vector3 rootPosition = root.transform.position;

        // We need to see which cell index this object belongs to and put it into the correct cell
        int x = (int)((rootPosition.x - min.x) / m_occlusionSize.x);
        int y = (int)((rootPosition.y - min.y) / m_occlusionSize.y);
        int z = (int)((rootPosition.z - min.z) / m_occlusionSize.z);

        int index = (z * (m_occlusionExtentX * m_occlusionExtentY)) + (y * m_occlusionExtentX) + x;


        if (m_occlusionData[index].m_objectList.Contains(root))
        {
            m_occlusionData[index].m_objectList.Remove(root);
        }

        FishFlock flock = UnityUtils.GetComponentInSelfAndChildren<FishFlock>(root);
        if (flock && flocksInLimbo.Contains(flock))
        {
            flocksInLimbo.Remove(flock);
        }
    }

    /// <summary>
    /// Activating the object runs OnEnable, which starts the queue coroutine and the limbo delay;
    /// Awake leaves the object inactive until this call.
    /// </summary>
    public void SetupMeshes()
    {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Only records the wish; objects are queued on the next Update and change state as the queues
    /// drain over later frames.
    /// </summary>
    public void EnableOcclusionZone(int index, bool enable)
    {
         m_occlusionData[index].m_shouldRender = enable;       
    }

	void Awake()
	{
        // Kept inactive until SetupMeshes, so Update and the coroutines do not run before then.
        gameObject.SetActive(false);
        m_triggerBox = new GameObject[m_occlusionExtentX * m_occlusionExtentY * m_occlusionExtentZ];
        m_triggerColliders = new BoxCollider[m_occlusionExtentX * m_occlusionExtentY * m_occlusionExtentZ];
        m_occlusionData = new OcclusionData[m_occlusionExtentX * m_occlusionExtentY * m_occlusionExtentZ];

        float halfX = m_occlusionExtentX / 2f;
        float halfY = m_occlusionExtentY / 2f;
        float halfZ = m_occlusionExtentZ / 2f;
        

        // Work out the half occlusion size of the total box 
        halfOcclusionSize.x = m_occlusionSize.x * (halfX - 0.5f);
        halfOcclusionSize.y = m_occlusionSize.y * (halfY - 0.5f);
        halfOcclusionSize.z = m_occlusionSize.z * (halfZ - 0.5f);

        // min and max are the outer faces of the grid, the outermost cell centre plus half a cell;
        // for 6 cells of 208 centred on zero that is -624 and 624 on x.
        min = m_occlusionCentrePos - (halfOcclusionSize + (m_occlusionSize / 2f));
        max = m_occlusionCentrePos + (halfOcclusionSize + (m_occlusionSize / 2f));
        

        // Create our occlusion triggers grid
        for (int i = 0; i < m_triggerBox.Length; i++)
        {
            m_occlusionData[i] = new OcclusionData();
            m_triggerBox[i] = new GameObject();

            m_triggerBox[i].layer = LayerMask.NameToLayer("OcclusionZone");
            m_triggerBox[i].name = "Occlusion Trigger " + i;
            m_triggerBox[i].transform.parent = this.gameObject.transform;

            OcclusionTrigger trigger = m_triggerBox[i].AddComponent<OcclusionTrigger>();
            trigger.Index = i;
            // Inverse of the index formula in AddOcclusionRoot; for 6 x 6 x 2, i = 56 gives x = 2,
            // y = 3, z = 1.
            int x = i % m_occlusionExtentX;
            int y = (i / m_occlusionExtentX) % m_occlusionExtentY;
            int z = i / (m_occlusionExtentX * m_occlusionExtentY);

            // The position of the current object
            Vector3 currentPos = m_occlusionCentrePos + new Vector3(m_occlusionSize.x * x, 
                                                                    m_occlusionSize.y * y, 
                                                                    m_occlusionSize.z * z);

            // Subtracting halfOcclusionSize centres the grid on m_occlusionCentrePos: with the
            // defaults, column 0 is centred at -520 and column 5 at 520.
            currentPos = currentPos - halfOcclusionSize;
            
            // Setup the box's position and stuff
            m_triggerBox[i].transform.position = currentPos;
            m_triggerBox[i].transform.rotation = Quaternion.identity;
            
            // The collider's bounds are also what the limbo checks in Update and DisableObjects
            // test fish against.
            BoxCollider col = m_triggerBox[i].AddComponent<BoxCollider>();
            col.size = m_occlusionSize;
            col.isTrigger = true;
            m_triggerColliders[i] = col;
        }

        // Both the end of a game and loading the frontend flush the limbo list through OnReset.
        MessageSystem.Receive<Message.Action>(Message.ID.EndGame, OnReset);
        MessageSystem.Receive<Message.Action>(Message.ID.FrontendLoaded, OnReset);
    }

    void OnEnable()
    {
        // Stopping first leaves exactly one queue coroutine and one delay running, even when the
        // object is re-enabled before an earlier delay has finished.
        StopAllCoroutines();
        StartCoroutine(UpdateEnableDisable());

        checkFlocksInLimbo = false;
        StartCoroutine(WaitAndDo(initialDelay, () =>
        {
            checkFlocksInLimbo = true;
        }));
    }

    IEnumerator WaitAndDo(float time, System.Action action)
    {
        yield return new WaitForSeconds(time);
        if (action != null)
        {
            action();
        }
    }

    /// <summary>
    /// Deactivates the root of each limbo flock at once, bypassing the disable queue, and then
    /// empties the list.
    /// </summary>
    void OnReset(Message.ID message, Message.Payload payload)
    {
        flocksToRemoveFromLimbo.Clear();
        for (int i = 0; i < flocksInLimbo.Count; i++)
        {
            FishFlock flock = flocksInLimbo[i];
            if (flock.occlusionRoot != null)
            {
                flock.occlusionRoot.gameObject.SetActive(false);
            }
        }
        flocksInLimbo.Clear();
    }

    void OnDestroy()
    {
        StopAllCoroutines();
        MessageSystem.StopReceiving<Message.Action>(Message.ID.EndGame, OnReset);
        MessageSystem.StopReceiving<Message.Action>(Message.ID.FrontendLoaded, OnReset);
    }

	void Update()
    {
        activeCells.Clear();

        for (int i = 0; i < m_occlusionData.Length; i++)
        {
            bool enable = false;
            bool disable = false;

            // Acting only on a change queues a cell's objects once per transition rather than
            // every frame.
            if (m_occlusionData[i].m_isRendering != m_occlusionData[i].m_shouldRender)
            {
                m_occlusionData[i].m_isRendering = m_occlusionData[i].m_shouldRender;

                disable = !m_occlusionData[i].m_isRendering;
                enable = m_occlusionData[i].m_isRendering;
            }

            if (m_occlusionData[i].m_isRendering)
            {
                activeCells.Add(i);
            }
            
            if (enable)
            {
                EnableObjects(i);
            }

            if (disable)
            {
                DisableObjects(i);
            }
        }

        // A flock leaves limbo when IsAnyFishInsideOrOutsideBounds(bounds, true) is false for
        // every active cell's bounds; with no active cells, every limbo flock leaves at once.
        if (checkFlocksInLimbo)
        {
            flocksToRemoveFromLimbo.Clear();
            for (int i = 0; i < flocksInLimbo.Count; i++)
            {
                FishFlock flock = flocksInLimbo[i];

                bool noFishInActiveCells = true;
                for (int a = 0; a < activeCells.Count; a++)
                {
                    Bounds bounds = m_triggerColliders[activeCells[a]].bounds;
                    if (flock.IsAnyFishInsideOrOutsideBounds(bounds, true))
                    {
                        noFishInActiveCells = false;
                        break;
                    }
                }
                if (noFishInActiveCells)
                {
                    flocksToRemoveFromLimbo.Add(flock);
                }
            }
            for (int i = 0; i < flocksToRemoveFromLimbo.Count; i++)
            {
                FishFlock flock = flocksToRemoveFromLimbo[i];
                // Removal happens after the scan, so the index loop above never skips entries.
                flocksInLimbo.Remove(flock);
                // if the root of the flock is still assigned disable it
                OcclusionRoot root = flock.occlusionRoot;
                if (root != null)
                {
                    m_disableList.Enqueue(root.gameObject);
                }
            }
        }
    }
    
    /// <summary>
    /// Runs once per frame for as long as the component stays active. Objects already active in the
    /// hierarchy are not re-enabled, and destroyed objects compare equal to null and are skipped.
    /// </summary>
    IEnumerator UpdateEnableDisable()
    {
        for (; ; )
        {
            int enableCount = 0;
            // Because of the pre-increment, the loop stops when enableCount reaches 50, so at most
            // 49 objects change per frame; the disable loop below works the same way.
            while (m_enableList.Count > 0 && ++enableCount < sk_numEnablePerFrame)
            {
                GameObject go = m_enableList.Dequeue();
                if (go != null && !go.activeInHierarchy)
                {
                    go.SetActive(true);
                }
            }

            int disableCount = 0;
            while (m_disableList.Count > 0 && ++disableCount < sk_numDisablePerFrame)
            {
                GameObject go = m_disableList.Dequeue();
                if (go != null)
                {
                    go.SetActive(false);
                }
            }


            yield return null;
        }
    }

	/// <summary>
	/// Queues every object of the cell; null and already-active ones are filtered out when
	/// dequeued.
	/// </summary>
	void EnableObjects( int index )
	{
        for (int i = 0; i < m_occlusionData[index].m_objectList.Count; i++)
		{
            GameObject obj = m_occlusionData[index].m_objectList[i].gameObject;
			m_enableList.Enqueue(obj);
		}
	}

	/// <summary>
	/// Objects with no FishFlock on themselves or their children are queued for disabling. A flock
	/// for which IsAnyFishInsideOrOutsideBounds(cell bounds, false) is true goes to limbo once
	/// checkFlocksInLimbo is set; before that, it is queued like any other object.
	/// </summary>
	void DisableObjects( int index )
	{
        BoxCollider box = m_triggerColliders[index];
        for (int i = 0; i < m_occlusionData[index].m_objectList.Count; i++)
		{
            GameObject obj = m_occlusionData[index].m_objectList[i].gameObject;
            if (obj == null)
            {
                continue;
            }
            Bounds bounds = box.bounds;
            FishFlock flock = UnityUtils.GetComponentInSelfAndChildren<FishFlock>(obj);
            if (flock == null)
            {
                m_disableList.Enqueue(obj);
            }
            else if (flock.IsAnyFishInsideOrOutsideBounds(bounds, false))
            {
                if (checkFlocksInLimbo == true)
                    flocksInLimbo.Add(flock);
                else
                    m_disableList.Enqueue(obj);
            }
            else
            {
                m_disableList.Enqueue(obj);
            }
        }
	}


    void OnDrawGizmos()
    {
        // Recomputed here because gizmos are also drawn in the editor, where Awake has not run;
        // the field gets the same value Awake derives.
        float halfX = m_occlusionExtentX / 2f;
        float halfY = m_occlusionExtentY / 2f;
        float halfZ = m_occlusionExtentZ / 2f;

        // Work out the half occlusion size of the total box 
        halfOcclusionSize.x = m_occlusionSize.x * (halfX - 0.5f);
        halfOcclusionSize.y = m_occlusionSize.y * (halfY - 0.5f);
        halfOcclusionSize.z = m_occlusionSize.z * (halfZ - 0.5f);

        // Draw all the occlusion boxes
        for (int i = 0; i < m_occlusionExtentX * m_occlusionExtentY * m_occlusionExtentZ; i++)
        {
            // Active cells are only shown green at runtime, when the occlusion data exists
            if(m_occlusionData != null && m_occlusionData[i].m_shouldRender)
            {
                Gizmos.color = Color.green;
            }
            else
            {
                Gizmos.color = Color.red;
            }

            int x = i % m_occlusionExtentX;
            int y = (i / m_occlusionExtentX) % m_occlusionExtentY;
            int z = i / (m_occlusionExtentX * m_occlusionExtentY);

            // The position of the current object
            Vector3 currentPos = m_occlusionCentrePos + new Vector3(m_occlusionSize.x * x, 
                                                                    m_occlusionSize.y * y, 
                                                                    m_occlusionSize.z * z);
            currentPos = currentPos - halfOcclusionSize;


            // Drawn at the same centres Awake gives the trigger boxes, so the wire cubes match the
            // colliders.
            Gizmos.DrawWireCube(currentPos, m_occlusionSize);

            if (m_highlightedCell == i)
            {
                Gizmos.color = Color.cyan;
                // The sphere's radius is two thirds of the cell width.
                Gizmos.DrawWireSphere(currentPos, m_occlusionSize.x / 1.5f);
            }
        }
    }
}
