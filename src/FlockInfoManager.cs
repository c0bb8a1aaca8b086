/*
 * Picks one fish flock near the camera every few frames to outline, and over flocks the shark
 * cannot eat it places a pooled FlockInfoDisplay marker. LateUpdate works only between the
 * StartGame and EndGame messages while the shark reference is valid. Each pass first removes
 * markers that are too close or have left range or view. It then scans the live flocks, picks the
 * nearest qualifying one, moves the outline from the previous flock to it and spawns a marker if
 * one is needed. Distances are held squared after Awake, and the shared m_averageFlockPos field
 * carries each flock's position from GetAverageFlockPosition to whichever method called it.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlockInfoManager : MonoBehaviour
{
    [Tooltip("The Prefab to be instantiated.")]
    [SerializeField]
    GameObject m_prefab;

    [SerializeField]
    [Tooltip("The Size icons to display for what size the shark needs to be")]
    Sprite[]    m_sizeIcons;

    [SerializeField]
    [Tooltip("The Distance that the shark will check to see if the Flock info should be displayed.")]
    float m_checkDistance;

    [Tooltip("The Far Distance for the Outline check.")]
    [SerializeField]
    float       m_outlineFarCheck;

    [Tooltip("The FOV Offset which indicates if a player is looking at the flock or not.")]
    [SerializeField]
    float       m_fovOffset;

    [SerializeField]
    [Tooltip("The FOV Offset to check the outline against.")]
    float       m_outlineFOV;

    [SerializeField]
    [Tooltip("The amount of frames to wait before updating again.")]
    int m_framesToSkip;


    /// <summary>
    /// Squared in Awake. Markers nearer the camera than this are removed, and flocks inside it only
    /// become the outline target when they are first in the candidate list.
    /// </summary>
    [SerializeField]
    float       m_closestInfoDistance   = 40.0f;

    [SerializeField]
    float       m_outlineTargetWidth    = 0.005f;
    [SerializeField]
    float       m_outlineTransitionIn   = 0.25f;
    [SerializeField]
    float       m_outlineTransitionOut  = 0.25f;

    [SerializeField]
    float       m_outlineActiveTime;

    [SerializeField]
    Color       m_outlineEdibleColour;

    [SerializeField]
    Color       m_outlineInedibleColour;


    DataRef<Shark>                      m_shark = new DataRef<Shark>();

    List<SpawnedObject>                 m_spawnedObjects = new List<SpawnedObject>();
    List<FishFlock>                     m_outlinesToShow = new List<FishFlock>();
    Transform                           m_cameraTransform;

    /// <summary>
    /// The flock whose outline is currently on, or null when none is.
    /// </summary>
    FishFlock                           m_previousOutlineFlock;

    bool m_gameStarted;

    int         m_frameSkipped;

    /// <summary>
    /// Scratch result of GetAverageFlockPosition. When a flock has no average position, it keeps
    /// the position of the flock read before it.
    /// </summary>
    Vector3     m_averageFlockPos;


    void Awake()
    {
        // The camera transform is read only here, so every later range and view test uses this one
        // transform.
        m_cameraTransform = GameSingleton<CameraManager>.Instance.GetCurrentCameraTransform();

        // Closest sqr dist
        m_closestInfoDistance *= m_closestInfoDistance;

        // Squaring once here lets the later checks compare against sqrMagnitude without square
        // roots; for example, the default 40 becomes 1600.
        m_checkDistance *= m_checkDistance;

        m_outlineFarCheck *= m_outlineFarCheck;

        // These subscriptions are removed again in OnDestroy.
        MessageSystem.Receive(Message.ID.StartGame, OnStartGame);
        MessageSystem.Receive(Message.ID.EndGame, OnEndGame);
    }

    void OnDestroy()
    {
        MessageSystem.StopReceiving(Message.ID.StartGame, OnStartGame);
        MessageSystem.StopReceiving(Message.ID.EndGame, OnEndGame);
    }

    void LateUpdate()
    {
        if(m_gameStarted && m_shark.IsValid)
        {
            // With m_framesToSkip at 2 the counter runs 0, 1, 2, 3, so the check runs on every
            // fourth frame, that is every m_framesToSkip + 2 frames.
            if(m_frameSkipped > m_framesToSkip)
            {
                // Removal runs before the scan, so a flock whose marker was just removed has
                // DisplayingFlockInfo cleared and can get a fresh marker in the same pass.
                TurnOffObjects();
                CheckForClosestFlockInFOV();
                m_frameSkipped = 0;
            }
            else
            {
                m_frameSkipped++;
            }
        }
    }

    void TurnOffObjects()
    {
        // Check if any are in current distance, if not plus fov check, turn them off
        if(m_spawnedObjects.Count > 0)
        {
            // The loop runs backwards so that RemoveAt inside DestroyFlockInfo does not shift
            // entries still to be visited.
            for(int i = m_spawnedObjects.Count - 1; i >= 0; --i)
            {
                // This is the squared distance from the marker to the camera, not from the flock.
                float distance = (m_spawnedObjects[i].Transform.position - m_cameraTransform.position).sqrMagnitude;
                bool turnOff = false;

                if(distance < m_closestInfoDistance)
                {
                    turnOff = true;
                }
                else
                {
                    // Check fov dot product
                    GetAverageFlockPosition(m_spawnedObjects[i].Flock);

                    // The flock's squared distance to the camera is tested against the marker's
                    // squared distance, and the view dot product against m_fovOffset; failing
                    // either removes the marker.
                    if(!CheckInRangeAndFOV(m_averageFlockPos, distance, m_fovOffset))
                    {
                        turnOff = true;
                    }
                }

                if(turnOff)
                {
                    DestroyFlockInfo(i);
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds the candidate list, chooses one flock to outline, hands the outline over from the
    /// previous flock and spawns a marker for an inedible target.
    /// </summary>
    void CheckForClosestFlockInFOV()
    {
        if(m_shark.IsValid)
        {
            m_outlinesToShow.Clear();

            List<FishFlock> fishFlocks = GameSingleton<FishManager>.Instance.FishFlock;
            for(int i = 0; i < fishFlocks.Count; ++i)
            {
                // Only flocks whose FishCounter is above zero are considered.
                if(fishFlocks[i].FishCounter > 0.0f)
                {
                    GetAverageFlockPosition(fishFlocks[i]);

                    // Edible flocks and flocks that would attack the shark's type go through the
                    // same range and view test; a flock that is neither is skipped.
                    if(fishFlocks[i].CanBeEaten(m_shark.Data))
                    {
                        // Check against outline to be displayed
                        if(CheckInRangeAndFOV(m_averageFlockPos, m_outlineFarCheck, m_outlineFOV))
                        {
                            m_outlinesToShow.Add(fishFlocks[i]);
                        }
                    }
                    else if(fishFlocks[i].ShouldAttack((int)m_shark.Data.Type))
                    {
                        if(CheckInRangeAndFOV(m_averageFlockPos, m_outlineFarCheck, m_outlineFOV))
                        {
                            m_outlinesToShow.Add(fishFlocks[i]);
                        }
                    }
                }
            }

            // Index 0 is the default, and its distance seeds the search even when it lies inside
            // m_closestInfoDistance. A later entry wins only if it is nearer and outside that
            // radius: with squared distances 3000, 2000, 1000 and a limit of 1600, index 1 wins.
            float       distance        = 0.0f;
            int         closestIndex    = 0;
            if(m_outlinesToShow.Count > 0)
            {
                // A single candidate skips the search and stays at index 0.
                if(m_outlinesToShow.Count > 1)
                {
                    for(int i = 0; i < m_outlinesToShow.Count; ++i)
                    {
                        GetAverageFlockPosition(m_outlinesToShow[i]);

                        float sqrDist = (m_averageFlockPos - m_cameraTransform.position).sqrMagnitude;
                        if(i == 0)
                        {
                            distance = sqrDist;
                        }
                        else if(sqrDist < distance && sqrDist > m_closestInfoDistance)
                        {
                            distance        = sqrDist;
                            closestIndex    = i;
                        }
                    }
                }

                // Set Outline params
                FishFlock flockToOutline = m_outlinesToShow[closestIndex];

                // if last flock is not current flock, turn off
                if(m_previousOutlineFlock == null || flockToOutline != m_previousOutlineFlock)
                {
                    // A target without an OutlineMesh changes nothing, so the previous outline
                    // stays on and m_previousOutlineFlock keeps its value.
                    if(flockToOutline.OutlineMesh != null)
                    {
                        if(m_previousOutlineFlock != null)
                        {
                            // The old outline fades out before the new one is configured.
                            m_previousOutlineFlock.OutlineController.SwitchState(FlockOutlineController.TransitionState.TransOut);
                        }

                        // Switch to current flock
                        flockToOutline.OutlineController.SetOutlineValues(m_outlineTargetWidth, 
                                                                          m_outlineTransitionIn, 
                                                                          m_outlineTransitionOut, 
                                                                          m_outlineActiveTime,
                                                                          m_outlineEdibleColour,
                                                                          m_outlineInedibleColour);
                        // Tells the controller whether the flock is edible, alongside the edible
                        // and inedible colours just passed.
                        flockToOutline.OutlineController.SetCanEat(flockToOutline.CanBeEaten(m_shark.Data));
                        flockToOutline.OutlineController.SwitchState(FlockOutlineController.TransitionState.TransIn);

                        m_previousOutlineFlock = flockToOutline;
                    }
                }
            }
            else if(m_previousOutlineFlock != null)
            {
                // Emptied list, place last outline out
                m_previousOutlineFlock.OutlineController.SwitchState(FlockOutlineController.TransitionState.TransOut);
                // No candidates this pass, so nothing stays outlined.
                m_previousOutlineFlock = null;
            }

            // Spawn Object
            if(m_previousOutlineFlock != null && !m_previousOutlineFlock.CanBeEaten(m_shark.Data) && !m_previousOutlineFlock.DisplayingFlockInfo)
            {
                // Markers appear only over the outlined flock when it is inedible and not already
                // marked. SpawnFlockInfo sets the flag and DestroyFlockInfo clears it, which keeps
                // one marker per flock.
                SpawnFlockInfo(m_previousOutlineFlock);
            }
        }
    }

    /// <summary>
    /// Takes a marker from the pool, records it with its flock and initialises it over that flock.
    /// </summary>
    void SpawnFlockInfo(FishFlock flock)
    {
        if(flock != null)
        {
            // The flag is set before the component check, so it stays set even when no marker is
            // added.
            flock.DisplayingFlockInfo = true;

            GameObject                  infoObject          = ObjectPool.Instantiate(m_prefab);
            FlockInfoDisplay            flockInfoDisplay    = infoObject.GetComponent<FlockInfoDisplay>();
            if(flockInfoDisplay != null)
            {
                // The icon index is EatLevel - 3: EatLevel 5 picks m_sizeIcons[2] when the array
                // has at least three entries; otherwise null is passed and the prefab's sprite is
                // kept.
                SpawnedObject           spawnObject         = new SpawnedObject(infoObject, flockInfoDisplay, flock);

                // init with array of sprites
                flockInfoDisplay.Initialize(flock, m_sizeIcons.Length > flock.EatLevel - 3 ? m_sizeIcons[flock.EatLevel - 3] : null);

                // Add to list
                m_spawnedObjects.Add(spawnObject);
            }
        }
    }

    /// <summary>
    /// Clears the flock's flag, returns the marker to the pool and drops the entry; index must be
    /// within m_spawnedObjects.
    /// </summary>
    void DestroyFlockInfo(int index)
    {
        m_spawnedObjects[index].Flock.DisplayingFlockInfo = false;

        // Clear methods esp for coroutines in display flock info
        m_spawnedObjects[index].Controller.DestroyObject();

        m_spawnedObjects.RemoveAt(index);
    }

    /// <summary>
    /// Writes into m_averageFlockPos instead of returning a value, and leaves it unchanged when the
    /// flock has no average position.
    /// </summary>
    void GetAverageFlockPosition(FishFlock flock)
    {
        if(flock.flockAvgPos.HasValue)
        {
            m_averageFlockPos = flock.flockAvgPos.Value;
        }
    }

    /// <summary>
    /// True when the squared distance to position is under sqrDistance and the cosine of the angle
    /// between camera forward and the direction to position exceeds fov. A fov of 0.5 admits points
    /// within 60 degrees of forward.
    /// </summary>
    bool CheckInRangeAndFOV(Vector3 position, float sqrDistance, float fov)
    {
        Vector3 flockToCameraDir = (position - m_cameraTransform.position);
        if(flockToCameraDir.sqrMagnitude < sqrDistance)
        {
            // Check FOV
            float dotProd = Vector3.Dot(m_cameraTransform.forward.normalized, flockToCameraDir.normalized);
            if(dotProd > fov)
            {
                return true;
            }
        }

        return false;
    }

    void OnStartGame(Message.ID message, Message.Payload payload)
    {
        m_gameStarted = true;
        // Setting the counter past the limit makes the first LateUpdate after the start run a full
        // check at once.
        m_frameSkipped = m_framesToSkip + 1;
    }

    void OnEndGame(Message.ID message, Message.Payload payload)
    {
        m_gameStarted = false;
        List<FishFlock> fishFlocks = GameSingleton<FishManager>.Instance.FishFlock;
        for(int i = 0; i < fishFlocks.Count; ++i)
        {
            // At game end every outline mesh is hidden directly, and every marker is then returned
            // to the pool.
            if(fishFlocks[i].OutlineMesh != null)
            {
                fishFlocks[i].OutlineMesh.gameObject.SetActive(false);
            }
        }

        // The loop runs backwards for the same reason as in TurnOffObjects.
        for(int i = m_spawnedObjects.Count - 1; i >= 0; --i)
        {
            DestroyFlockInfo(i);
        }
    }

    /// <summary>
    /// Editor view of every flock's average position: green when the shark can eat the flock, red
    /// when it cannot.
    /// </summary>
    void OnDrawGizmos()
    {
        if(GameSingleton<FishManager>.Instance != null && GameSingleton<FishManager>.Instance.FishFlock != null)
        {
            if(m_shark.IsValid)
            {
                List<FishFlock> fishFlocks = GameSingleton<FishManager>.Instance.FishFlock;
                foreach(FishFlock flock in fishFlocks)
                {
                    GetAverageFlockPosition(flock);

                    if(flock.CanBeEaten(m_shark.Data))
                    {
                        Gizmos.color = Color.green;
                        Gizmos.DrawSphere(m_averageFlockPos, 1.0f);
                    }
                    else
                    {
                        Gizmos.color = Color.red;
                        Gizmos.DrawSphere(m_averageFlockPos, 1.0f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Links a marker's object, transform and display to its flock, so removal can clear that
    /// flock's DisplayingFlockInfo.
    /// </summary>
    class SpawnedObject
    {
        GameObject         m_gameObject;
        Transform          m_transform;
        FlockInfoDisplay   m_controller;
        FishFlock          m_flock;

        public SpawnedObject(GameObject go, FlockInfoDisplay controller, FishFlock flock)
        {
            m_gameObject        = go;
            m_transform         = go.transform;
            m_controller        = controller;
            m_flock             = flock;
        }

        public GameObject GameObject
        {
            get
            {
                return m_gameObject;
            }
        }

        public Transform Transform
        {
            get
            {
                return m_transform;
            }
        }

        public FlockInfoDisplay Controller
        {
            get
            {
                return m_controller;
            }
        }

        public FishFlock Flock
        {
            get
            {
                return m_flock;
            }
        }
    }
}
