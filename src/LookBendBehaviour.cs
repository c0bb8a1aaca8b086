/*
 * Supplies a bone rotation taken from the layer's rotation list entry, while tracking the shark's
 * rotation and the bone's position between frames. GetRotation samples the current shark rotation
 * and bone position, and PostUpdate stores them as the previous values once the layer has posed
 * all bones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Profiling;

public class LookBendBehaviour : AnimationBehaviour<LookBendBehaviour>
{
    float rigidity = 0.9f;
 
    private const int sk_numBendRotationsToAverage = 20;

    private Transform m_transform;
    private Quaternion m_startRotation;
    private DataRef<Shark> m_shark = new DataRef<Shark>();
    private Vector3 m_previousPosition;
    private Vector3 m_newPosition;
    private Quaternion m_previousSharkRotation = Quaternion.identity;
    private Quaternion m_currentSharkRotation = Quaternion.identity;
    private List<Quaternion> m_previousRotationList = new List<Quaternion>();
    private List<Quaternion> m_currentRotationList = new List<Quaternion>();
    private Queue<Quaternion> m_previousRotationQueue = new Queue<Quaternion>();
    private Queue<Quaternion> m_currentRotationQueue = new Queue<Quaternion>();
    private int m_maxItemsInList = sk_numBendRotationsToAverage;
    private bool m_updateFinRotationstarted = false;
    private Quaternion m_finRotation = Quaternion.identity;
 
    public override void Init(Transform myTransform, Quaternion startRotation, Vector3 rotationAxis, float halfAmplitude, float pendulumSpeed,  float pendulumStartOffset)   
    {
        m_previousRotationList.Add(Quaternion.identity);
        m_currentRotationList.Add(Quaternion.identity);
        m_startRotation = startRotation;
        m_finRotation = startRotation;
        m_transform = myTransform;
        InitPositions();
    }

    private void InitPositions()
    {
        m_previousPosition = m_transform.position;
    }

    public override Quaternion GetRotation(Vector3 rotationAxis, float halfAmplitude, float pendulumSpeed, Vector3 bendRigidity,  Quaternion rotationListItem)
    {
        

        if (m_shark.IsValid)
        {
            m_currentSharkRotation = m_shark.Data.transform.localRotation;

            m_newPosition = m_transform.localPosition;

            // Euler angles lie in [0,360), so a yaw going from 1 to 359 gives a difference of -358
            // rather than 2.
            Vector3 currentRot = m_currentSharkRotation.eulerAngles;
            Vector3 prevRot = m_previousSharkRotation.eulerAngles;

            Vector3 difference = prevRot - currentRot;

            // Each change is scaled per axis, e.g. a yaw difference of 10 with bendRigidity.y 0.5
            // gives 5 degrees; roll turns about Vector3.forward and yaw about the given axis.
            float yawChange = (difference.y) * (bendRigidity.y);
            float rollChange = (difference.z) * (bendRigidity.z);

            Quaternion result = Quaternion.AngleAxis(rollChange, Vector3.forward) * Quaternion.AngleAxis(yawChange, rotationAxis);


        }

        // The returned rotation is the list entry the layer passed in, so this bone repeats a
        // rotation recorded earlier in the chain.
        m_finRotation = rotationListItem;
       
         
        return m_finRotation; 
    }

    public override void PostUpdate()
    {
        // Runs after the whole chain is posed, so the next GetRotation compares against last
        // frame's shark rotation.
        m_previousPosition = m_transform.localPosition;
        if (m_shark.IsValid)
        {
            m_previousSharkRotation = m_shark.Data.transform.localRotation;
        }
    }
}
