// Bobs the object around its local position.
public class PingPongPositionAnimation : PingPongOffsetAnimation
{
    protected override void ApplyChange(UnityEngine.Vector3 change)
    {
        transform.localPosition += change;
    }
}
