/*
 * Extension helpers: time-stamped log text, dictionary reads with fallbacks, and a depth-first
 * search of child objects by name.
 */
using UnityEngine;
using System.Collections.Generic;

public static class MgUnityExtension {
    public static string AddTime(this string message) {
        // e.g. at time 3.14159, "Hi" becomes "[3.14] Hi".
        return string.Format("[{0:F2}] {1}", Time.time, message);
    }

    public static V SafeGet<K, V>(this Dictionary<K, V> dictionary, K key, V defaultValue) {
        V value;
        return dictionary.TryGetValue(key, out value) ? value : defaultValue;
    }

    public static void SafeSet<K, V>(this Dictionary<K, V> dictionary, K key, V value) {
        dictionary[key] = value;
    }

    public static V SafeGetByDefKey<K, V>(this Dictionary<K, V> dictionary, K key, K defaultKey) {
        V value;
        // Tries the key, then the default key, and otherwise returns default(V), which is null for
        // reference types.
        if(dictionary.TryGetValue(key, out value) || dictionary.TryGetValue(defaultKey, out value)) {
            return value;
        }
        return default(V);
    }

    public static GameObject FindChild(this GameObject parent, string name) {
        // Depth first: each child is checked and then its subtree, before the next child; the
        // parent itself is never matched.
        foreach(Transform child in parent.transform) {
            if(child.name == name) {
                return child.gameObject;
            }
            GameObject found = child.gameObject.FindChild(name);
            if(found != null) {
                return found;
            }
        }
        return null;
    }
}
