/*
 * Extension helpers for dictionary lookups that insert on a miss, optionally remove on a hit, or
 * try several keys in turn. Every GetOrCreate overload looks the key up once and writes only when
 * the key is absent, so an existing value is never replaced.
 */
using System;
using System.Collections.Generic;

namespace MinoVel.Collections;

public static class DictionaryUtil
{
    public static TValue GetOrCreate<TKey, TValue>(
        this IDictionary<TKey, TValue> src,
        TKey key
    )
        where TValue : new()
    {
        if (!src.TryGetValue(key, out var v))
        {
            src[key] = v = new TValue();
        }
        return v;
    }

    public static TValue GetOrCreate<TKey, TValue>(
        this IDictionary<TKey, TValue> src,
        TKey key,
        TValue defaultValue
    )
    {
        if (!src.TryGetValue(key, out var v))
        {
            // The same defaultValue is both stored and returned, so a reference-type default ends
            // up shared by the dictionary and the caller.
            src[key] = v = defaultValue;
            return defaultValue;
        }
        return v;
    }

    public static TValue GetOrCreate<TKey, TValue>(
        this IDictionary<TKey, TValue> src,
        TKey key,
        Func<TValue> factory
    )
    {
        // factory runs only on a miss; a hit returns the stored value without calling it.
        if (!src.TryGetValue(key, out var v))
        {
            src[key] = v = factory();
        }
        return v;
    }

    public static bool Retrieve<K, V>(
        this Dictionary<K, V> src,
        K key,
        out V v,
        bool removeFromSource
    )
    {
        if (removeFromSource)
        {
            return src.Remove(key, out v);
        }
        else
        {
            return src.TryGetValue(key, out v);
        }
    }

    public static bool TryGetValueByKeys<TKey, TValue>(
        this IDictionary<TKey, TValue> src,
        IEnumerable<TKey> keys,
        out TValue v
    )
    {
        // Keys are tried in enumeration order and the first hit wins; an empty key sequence falls
        // through to false with default.
        foreach (var key in keys)
        {
            if (src.TryGetValue(key, out v))
            {
                return true;
            }
        }
        v = default;
        return false;
    }
}
