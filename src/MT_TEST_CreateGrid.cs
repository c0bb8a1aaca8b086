/*
 * Builds a flat grid mesh in a background job and then animates its vertex heights with cosine
 * waves. Start queues createMesh through MT.JobManager with createEnded as its callback, and
 * createEnded uploads the arrays and calls animateLoop. While runMT is set, animateLoop queues
 * animate as a job whose callback is animateLoop again, so each finished pass uploads the vertices
 * and queues the next one. Otherwise Update runs animate on the main thread every frame.
 */
using System.Diagnostics;
using MT;
using UnityEngine;
using Stopwatch = System.Diagnostics.Stopwatch;
using JobResult = OBTARIX.Multithread.Multithread.JobResult;

public class MT_TEST_CreateGrid : MonoBehaviour
{
    // max resolution of the grid
    const int MaxGridResolution = 250;

    public int gridResolution = 2;
    public float gridSize = 4f;

    private Vector3[] vertices;
    private Vector2[] uvs;
    private int[] indices;

    public Multithread2 mtManager;
    Stopwatch stopWatch = new Stopwatch();

    private MeshFilter meshFilter;
    private float timer;
    private Vector3 positionOffset;
    private bool runMT;
    private bool meshCreated;

    private int ID;
    private static int uID = 0;
	
	private void Start () 
	{
        ID = uID++;

        // (Set background running to make sure it continues while the main window is not on focus.)
        Application.runInBackground = true;
        // (Wait for vsync needs to be 0 in order to accelerate mesh generation later)
        QualitySettings.vSyncCount = 0;
        // (Get reference to the mesh filter on our gameobject)
        meshFilter = GetComponent<MeshFilter>();
        // (Add a new job to our job manager)
        MT.JobManager.AddJob("Create Grid Mesh", createMesh, createEnded);
        // (Get position of the gameobject)
        positionOffset = transform.position;

        UnityEngine.Debug.Log("Started");
    }
    
    private void Update()
    {
        // Until the creation job has ended, the worker still owns the arrays.
        if (!meshCreated)
            return;

        if (Input.GetKeyUp(KeyCode.Space))
        {
            // Switching on starts the job chain with one animateLoop call; switching off ends the
            // chain at the next completion, because animateLoop then stops queuing.
            runMT = !runMT;
            if (runMT)
                animateLoop(0, JobResult.Undefined);
        }

        if (!runMT)
        {
            // Main-thread path: the heights are recomputed here, then animateLoop uploads them and
            // refreshes timer without queuing a job.
            animate();    
            // loop
            animateLoop(0, JobResult.Undefined);
        }
    }

    //Runs on a thread (not unity thread)
    private void createMesh()
    {
        // Keeps the mesh at no more than 251 × 251 = 63001 vertices, below the 65536 that a 16-bit
        // index can address; 0 or negative values become 1.
        gridResolution = Mathf.Clamp(gridResolution, 1, MaxGridResolution);

        int numberOfVerticesPerLine = gridResolution + 1;

        vertices = new Vector3[numberOfVerticesPerLine * numberOfVerticesPerLine];
        uvs = new Vector2[vertices.Length];

        indices = new int[gridResolution * gridResolution * 6];

        UnityEngine.Debug.Log("Starting grid generation: " + vertices.Length + " vertices, " + indices.Length + " indices");

        float verticeDistance = gridSize / gridResolution;
        // With the defaults (resolution 2, size 4), verticeDistance is 2 and startX is -2 × 4 ×
        // 0.5 = -4, so each axis gets -4, -2 and 0.
        float startX = -verticeDistance * gridSize * 0.5f;

        float x;
        float z = x = startX;

        int vertice = 0;
        for (int line = 0; line < numberOfVerticesPerLine; line++)
        {
            // The vertex index is line × numberOfVerticesPerLine + iteration: x steps once per
            // line, while z steps once per iteration and restarts at startX on each line.
            z = startX;
            for (int iteration = 0; iteration < numberOfVerticesPerLine; iteration++)
            {
                vertices[vertice] = new Vector3(x, 0f, z);
                uvs[vertice] = new Vector2(x / gridResolution, z / gridResolution);
                z += verticeDistance;
                vertice++;
            }
            x += verticeDistance;
        }

        int index = 0;
        for (int yIt = 0; yIt < gridResolution; yIt++)
        {
            int top = yIt * numberOfVerticesPerLine;

            for (int xIt = 0; xIt < gridResolution; xIt++)
            {
                // Each cell gets six indices, forming two triangles. With resolution 2 (3 vertices
                // per line), cell 0 yields triangles 0,1,3 and 1,4,3: pivot+1 is the next z, and
                // pivot+3 is the next x.
                int pivot = top + xIt;
                indices[index++] = pivot + 0;
                indices[index++] = pivot + 1;
                indices[index++] = pivot + numberOfVerticesPerLine;
                indices[index++] = pivot + 1;
                indices[index++] = pivot + numberOfVerticesPerLine + 1;
                indices[index++] = pivot + numberOfVerticesPerLine;
            }
        }
    }

    //Happening in Unity thread
    private void createEnded(int jobID, JobResult result)
    {
        // A failed job leaves meshCreated false, so Update keeps returning early and no animation
        // starts.
        if (result == JobResult.Failure)
        {
            UnityEngine.Debug.Log("Create failed");
            return;
        }

        // Vertices are assigned before SetIndices so that the indices refer to vertices already in
        // the mesh.
        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.SetIndices(indices, MeshTopology.Triangles, 0);
        meshCreated = true;

        UnityEngine.Debug.Log("Mesh created");
        animateLoop(0, JobResult.Undefined);
    }

    private void animateLoop(int jobID, JobResult result)
    {
        meshFilter.mesh.vertices = vertices;

        // Sampled here on the main thread; animate reads this stored value, so one pass uses the
        // same time for every vertex.
        timer = UnityEngine.Time.time;

        if (runMT)
            JobManager.AddJob("Animate Grid Mesh", animate, animateLoop);
    }

    //Runs on a thread (not Unity thread)
    private void animate()
    {
        for (int vertice = 0; vertice < vertices.Length; vertice++)
        {
            // positionOffset is the transform position taken in Start, so grids placed elsewhere
            // show a different phase. y is overwritten rather than added to, and stays within
            // ±2.75 (2 + 0.5 + 0.25).
            Vector3 position = vertices[vertice] + positionOffset;
            vertices[vertice].y = 2f * Mathf.Cos(timer + position.x * 0.1f)
                + 0.5f * Mathf.Cos(timer + position.x * 0.5f + position.z * 0.25f)
				+ 0.25f*Mathf.Cos(timer*4f+position.z);
         }
    }
}
