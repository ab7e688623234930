/*
 * Vector helpers. FindCenter averages the points; an empty array divides zero by zero, giving NaN
 * components. WithX and WithY return a copy with one axis replaced.
 */
using UnityEngine;

public static class Utils
{
    public static Vector3 FindCenter(Vector3[] points)
    {
        Vector3 sum = Vector3.zero;
        foreach (Vector3 point in points)
        {
            sum += point;
        }
        return sum / points.Length;
    }

    public static Vector3 WithX(this Vector3 vector, float x)
    {
        vector.x = x;
        return vector;
    }

    public static Vector3 WithY(this Vector3 vector, float y)
    {
        vector.y = y;
        return vector;
    }
}
