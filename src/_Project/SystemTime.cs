/*
 * True once a range's randomised value, in seconds, has elapsed since it was last randomised.
 */
using UnityEngine;

public static class SystemTime
{
    public static bool TimePassed(MinMaxRange range)
    {
        return Time.time - range.GetRandomisedTime() >= range.GetValue();
    }
}
