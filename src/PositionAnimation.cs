// Moves the object's local position over time.
public class PositionAnimation : Vector3Animation
{
    protected override void ApplyValue(UnityEngine.Vector3 value)
    {
        transform.localPosition = value;
    }
}
