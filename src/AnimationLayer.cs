/*
 * Poses a chain of bone transforms each frame from pluggable rotation behaviours. Start gives each
 * assigned bone its own instance of every behaviour named in the inspector, created through the
 * IAnimationBehaviour registry and initialised with the bone's rest rotation and the shared
 * pendulum settings. LateUpdate sets each bone to its rest rotation composed with all its
 * behaviours' rotations, feeding a short list of recent rotations back in, then calls PostUpdate
 * on every behaviour.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationLayer : MonoBehaviour
{
    [SerializeField]
    private float m_pendulumSpeed = 10.0f;
    [SerializeField]
    private Transform[] m_animationBoneTransforms = null;
    [SerializeField]
    private float m_halfAmplitude = 0.0f;
    [SerializeField]
    private float m_pendulumStartOffset = 0.0f;
    [SerializeField]
    private Vector3 m_rotationAxis = Vector3.zero;
    [SerializeField]
    private Vector3 m_bendRigidity = Vector3.zero;
    [SerializeField]
    private int m_rotationListMaxFrames = 0;
    /// <summary>
    /// Names are matched against the short class names registered by AnimationBehaviour&lt;T&gt;,
    /// e.g. "SwimBehaviour"; both arrays must be assigned, since Start loops over them directly.
    /// </summary>
    [SerializeField, Tooltip("Behaviours the tail will have when swimming")]
    private AnimSpec[] m_animationBehaviours = null;
    [System.Serializable]
    private class AnimSpec
    {
        [SerializeField]
        private string m_type = string.Empty;

        public string Type                  { get { return m_type; } }
    }

    private class Bone
    {
        public Transform            Transform       { get; set; }
        public Quaternion           StartRotation   { get; set; }
        public List<IAnimationBehaviour>   Behaviours           { get; set; }
    }

    private List<IAnimationBehaviour> m_behaviours = new List<IAnimationBehaviour>();
    /// <summary>
    /// Holds one entry per bone after Start; LateUpdate appends and drops the oldest, so it works
    /// as a delay line between bones.
    /// </summary>
    private List<Quaternion> m_rotationList = new List<Quaternion>();

    private Bone[] m_bones = null;
    private Quaternion m_startRotation = Quaternion.identity;

    private void Start()
    {
        m_startRotation = transform.rotation;

        m_bones = new Bone[m_animationBoneTransforms.Length];
        for (int i = 0; i < m_bones.Length; i++)
        {
            m_bones[i] = new Bone();
            m_bones[i].Transform = m_animationBoneTransforms[i];
            m_bones[i].Behaviours = new List<IAnimationBehaviour>();

            foreach (AnimSpec anim in m_animationBehaviours)
            {
                IAnimationBehaviour behaviour = IAnimationBehaviour.Create(anim.Type);
                if (behaviour == null)
                {
                    UnityEngine.Debug.LogError("Unable to create anim behaviour " + anim.Type);
                }
                else
                {
                    // Base is set before Init because behaviours such as EatAnimationBehaviour
                    // start coroutines on it from Init.
                    behaviour.Base = this;
                    behaviour.Init(m_bones[i].Transform, m_bones[i].Transform.localRotation, m_rotationAxis, m_halfAmplitude, m_pendulumSpeed, m_pendulumStartOffset);
                    m_bones[i].Behaviours.Add(behaviour);
                }
            }

            m_bones[i].StartRotation = m_bones[i].Transform.localRotation;

            m_rotationList.Add(Quaternion.identity);

        }
    }


    private void LateUpdate()
    {
        // Bones are walked in array order while index counts down, so bone 0 reads the list's last
        // slot.
        int index = m_bones.Length - 1;
        bool addItem = true;
        foreach (Bone bone in m_bones)
        {

            Quaternion finalRotation = (bone.StartRotation);

            bool cont = true;
            foreach (IAnimationBehaviour behaviour in bone.Behaviours)
            {
                // GetRotation is called again for the list entry, so behaviours that advance state
                // per call, like SwimBehaviour's timer, step twice per frame.
                finalRotation *= behaviour.GetRotation(m_rotationAxis, m_halfAmplitude, m_pendulumSpeed, m_bendRigidity, m_rotationList[index]);
                if (addItem && cont)
                {
                    // With 3 bones of one behaviour each and list [I,I,I]: bone 0 reads slot 2,
                    // appends r0, trimming gives [I,I,r0]; bone 1 reads slot 1, giving [I,r0,r1];
                    // bone 2 reads slot 0, giving [r0,r1,r2].
                    m_rotationList.Add(behaviour.GetRotation(m_rotationAxis, m_halfAmplitude, m_pendulumSpeed, m_bendRigidity, m_rotationList[index]));
                    if (m_rotationList.Count > m_bones.Length)
                    {
                        m_rotationList.RemoveAt(0);
                    }
                }
            }

            bone.Transform.localRotation = finalRotation;

            index--;
        }

        foreach (Bone bone in m_bones)
        {
            foreach (IAnimationBehaviour behaviour in bone.Behaviours)
            {
                behaviour.PostUpdate();
            }
        }

    }
}
