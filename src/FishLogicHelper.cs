/*
 * Builds one FishLogic for each child of the flock's transform and wires it into the physics and
 * the shared references. When the flock has a LoopPath, the children are moved under a "Fish"
 * object beside the flock, which is found or created under the flock's parent. Each child gets a
 * disabled SphereCollider with the terrain trigger radius, a gravity-free kinematic Rigidbody, and
 * a FishCollisionDetector pointing at its logic. All the fish share one Fish data component from
 * the prefab, one shark DataRef and one camera DataRef. Enable, disable and reset calls on the
 * helper are passed on to every fish.
 */
using UnityEngine;
using System.Collections.Generic;

//helper class
//instantiates the fish logic clases, the fish clases, and anything else required
//(along with creation of initial game objects)
//also allows the FishFlock to access common funkyness
public class FishLogicHelper
{
    private FishFlock m_flock;
    private GameObject m_logicPrefab;
    //=============================================
    //Properties
    public List<FishLogic> fishLogicList { get; private set; }
    public Fish cachedFish { get; private set; }
    public DataRef<CameraFollow> Camera { get; set; }
    public DataRef<Shark> Shark { get; set; }
    //=============================================
    //ctor
    public FishLogicHelper( FishFlock flock, GameObject logicPrefab, float terrainTriggerRadius )
    {
        m_flock = flock;
        m_logicPrefab = logicPrefab;
        fishLogicList = new List<FishLogic>();

        if (m_logicPrefab != null)
        {
            // Every fish created below shares the prefab's Fish, and its Values are filled from
            // all the ValueCarriers under the prefab.
            cachedFish = m_logicPrefab.GetComponent<Fish>();
            cachedFish.Values = m_logicPrefab.GetComponentsInChildren<ValueCarrier>();
        }

        LoopPath loop = m_flock.GetComponent<LoopPath>();
        bool hasLoop = loop != null;

        GameObject fishRoot;
        bool reparent = false;
        if (hasLoop)
        {
            Transform t = m_flock.transform.parent.FindChild("Fish");
            if (t != null)
            {
                fishRoot = t.gameObject;
            }
            else
            {
                fishRoot = new GameObject("Fish");
                fishRoot.transform.SetParent(m_flock.transform.parent);
                fishRoot.transform.localPosition = Vector3.zero;
            }
            reparent = true;
        }
        else
        {
            fishRoot = m_flock.gameObject;
        }

        Camera = new DataRef<CameraFollow>();
        this.Shark = new DataRef<Shark>();

        // The child count is read once because reparenting takes children away from the flock.
        // When reparenting, index 0 is always the next child still under the flock; otherwise
        // children are taken by index j. With three children, reparenting moves the child at index
        // 0 three times.
        for( int childCount = m_flock.transform.childCount, j = 0; j < childCount; ++j )
        {
            Transform child = m_flock.transform.GetChild(0);

            if( reparent )
                child.SetParent( fishRoot.transform, true );
            else
                child = m_flock.transform.GetChild(j);

            // The collider and rigidbody start switched off. FishLogic.SetState turns them on
            // while the fish is fleeing or attacking.
            SphereCollider sphereCollider = child.gameObject.AddComponent<SphereCollider>();
            sphereCollider.radius = terrainTriggerRadius;
            sphereCollider.enabled = false;
            Rigidbody body = child.gameObject.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.isKinematic = true;
            body.detectCollisions = false;
            FishCollisionDetector detector = child.gameObject.AddComponent<FishCollisionDetector>();

            FishLogic fish = new FishLogic(cachedFish, m_flock, sphereCollider, body);
            // RootTransform must be set before Init, which reads it for the starting pose.
            fish.RootTransform = child;
            fish.SharkDataRef = Shark;
            fish.CameraDataRef = Camera;
            fish.Context = child.gameObject;
            fish.Init();

            Animation animation = child.gameObject.GetComponentInSelfAndChildren<Animation>();
            Animator animator = child.gameObject.GetComponentInSelfAndChildren<Animator>();
            fish.ConfigureAnims(animation, animator);

            fishLogicList.Add( fish );
            // Counted here and decremented when the fish is eaten.
            m_flock.FishCounter++;

            detector.SetLogic(fish);
        }
    }
    //=============================================
    //Methods
    public void OnFishFlockEnable( bool enable )
    {
        if( fishLogicList != null )
        {
            for( int i = 0; i < fishLogicList.Count; ++i )
            {
                if( enable ) fishLogicList[i].OnEnable();
                else fishLogicList[i].OnDisable();
            }
        }
    }

    public void ResetFish()
    {
        for (int i = 0; i < fishLogicList.Count; i++)
        {
            var fish = fishLogicList[i];
            fish.Reset();
        }
    }

    /// <summary>
    /// With inside set to true this asks whether any fish is inside testBounds; with false, whether
    /// any fish is outside. The first matching fish returns true, while a fish with no root
    /// transform ends the search with false.
    /// </summary>
    public bool IsAnyFishInsideOrOutsideBounds( Bounds testBounds, bool inside )
    {
        if( fishLogicList != null)
        {
            for( int i = 0; i < fishLogicList.Count; ++i )
            {
                var fish = fishLogicList[i];
                bool? inBounds = fish.IsInsideBounds( testBounds );

                if (inBounds == null)
                {
                    return false;
                }
                else if (inBounds.Value == inside)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
