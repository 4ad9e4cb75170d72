/*
 * Reduces a resolution to a ratio a:b by finding the smallest whole b that makes x/y times b a
 * whole number after rounding to two decimals; the other two overloads forward here.
 */
using UnityEngine;
using System;

public static class AspectRatio
{
    public static Vector2 GetAspectRatio(int x, int y)
    {
        return GetAspectRatio((float)x, (float)y);
    }

    public static Vector2 GetAspectRatio(Vector2 xy)
    {
        return GetAspectRatio(xy.x, xy.y);
    }

    public static Vector2 GetAspectRatio(float x, float y)
    {
        float aspectRatio = x / y;
        int multiple = 0;
        while (true)
        {
            multiple++;
            double roundOff = System.Math.Round(aspectRatio * multiple, 2);
            int rounded = Mathf.RoundToInt(aspectRatio * multiple);
            // Example: 1920x1080 gives 1.777…, and only at multiple 9 does the rounded 16.00 equal
            // 16, so the result is (16, 9).
            if (roundOff == rounded)
                break;
        }
        Debug.Log("Aspect ratio is " + aspectRatio * multiple + ":" + multiple + " (Resolution: " + x + "x" + y + ")");
        return new Vector2((float)Math.Round(aspectRatio * multiple, 2), multiple);
    }
}
