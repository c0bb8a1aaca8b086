// Pulses the object's scale around its start scale.
public class PingPongScaleAnimation : PingPongOffsetAnimation
{
    protected override void ApplyChange(UnityEngine.Vector3 change)
    {
        transform.localScale += change;
    }
}
