// Stand-in for the Flurry analytics plugin (namespace Analytics): logs each event locally and sends nothing.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Analytics
{
    public interface IAnalytics
    {
        void StartSession(string iosApiKey, string androidApiKey);
    }

    // Like the usual Unity singletons: the first Instance makes a lasting GameObject holding the component.
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        static T s_instance;

        public static T Instance
        {
            get
            {
                if (s_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    s_instance = go.AddComponent<T>();
                }
                return s_instance;
            }
        }
    }

    public sealed class Flurry : MonoSingleton<Flurry>, IAnalytics
    {
        public void StartSession(string iosApiKey, string androidApiKey)
        {
            Debug.Log("Flurry: session started (stand-in, nothing is sent)");
        }

        public void LogEvent(string eventName, Dictionary<string, string> parameters)
        {
            Debug.Log("Flurry: event " + eventName + " {" + string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).ToArray()) + "}");
        }
    }
}
