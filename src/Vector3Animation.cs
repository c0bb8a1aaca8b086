using UnityEngine;

// Animates a Vector3 of the transform over time; the base of PositionAnimation and ScaleAnimation.
public abstract class Vector3Animation : ValueAnimation<Vector3>
{
    public void Animate(Vector3 from, Vector3 to, float duration, System.Action onCompleted)
    {
        Play(from, to, duration, onCompleted);
    }

    protected override Vector3 Lerp(Vector3 from, Vector3 to, float t)
    {
        return Vector3.Lerp(from, to, t);
    }
}
