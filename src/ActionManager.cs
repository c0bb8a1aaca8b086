/*
 * Runs deferred callbacks from one persistent instance. Callers queue actions through DeferAction,
 * and a coroutine started in Awake takes at most one action from the front of the queue each frame
 * and invokes it. Priority actions jump to the front of the queue. Timed actions first wait their
 * turn, then start their own delay coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ActionManager : MonoBehaviour
{
    static public ActionManager Instance = null;

    private List<System.Action> m_actionQueue = new List<System.Action>();

    void Awake()
    {
        // A second instance destroys its own GameObject, so Instance keeps pointing at the first
        // one.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        StartCoroutine(HandleActionQueue());
    }

    IEnumerator HandleActionQueue()
    {
        while(true)
        {
            // Only one action runs per frame, so five queued actions take five frames to drain.
            if(m_actionQueue.Count > 0)
            {
                System.Action action = m_actionQueue[0];
                // Taken off before it runs, so what it queues itself (at the front too) stays queued.
                m_actionQueue.RemoveAt(0);

                if(action != null) action();
            }
            yield return null;
        }
    }

    public void DeferAction(System.Action action)
    {
        DeferAction(action, false);
    }

    public void DeferAction(System.Action action, bool priority)
    {
        if(priority)
        {
            m_actionQueue.Insert(0, action);
        }
        else
        {
            m_actionQueue.Add(action);
        }
    }

    /// <summary>
    /// The delay is the queue wait plus t: the wrapper must reach the front before the t seconds
    /// start counting.
    /// </summary>
    public void DeferAction(System.Action action, float t)
    {
        DeferAction(() =>
        {
            StartCoroutine(DeferCoroutine(action, t));
        });
    }

    IEnumerator DeferCoroutine(System.Action action, float t)
    {
        yield return new WaitForSeconds(t);
        action();
    }
}
