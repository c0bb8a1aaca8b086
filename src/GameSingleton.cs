/*
 * Gives each MonoBehaviour type T a static Instance: the last constructed object registers itself,
 * and the getter fetches and caches its T component on first use.
 */
using UnityEngine;

public class GameSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;
    private static GameSingleton<T> s_obj = null;

    public GameSingleton()
    {
        s_obj = this;
    }

    public static T Instance
    {
        get
        {
            if ( s_instance == null && s_obj != null )
            {
                s_instance = s_obj.GetComponent<T>();
            }

            return s_instance;
        }
    }
}
