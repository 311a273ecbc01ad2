/*
 * Looks up a direct child by exact name and returns the first match, or null if there is none.
 */
using UnityEngine;

public static class Extensions
{
    public static GameObject Child(this GameObject go, string child)
    {
        foreach (Transform t in go.transform) {
            if (t.name == child) {
                return t.gameObject;
            }
        }

        return null;
    }
}
