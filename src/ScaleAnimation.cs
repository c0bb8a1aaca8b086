// Scales the object over time.
public class ScaleAnimation : Vector3Animation
{
    protected override void ApplyValue(UnityEngine.Vector3 value)
    {
        transform.localScale = value;
    }
}
