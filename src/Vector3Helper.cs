/*
 * Drops z from a Vector3, giving a Vector2 of its x and y.
 */
using UnityEngine;

public static class Vector3Helper
{
    public static Vector2 ToVector2D(this Vector3 v)
    {
        return new Vector2(v.x, v.y);
    }
}
