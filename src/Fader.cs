using UnityEngine;

// Fades one value (alpha, volume) over time; CanvasGroupFader and VolumeFader apply it.
public abstract class Fader : ValueAnimation<float>
{
    public abstract float CurrentValue();

    public void Fade(float from, float to, float duration, System.Action onCompleted = null)
    {
        Play(from, to, duration, onCompleted);
    }

    protected override float Lerp(float from, float to, float t)
    {
        return Mathf.Lerp(from, to, t);
    }

    /// <summary>
    /// Menus and music fade in real time, so they still fade while the game is paused.
    /// </summary>
    protected override float DeltaTime()
    {
        return Time.unscaledDeltaTime;
    }
}
