/*
 * Extension helpers for lists, arrays and dictionaries cover null-or-empty checks, in-place
 * shuffling, random picks and predicate searches. Each random helper builds its own System.Random,
 * seeded when a seed is given, so the same seed and input reproduce the same result. Array
 * searches funnel through the range-checked FindIndex, and the dictionary searches test only
 * values, returning matches in the dictionary's enumeration order.
 */
using System.Collections.Generic;
using System;

public static class CollectionHelper
{
    /// <summary>
    /// 判斷collection是否爲空。如果collection爲null，則認爲collection也爲空
    /// </summary>
    public static bool IsNullOrEmpty<T>(this ICollection<T> collection)
    {
        if (collection == null)
        {
            return true;
        }

        return (collection.Count == 0);
    }

    /// <summary>
    /// 洗牌
    /// </summary>
    public static void Shuffle<T>(this IList<T> list, int? seed = null)
    {
        Shuffle(list, 0, seed);
    }

    /// <summary>
    /// 洗牌
    /// </summary>
    public static void Shuffle<T>(this IList<T> list, int start, int? seed = null)
    {
        // Fisher–Yates over the tail from start: each pass swaps position n with a random k in
        // [start, n], so items before start never move. With Count 5 and start 2, n takes 4, 3 and
        // 2, and the last pass can only swap index 2 with itself.
        System.Random rng = seed.HasValue ? new System.Random(seed.Value) : new System.Random();
        int n = list.Count;
        while (n > start)
        {
            n--;
            int k = start + rng.Next(n + 1 - start);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }

    /// <summary>
    /// Expects a non-empty list: on an empty one Next(0) returns 0 and list[0] throws.
    /// </summary>
    public static T GetRandomItem<T>(this IList<T> list, int? seed = null)
    {
        System.Random rng = seed.HasValue ? new System.Random(seed.Value) : new System.Random();
        int n = rng.Next(list.Count);
        return list[n];
    }

    /// <summary>
    /// Picks from a copy of dict.Values, so the result is a value; an empty dictionary fails as
    /// GetRandomItem does.
    /// </summary>
    public static T GetRandomKey<K, T>(this IDictionary<K, T> dict, int? seed = null)
    {
        var values = new List<T>();
        values.AddRange(dict.Values);
        return GetRandomItem(values, seed);
    }

    public static bool Exists<T>(this T[] array, Predicate<T> match)
    {
        return array.FindIndex(match) != -1;
    }

    /// <summary>
    /// Returns default(T) when nothing matches, which cannot be told apart from a matching element
    /// equal to default(T); use FindIndex when that matters.
    /// </summary>
    public static T Find<T>(this T[] array, Predicate<T> match)
    {
        if (match == null)
            throw new ArgumentNullException("match");

        int size = array.Length;
        for (int i = 0; i < size; i++)
        {
            if (match(array[i]))
            {
                return array[i];
            }
        }

        return default(T);
    }

    public static List<T> FindAll<T>(this T[] array, Predicate<T> match)
    {
        if (match == null)
            throw new ArgumentNullException("match");

        List<T> list = new List<T>();

        int size = array.Length;
        for (int i = 0; i < size; i++)
        {
            if (match(array[i]))
            {
                list.Add(array[i]);
            }
        }
        return list;
    }

    public static int FindIndex<T>(this T[] array, Predicate<T> match)
    {
        return FindIndex(array, 0, array.Length, match);
    }

    public static int FindIndex<T>(this T[] array, int startIndex, int count, Predicate<T> match)
    {
        int arrayLength = array.Length;
        // The unsigned cast rejects a negative startIndex in the same comparison that rejects one
        // past the end.
        if ((uint)startIndex > (uint)arrayLength)
        {
            throw new ArgumentOutOfRangeException();
        }
        // Written as startIndex > length - count so that startIndex + count cannot overflow; with
        // length 5, startIndex 3 and count 3, 3 > 2 throws.
        if (count < 0 || startIndex > arrayLength - count)
        {
            throw new ArgumentOutOfRangeException();
        }
        if (match == null)
        {
            throw new ArgumentNullException("match");
        }

        int endIndex = startIndex + count;
        for (int i = startIndex; i < endIndex; i++)
        {
            if (match(array[i]))
            {
                return i;
            }
        }

        return -1;
    }

    public static Dictionary<KType, EType> FindAll<KType, EType>(this IDictionary<KType, EType> dictionary, Predicate<EType> match)
    {
        if (match == null)
            throw new ArgumentNullException("match");

        Dictionary<KType, EType> dictionary2 = new Dictionary<KType, EType>();

        foreach (var item in dictionary)
        {
            if (match(item.Value))
            {
                dictionary2.Add(item.Key, item.Value);
            }
        }
        return dictionary2;
    }

    public static KeyValuePair<KType, EType>? Find<KType, EType>(this IDictionary<KType, EType> dictionary, Predicate<EType> match)
    {
        if (match == null)
            throw new ArgumentNullException("match");

        foreach (var item in dictionary)
        {
            if (match(item.Value))
            {
                return item;
            }
        }

        // A nullable pair lets callers tell no match apart from a match whose key or value is
        // default.
        return null;
    }
}
