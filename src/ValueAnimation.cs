using System.Collections;
using UnityEngine;

// Animates one value over time; the base of the faders and the position/scale animations.
public abstract class ValueAnimation<T> : MonoBehaviour
{
    protected abstract void ApplyValue(T value);
    protected abstract T Lerp(T from, T to, float t);

    /// <summary>
    /// Game time by default, so world animations stop while the game is paused.
    /// </summary>
    protected virtual float DeltaTime()
    {
        return GameTime.deltaTime;
    }

    /// <summary>
    /// Stops a running animation and sets the value at once.
    /// </summary>
    public void ForceValue(T value)
    {
        StopAllCoroutines();
        ApplyValue(value);
    }

    /// <summary>
    /// A new animation replaces the running one. The value stays at "to" and onCompleted is called
    /// once at the end. An inactive object cannot run it, so it ends at once.
    /// </summary>
    protected void Play(T from, T to, float duration, System.Action onCompleted)
    {
        StopAllCoroutines();

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(PlayCoroutine(from, to, duration, onCompleted));
        }
        else
        {
            Finish(to, onCompleted);
        }
    }

    private IEnumerator PlayCoroutine(T from, T to, float duration, System.Action onCompleted)
    {
        for (float time = 0f; time < duration; time += DeltaTime())
        {
            ApplyValue(Lerp(from, to, time / duration));
            yield return null;
        }

        Finish(to, onCompleted);
    }

    private void Finish(T to, System.Action onCompleted)
    {
        ApplyValue(to);

        if (onCompleted != null)
        {
            onCompleted();
        }
    }
}
