/*
 * Holds a min–max range and, on each Randomise, draws a value from it and records the time, so
 * callers can compare elapsed time against that value.
 */
using UnityEngine;

[System.Serializable]
public class MinMaxRange
{
    public float m_min;
    public float m_max;

    private float m_value;
    private float m_randomisedTime;

    public MinMaxRange(float min, float max)
    {
        m_min = min;
        m_max = max;
    }

    public float GetValue()
    {
        return m_value;
    }

    public float GetRandomisedTime()
    {
        return m_randomisedTime;
    }

    public void Randomise()
    {
        m_value = Random.Range(m_min, m_max);
        m_randomisedTime = Time.time;
    }
}
