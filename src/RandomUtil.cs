/*
 * Random helpers: a coin flip with a chosen chance, and picks of a random element from a
 * collection or array that skip given indices. Every GetRandomItem overload follows the same
 * steps. With no exclusions it draws an index straight from UnityEngine.Random. With exclusions it
 * lists 0..count-1, removes the excluded indices and draws a position among those left. An index
 * of -1 together with default(T) means nothing was left to pick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class RandomUtil
{
    public static bool GetBool(float value = 0.5f)
    {
        System.Random ran = new System.Random();
        return GetBool(ran, value);
    }
    public static bool GetBool(this System.Random random, float value = 0.5f)
    {
        // NextDouble returns a value in [0, 1), so value is the chance of true: 0.3 gives true
        // about 30% of the time, 0 never does and 1 or more always does.
        return random.NextDouble() < value;
    }

    /// <summary>
    /// Picks a random element whose index is not in excludes and returns that index through index;
    /// it is -1 with default(T) when excludes leave no index to pick.
    /// </summary>
    public static T GetRandomItem<T>(this ICollection<T> source, out int index, int[] excludes)
    {
        int count = source.Count;
        if (!excludes.IsNullOrEmpty())
        {
            // Only the length is checked here, so duplicate or out-of-range excludes can still remove
            // every index; that case is caught once the excluded indices are removed.
            if (excludes.Length > count)
            {
                index = -1;
                return default(T);
            }

            // Example: count 5 with excludes {1, 3} leaves [0, 2, 4]; Range(0, 3) picks a
            // position, say 2, which gives index 4.
            List<int> index_list_tmp = new List<int>(Enumerable.Range(0, count));
            index_list_tmp.RemoveAll(x => excludes.Contains(x));
            if (index_list_tmp.Count == 0)
            {
                index = -1;
                return default(T);
            }

            // The int overload of UnityEngine.Random.Range leaves out its upper bound, so the
            // position always falls inside the remaining list.
            index = index_list_tmp[UnityEngine.Random.Range(0, index_list_tmp.Count)];
        }
        else
        {
            // With no exclusions any index from 0 to count-1 can come back; the source needs at
            // least one element here, because ElementAt is asked for index 0 even when count is 0.
            index = UnityEngine.Random.Range(0, count);
        }
        return source.ElementAt(index);
    }

    /// <summary>
    /// Same steps as the int[] overload, but the exclusions come as a List and can be left out.
    /// </summary>
    public static T GetRandomItem<T>(this ICollection<T> source, out int index, List<int> excludes = null)
    {
        int count = source.Count;
        if (!excludes.IsNullOrEmpty())
        {
            if (excludes.Count > count)
            {
                index = -1;
                return default(T);
            }

            List<int> index_list_tmp = new List<int>(Enumerable.Range(0, count));
            index_list_tmp.RemoveAll(x => excludes.Contains(x));
            if (index_list_tmp.Count == 0)
            {
                index = -1;
                return default(T);
            }

            index = index_list_tmp[UnityEngine.Random.Range(0, index_list_tmp.Count)];
        }
        else
        {
            index = UnityEngine.Random.Range(0, count);
        }
        return source.ElementAt(index);
    }

    /// <summary>
    /// Array version of the same steps; the exclusion rules and the -1 result match the collection
    /// overloads.
    /// </summary>
    public static T GetRandomItem<T>(this T[] source, out int index, int[] excludes)
    {
        int count = source.Length;
        if (!excludes.IsNullOrEmpty())
        {
            if (excludes.Length > count)
            {
                index = -1;
                return default(T);
            }

            List<int> index_list_tmp = new List<int>(Enumerable.Range(0, count));
            index_list_tmp.RemoveAll(x => excludes.Contains(x));
            if (index_list_tmp.Count == 0)
            {
                index = -1;
                return default(T);
            }

            index = index_list_tmp[UnityEngine.Random.Range(0, index_list_tmp.Count)];
        }
        else
        {
            index = UnityEngine.Random.Range(0, count);
        }
        return source.ElementAt(index);
    }

    /// <summary>
    /// Array version taking List exclusions, which can be left out.
    /// </summary>
    public static T GetRandomItem<T>(this T[] source, out int index, List<int> excludes = null)
    {
        int count = source.Length;
        if (!excludes.IsNullOrEmpty())
        {
            if (excludes.Count > count)
            {
                index = -1;
                return default(T);
            }

            List<int> index_list_tmp = new List<int>(Enumerable.Range(0, count));
            index_list_tmp.RemoveAll(x => excludes.Contains(x));
            if (index_list_tmp.Count == 0)
            {
                index = -1;
                return default(T);
            }
            index = index_list_tmp[UnityEngine.Random.Range(0, index_list_tmp.Count)];
        }
        else
        {
            index = UnityEngine.Random.Range(0, count);
        }
        return source.ElementAt(index);
    }
}
