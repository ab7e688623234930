/*
 * Component with empty Start and Update; it adds no runtime behaviour.
 */
using UnityEngine;

public class LevelScript : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
    }
}
