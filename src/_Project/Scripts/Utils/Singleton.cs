/*
 * Gives each MonoBehaviour subclass T one static instance. Get searches the scene when nothing is
 * stored or the stored one was destroyed, and SetSingleton registers the caller.
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            return s_instance ? s_instance : null;
        }
    }

    public static T Get
    {
        get
        {
            if (Instance == null)
            {
                s_instance = FindObjectOfType<T>();
            }
            return s_instance;
        }
    }

    protected void SetSingleton(bool replace)
    {
        if (replace || Instance == null)
        {
            s_instance = (T)this;
        }
    }
}
