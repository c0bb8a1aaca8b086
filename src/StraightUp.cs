/*
 * Levels the fish by slerping toward a rotation that keeps only the current yaw, with pitch and
 * roll set to zero.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Direction)]
public class StraightUp : FishBehaviour<StraightUp>
{
    #region Data
    #endregion Data

    #region Creation

    #endregion Creation

    #region Methods

    public override void Update(float dt)
    {
        var rotation = transform.rotation;
        
        var angles = rotation.eulerAngles;
        var targetRot = Quaternion.Euler(0f, angles.y, 0f);

        rotation = Quaternion.Slerp(rotation, targetRot, m_turnSpeed * dt);
        transform.rotation = rotation;
    }

    #endregion Methods
}
