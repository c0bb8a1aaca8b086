/*
 * Turns a bone toward nearby fish ahead of it. Once the shark data is valid, HandleFacing runs on
 * the owning MonoBehaviour, picking a random qualifying fish from CollectFish and turning the
 * direction to it into a target rotation limited to the non-zero components of the rotation axis,
 * then waiting ten frames; with no fish it resets the target to identity and waits one frame. A
 * second coroutine eases the interest rotation toward that target each frame, and GetRotation
 * returns 30% of it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EatAnimationBehaviour : AnimationBehaviour<EatAnimationBehaviour>
{
    private const float sk_faceSpeed = 10.0f;
    private const float sk_interestRadius = 20.0f;

    private Quaternion m_startRotation;
    private Transform m_transform;
    private DataRef<Shark> m_shark = new DataRef<Shark>();
    private Vector3 m_rotationAxis;
    private bool m_handleFacingStarted = false;
    private Quaternion m_interestRotation = Quaternion.identity;
    private Quaternion m_interestTargetRotation = Quaternion.identity;

    public override void Init(Transform boneTransform, Quaternion startRotation, Vector3 rotationAxis, float halfAmplitude, float pendulumSpeed, float pendulumStartOffset)
    {
        m_startRotation = startRotation;
        m_transform = boneTransform;
        m_rotationAxis = rotationAxis;
        // If the shark data is not ready yet, GetRotation retries on each call; the flag keeps the
        // coroutines from starting more than once per instance.
        if (m_shark.IsValid)
        {
            StartCoroutine(HandleFacing());

			m_handleFacingStarted = true;
        }
    }

    public override Quaternion GetRotation(Vector3 rotationAxis, float halfAmplitude, float pendulumSpeed, Vector3 bendRigidity, Quaternion rotationListItem)
    {
        if (!m_handleFacingStarted)
        {
            if (m_shark.IsValid)
            {
                StartCoroutine(HandleFacing());

                m_handleFacingStarted = true;

            }
            // Identity leaves the bone at the pose composed from its other behaviours until facing
            // begins.
            return (Quaternion.identity);
        }

        Quaternion final = Quaternion.Slerp(Quaternion.identity, m_interestRotation, 0.3f);
        return (final);
    }

    IEnumerator HandleInterestRotation()
    {
        while (true)
        {
            // Each frame closes deltaTime*10 of the remaining angle, e.g. a 0.02 s frame moves 20%
            // of the way; frames over 0.1 s reach the target at once, as Slerp clamps t to 1.
            m_interestRotation = Quaternion.Slerp(m_interestRotation, m_interestTargetRotation, GameTime.deltaTime * sk_faceSpeed);
           

            yield return null;
        }

    }

    IEnumerator HandleFacing()
    {
        StartCoroutine(HandleInterestRotation());
        while (true)
        {
            List<FishLogic> fish = CollectFish();

            int sleepCount = 1;
            if (fish.Count > 0)
            {
                int randomFish = Random.Range(0, fish.Count);
                Vector3 direction = fish[randomFish].Transform.position - m_shark.Data.CurrentPosition;
                // The direction runs from the shark's position to the fish and is expressed in the
                // bone's local space.
                direction = m_transform.InverseTransformDirection(direction);

                Quaternion lookat = Quaternion.LookRotation(direction, m_rotationAxis);
                Vector3 euler = lookat.eulerAngles;
                // Euler components whose matching rotation-axis component is exactly zero are
                // dropped, e.g. an axis of (0,1,0) keeps only yaw.
                if (m_rotationAxis.x == 0.0f)
                {
                    euler.x = 0.0f;
                }
                if (m_rotationAxis.y == 0.0f)
                {
                    euler.y = 0.0f;
                }
                 if (m_rotationAxis.z == 0.0f)
                {
                    euler.z = 0.0f;
                }

                m_interestTargetRotation = Quaternion.Euler(euler);
                sleepCount = 10;
            }
            else
            {
                m_interestTargetRotation = Quaternion.identity;
            }

            for (int i = 0; i < sleepCount; i++)
            {
                yield return null;
            }
        }
    }


    List<FishLogic> CollectFish()
    {
        List<FishFlock> flocks = FishManager.Instance.FishFlock;

        // Distances are compared squared, so the 20 unit radius becomes 400.
        float radiusSq = sk_interestRadius * sk_interestRadius;

        List<FishFlock> flocksInRange = new List<FishFlock>();
        for (int f = 0; f < flocks.Count; f++)
        {
            Vector3 toFlock = flocks[f].Position - m_shark.Data.CurrentPosition;
            bool inRange = toFlock.sqrMagnitude <= radiusSq;
            if (inRange)
            {
                flocksInRange.Add(flocks[f]);
            }
        }

        List<FishLogic> fishInRange = new List<FishLogic>();
        for (int f = 0; f < flocksInRange.Count; f++)
        {
            List<FishLogic> fish = flocksInRange[f].Fish;
            for (int i = 0; i < fish.Count; i++)
            {
                Vector3 toFish = fish[i].Transform.position - m_shark.Data.CurrentPosition;
                bool inRange = toFish.sqrMagnitude <= radiusSq;

                bool inFront = false;
                if (inRange)
                {
                    // Only fish with positive local z relative to the bone are kept; flocks are
                    // first filtered by their Position, so a close fish in a flock outside the
                    // radius is never considered.
                    Vector3 toFishLocal = m_transform.InverseTransformDirection(toFish);
                    inFront = toFishLocal.z > 0.0f;
                }

                if (inFront)
                {
                    fishInRange.Add(fish[i]);
                }
            }
        }

        return (fishInRange);
    }

}
