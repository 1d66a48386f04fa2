/*
 * Extension methods that pick a uniformly random element. Random.Range with ints excludes its
 * upper bound, so every index from 0 to Count-1 can be chosen.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class CollectionUtility
{
    public static T Random<T>(this IEnumerable<T> collection)
    {
        // An empty sequence gives index 0, and ElementAt then throws. A lazy sequence is
        // enumerated once for Count and again for ElementAt.
        return collection.ElementAt(UnityEngine.Random.Range(0, collection.Count()));
    }
    public static T RandomL<T>(this List<T> collection)
    {
        return collection[UnityEngine.Random.Range(0, collection.Count())];
    }
}
