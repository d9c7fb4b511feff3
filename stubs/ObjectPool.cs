// Stand-in for the object pool the scripts call as extension methods: Spawn reuses a recycled copy
// of the prefab or makes a new one; Recycle deactivates a copy and leaves it where it is.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPool
{
    static readonly Dictionary<GameObject, List<GameObject>> _pooled = new Dictionary<GameObject, List<GameObject>>();
    static readonly Dictionary<GameObject, GameObject> _prefabOf = new Dictionary<GameObject, GameObject>();

    public static void CreatePool<T>(this T prefab) where T : Component
    {
        if (!_pooled.ContainsKey(prefab.gameObject))
            _pooled[prefab.gameObject] = new List<GameObject>();
    }

    public static T Spawn<T>(this T prefab) where T : Component
    {
        List<GameObject> pool = _pooled[prefab.gameObject];
        GameObject obj;
        if (pool.Count > 0)
        {
            obj = pool[pool.Count - 1];
            pool.RemoveAt(pool.Count - 1);
        }
        else
        {
            obj = Object.Instantiate(prefab.gameObject);
            _prefabOf[obj] = prefab.gameObject;
        }
        obj.SetActive(true);
        return obj.GetComponent<T>();
    }

    public static void Recycle<T>(this T obj) where T : Component
    {
        if (!_prefabOf.TryGetValue(obj.gameObject, out GameObject prefab))
        {
            Object.Destroy(obj.gameObject);
            return;
        }
        obj.gameObject.SetActive(false);
        if (!_pooled[prefab].Contains(obj.gameObject))
            _pooled[prefab].Add(obj.gameObject);
    }
}
