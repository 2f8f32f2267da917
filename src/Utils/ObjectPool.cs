using System.Collections.Generic;
using UnityEngine;

namespace CardCreator.Utils
{
    /// <summary>
    /// Keeps inactive copies of a prefab to reuse instead of instantiating and destroying them.
    /// Spawn takes a pooled copy when there is one; Recycle hands a spawned copy back, and
    /// destroys objects that did not come from a pool.
    /// </summary>
    public static class ObjectPool
    {
        private static readonly Dictionary<GameObject, List<GameObject>> pooledObjects = new Dictionary<GameObject, List<GameObject>>();
        private static readonly Dictionary<GameObject, GameObject> spawnedObjects = new Dictionary<GameObject, GameObject>();

        public static void CreatePool<T>(T prefab, int initialPoolSize) where T : Component
        {
            CreatePool(prefab.gameObject, initialPoolSize);
        }

        /// <summary>
        /// A second call for the same prefab keeps the existing pool.
        /// </summary>
        public static void CreatePool(GameObject prefab, int initialPoolSize)
        {
            if (prefab == null || pooledObjects.ContainsKey(prefab))
            {
                return;
            }
            List<GameObject> list = new List<GameObject>();
            for (int i = 0; i < initialPoolSize; i++)
            {
                GameObject obj = Object.Instantiate(prefab);
                obj.SetActive(false);
                list.Add(obj);
            }
            pooledObjects.Add(prefab, list);
        }

        public static T Spawn<T>(T prefab, Transform parent) where T : Component
        {
            return Spawn(prefab.gameObject, parent).GetComponent<T>();
        }

        /// <summary>
        /// Without a pool for the prefab a new instance is made and not tracked.
        /// </summary>
        public static GameObject Spawn(GameObject prefab, Transform parent)
        {
            List<GameObject> list;
            if (!pooledObjects.TryGetValue(prefab, out list))
            {
                return Object.Instantiate(prefab, parent);
            }
            GameObject obj = null;
            // Pooled copies destroyed with their old parent are skipped.
            while (obj == null && list.Count > 0)
            {
                obj = list[list.Count - 1];
                list.RemoveAt(list.Count - 1);
            }
            if (obj == null)
            {
                obj = Object.Instantiate(prefab, parent);
            }
            else
            {
                obj.transform.SetParent(parent, false);
                obj.SetActive(true);
            }
            spawnedObjects[obj] = prefab;
            return obj;
        }

        public static void Recycle<T>(T obj) where T : Component
        {
            Recycle(obj.gameObject);
        }

        public static void Recycle(GameObject obj)
        {
            GameObject prefab;
            if (spawnedObjects.TryGetValue(obj, out prefab))
            {
                spawnedObjects.Remove(obj);
                pooledObjects[prefab].Add(obj);
                obj.SetActive(false);
            }
            else
            {
                Object.Destroy(obj);
            }
        }
    }

    public static class ObjectPoolExtensions
    {
        public static void CreatePool<T>(this T prefab, int initialPoolSize) where T : Component
        {
            ObjectPool.CreatePool(prefab, initialPoolSize);
        }

        public static T Spawn<T>(this T prefab, Transform parent = null) where T : Component
        {
            return ObjectPool.Spawn(prefab, parent);
        }

        public static void Recycle<T>(this T obj) where T : Component
        {
            ObjectPool.Recycle(obj);
        }

        public static void Recycle(this GameObject obj)
        {
            ObjectPool.Recycle(obj);
        }
    }
}
