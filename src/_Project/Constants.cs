/*
 * Holds constants in a Singleton component that survives scene loads.
 */
using UnityEngine;

public class Constants : Singleton<Constants>
{
    void Start()
    {
        DontDestroyOnLoad(this);
    }
}
