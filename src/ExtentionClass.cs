/*
 * Extension on collider lists that prunes inactive entries from the front, returning true only
 * once the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ExtentionClass
{

    public static bool CheckCount(this List<Collider2D> list)
    {
        while (list.Count > 0)
        {
            if (list[0].gameObject.activeInHierarchy) {
                return false;
            }
            list.Remove(list[0]);
        }
        return true;
    }
}
