/*
 * Swings the first bone of a chain sideways on a sine wave, or holds it at a random attack pose
 * for 0.2 s while isAttacking is set. Start collects the chain, and Update records every bone's
 * world position. LateUpdate then moves the first bone, records the positions again, and works out
 * in m_NewPositions where each bone from the third on would sit to keep its previous distance from
 * its parent.
 */
using UnityEngine;
using System.Collections.Generic;
namespace HSVR
{
	public class SharkTail : MonoBehaviour
	{
		public Transform firstBone;
		public bool isAttacking = false;


		Quaternion firstBoneRefLocalRotation;
		Transform myTransform;
		float perpetualMotionTimer = 0.0f;

        float attackMotionTimer = 0.0f;
        Quaternion attackTailOrientation;

		/// <summary>
		/// Blend weight toward the parent segment's direction in LateUpdate: 0 leaves a bone
		/// pointing at its old position, 1 lines it up straight with the segment before it.
		/// </summary>
		public float rigidity = 0.1f;
		public List<Transform> childTransform = new List<Transform>();
		public float halfAmplitude = 10.0f;
		public float tailSpeed = 5.0f;
		public bool activateKeyboardControls = true;
		List<Vector3> m_PrevPositions = new List<Vector3> ();
		List<Vector3> m_NewPositions = new List<Vector3>  ();
		List<Quaternion> m_startRotations;
		// Use this for initialization
		void Start ()
		{
			myTransform = GetComponent<Transform>();

			Transform nextChild = firstBone;
			childTransform.Add (nextChild);
			// Only child 0 is followed at each level, so side branches are never added to the
			// chain.
			while (nextChild.childCount > 0)
			{
				nextChild = nextChild.GetChild(0);
				childTransform.Add (nextChild);
			}

			m_startRotations = new List<Quaternion>();
			foreach (Transform child in childTransform)
			{
				m_startRotations.Add(child.localRotation);
			}

			firstBoneRefLocalRotation = childTransform[0].localRotation;
            
            SetAttackTailOrientation();
        }

        void SetAttackTailOrientation()
        {
            // The integer overload of Random.Range is used, so each axis gets whole degrees from
            // -100 to 99.
            attackTailOrientation = Quaternion.Euler(Random.Range(-100, 100), Random.Range(-100, 100), Random.Range(-100, 100));
        }

		void TailMove()
		{
			if(isAttacking == false )
            {
                perpetualMotionTimer += GameTime.deltaTime * tailSpeed;

				// Wrapping keeps the sine argument small. With tailSpeed 5 one full swing lasts
				// 2π/5, about 1.26 s, and reaches ±halfAmplitude degrees about the local up axis.
				if (perpetualMotionTimer > 2.0f * Mathf.PI)
				{
					perpetualMotionTimer -= 2.0f * Mathf.PI;
				}
				childTransform[0].localRotation = firstBoneRefLocalRotation *  Quaternion.AngleAxis(Mathf.Sin(perpetualMotionTimer) * halfAmplitude, Vector3.up);
			}
			else if(isAttacking == true)
            {
				attackMotionTimer += GameTime.deltaTime;
				childTransform[0].localRotation = firstBoneRefLocalRotation * attackTailOrientation;

				// After 0.2 s the bone returns to rest, a fresh pose is drawn for the next attack,
				// and isAttacking clears so swinging resumes next frame.
				if(attackMotionTimer >= 0.2f)
                {
					childTransform[0].localRotation = firstBoneRefLocalRotation *  Quaternion.identity;
					SetAttackTailOrientation();
					attackMotionTimer = 0.0f;
					isAttacking = false;
				}
            }
		}

		public void Update()
		{
			m_PrevPositions.Clear();
			m_NewPositions.Clear();
			for (int i = 0; i < childTransform.Count; i++)
			{
				m_PrevPositions.Add(childTransform[i].position);
			}

		}

		public void LateUpdate ()
		{

			TailMove();

			for (int i = 0; i < childTransform.Count; i++)
			{
				m_NewPositions.Add(childTransform[i].position);
			}

			// Only Applying constraints if it is a tail, but not if it is a leg for example
			if (childTransform.Count >= 2 && m_PrevPositions.Count >= 2)
			{
                Vector3 lastUp = childTransform[0].up;
				// Starts at 2 because each step needs the two bones before it, so bones 0 and 1
				// keep their real positions. With rigidity 0.1 the trailing direction turns a
				// tenth of the way toward the parent segment's direction and is renormalized. The
				// bone is then placed distToKeep along that direction from its parent's new
				// position.
				for (int i = 2; i < childTransform.Count; i++)
                {
                    // Compute the distance to keep
                    float distToKeep = Vector3.Distance(m_PrevPositions[i-1], m_PrevPositions[i]);
                    // Change the next positions according to the constraints
                    Vector3 PrevDir = (m_PrevPositions[i] - m_NewPositions[i-1]).normalized;
                    Vector3 NewDir = (m_NewPositions[i-1] - m_NewPositions[i - 2]).normalized;
                    Vector3 AddedDir = NewDir - PrevDir;
                    PrevDir = PrevDir + AddedDir * rigidity;
                    PrevDir.Normalize();
                    m_NewPositions[i] = m_NewPositions[i-1] + PrevDir * distToKeep;

                    // Update the local Rotations
                    Quaternion preferredRotation = m_startRotations[i-1];
					Quaternion newRotation = Quaternion.LookRotation(m_NewPositions[i] - m_NewPositions[i-1], lastUp);
				}
			}
		}
	}
}
