/*
 * Records the Unity main thread and sets both the minimum and maximum worker-thread count of the
 * .NET thread pool to the processor count minus two. Each frame it copies Unity's time into
 * MT.Time before calling MT.JobManager.Update.
 */
using UnityEngine;
using System.Threading;

public class Multithread2 : MonoBehaviour
{
    private static Thread unityThread;
    public static bool IsUnityThread
    {
        get
        {
            return System.Threading.Thread.CurrentThread == unityThread;
        }
    }

    private void Awake()
    {
        unityThread = System.Threading.Thread.CurrentThread;
        int maxThreads = SystemInfo.processorCount - 2;

        ThreadPool.SetMinThreads(maxThreads, 0);
        ThreadPool.SetMaxThreads(maxThreads, 0);
    }

    private void Update()
    {
        MT.Time.time = Time.time;
        MT.Time.deltaTime = Time.deltaTime;

        MT.JobManager.Update();
    }
}
