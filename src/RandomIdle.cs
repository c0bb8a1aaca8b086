/*
 * Keeps the fish turning through random headings via the base class's standard rotation update,
 * and limits each new heading's pitch to ±10 degrees.
 */
using UnityEngine;

[FishBehaviour(IFishBehaviour.BehaviourType.Direction)]
public class RandomIdle : FishBehaviour<RandomIdle>
{
	#region Data

	#endregion Data

	#region Creation

	#endregion Creation

	#region Methods

	private float maxAngle = 10.0f;
	private float minAngle = -10.0f;

	public override void Update(float dt)
	{
		UpdateStandardRotation(dt);
	}

	// Generate a direction which doesn't point up more than theta
	protected override Quaternion CalculateDirection()
	{
		Quaternion targetRot;
		float pitch;

		do
		{

			targetRot = transform.rotation * CalculateRandomDirection(true, true, false);
			// DeltaAngle maps 0..360 to -180..180. Example: 355 becomes -5 and is accepted, while
			// 340 becomes -20 and is drawn again.
			pitch = Mathf.DeltaAngle(0f, targetRot.eulerAngles.x);

		}
		while (pitch > maxAngle || pitch < minAngle);

		return targetRot;
	}


	#endregion Methods
}
