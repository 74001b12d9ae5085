/*
 * Orders two MonoBehaviours by GameObject name, then by world x position, then by y, and returns
 * the first nonzero comparison; z is never compared.
 */
using System;
using UnityEngine;

public class BehaviourComparer
{
    public static int Compare(MonoBehaviour a, MonoBehaviour b)
    {
        int value = a.gameObject.name.CompareTo(b.gameObject.name);
        if (value != 0)
        {
            return value;
        }
        var aPos = a.transform.position;
        var bPos = b.transform.position;
        value = aPos.x.CompareTo(bPos.x);
        if (value != 0)
        {
            return value;
        }
        return aPos.y.CompareTo(bPos.y);
    }
}
