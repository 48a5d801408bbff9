using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pools copies of prefabs. Pooled copies wait inactive under one holder object; Spawn hands one
/// out (or makes a new copy when none is left) and Recycle takes it back.
/// </summary>
public static class ObjectPool
{
    // Inactive copies per prefab, and the prefab of every copy handed out.
    private static Dictionary<GameObject, List<GameObject>> pooledObjects = new Dictionary<GameObject, List<GameObject>>();
    private static Dictionary<GameObject, GameObject> spawnedObjects = new Dictionary<GameObject, GameObject>();
    private static GameObject holder;

    static ObjectPool()
    {
        // A fresh scene destroys every object, so the pools start over.
        Engine.OnReset += () =>
        {
            pooledObjects.Clear();
            spawnedObjects.Clear();
            holder = null;
        };
    }

    private static Transform Holder
    {
        get
        {
            if (holder == null)
            {
                holder = new GameObject("ObjectPool");
            }

            return holder.transform;
        }
    }

    public static void CreatePool<T>(this T prefab, int initialPoolSize) where T : Component
    {
        var list = GetPool(prefab.gameObject);
        for (var i = 0; i < initialPoolSize; i++)
        {
            var obj = Object.Instantiate(prefab.gameObject, Holder);
            obj.SetActive(false);
            list.Add(obj);
        }
    }

    public static T Spawn<T>(this T prefab) where T : Component
    {
        return prefab.Spawn(null);
    }

    /// <summary>
    /// The copy is put under parent (or at the top when null) at the parent's origin, then
    /// activated, which runs its Awake/OnEnable.
    /// </summary>
    public static T Spawn<T>(this T prefab, Transform parent) where T : Component
    {
        var list = GetPool(prefab.gameObject);
        GameObject obj = null;
        // Copies destroyed while pooled are dropped.
        while (obj == null && list.Count > 0)
        {
            obj = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
        }

        if (obj == null)
        {
            obj = Object.Instantiate(prefab.gameObject);
        }

        obj.transform.parent = parent;
        obj.transform.localPosition = Vector3.zero;
        spawnedObjects[obj] = prefab.gameObject;
        obj.SetActive(true);
        return obj.GetComponent<T>();
    }

    public static void Recycle<T>(this T obj) where T : Component
    {
        obj.gameObject.Recycle();
    }

    /// <summary>
    /// An object that did not come from a pool is destroyed.
    /// </summary>
    public static void Recycle(this GameObject obj)
    {
        GameObject prefab;
        if (spawnedObjects.TryGetValue(obj, out prefab))
        {
            spawnedObjects.Remove(obj);
            obj.transform.parent = Holder;
            obj.SetActive(false);
            GetPool(prefab).Add(obj);
        }
        else
        {
            Object.Destroy(obj);
        }
    }

    public static void RecycleAll<T>(this T prefab) where T : Component
    {
        var copies = new List<GameObject>();
        foreach (var pair in spawnedObjects)
        {
            if (pair.Value == prefab.gameObject)
            {
                copies.Add(pair.Key);
            }
        }

        foreach (var obj in copies)
        {
            obj.Recycle();
        }
    }

    private static List<GameObject> GetPool(GameObject prefab)
    {
        List<GameObject> list;
        if (!pooledObjects.TryGetValue(prefab, out list))
        {
            list = new List<GameObject>();
            pooledObjects[prefab] = list;
        }

        return list;
    }
}
