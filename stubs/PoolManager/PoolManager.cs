// Stand-in for PoolManager (PathologicalGames): named pools that reuse despawned instances of their prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PathologicalGames
{
    /// <summary>
    /// Pools register under their name in Awake and reuse inactive instances before creating new
    /// ones; unlike PoolManager, there is no preloading, instance limit or culling.
    /// </summary>
    public class SpawnPoolsDict : Dictionary<string, SpawnPool>
    {
    }

    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();

        static PoolManager()
        {
            Engine.Cleared += Pools.Clear;
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName;
        // Filled by the host: the prefabs this pool hands out, found by name.
        public List<Transform> prefabs = new List<Transform>();
        Dictionary<Transform, Transform> prefabOfInstance;
        HashSet<Transform> spawned;
        // Despawned instances, the longest idle first: a spawn reuses the oldest, never the one being despawned.
        readonly List<Transform> despawned = new List<Transform>();

        void Awake()
        {
            prefabOfInstance = new Dictionary<Transform, Transform>();
            spawned = new HashSet<Transform>();
            if (string.IsNullOrEmpty(poolName))
            {
                string name = gameObject.name.Replace("(Clone)", "");
                poolName = name.EndsWith("SpawnPool") ? name[..^9] : name.EndsWith("Pool") ? name[..^4] : name;
            }
            PoolManager.Pools[poolName] = this;
        }

        void OnDestroy()
        {
            if (PoolManager.Pools.TryGetValue(poolName, out SpawnPool pool) && pool == this)
            {
                PoolManager.Pools.Remove(poolName);
            }
        }

        public Transform Spawn(string prefabName)
        {
            return Spawn(prefabName, Vector3.zero, Quaternion.identity);
        }

        public Transform Spawn(string prefabName, Vector3 pos, Quaternion rot)
        {
            Transform prefab = prefabs.Find(p => p.name == prefabName);
            if (prefab == null)
            {
                throw new ArgumentException($"SpawnPool {poolName} has no prefab named {prefabName}");
            }
            Transform instance = despawned.FirstOrDefault(i => i && prefabOfInstance[i] == prefab);
            if (instance == null)
            {
                instance = Instantiate(prefab, pos, rot, transform);
                prefabOfInstance[instance] = prefab;
            }
            else
            {
                despawned.Remove(instance);
                instance.position = pos;
                instance.rotation = rot;
            }
            spawned.Add(instance);
            instance.gameObject.SetActive(true);
            instance.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return instance;
        }

        public void Despawn(Transform instance)
        {
            if (!spawned.Remove(instance))
            {
                return;
            }
            instance.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
            instance.SetParent(transform);
            instance.gameObject.SetActive(false);
            despawned.Add(instance);
        }

        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnLater(instance, seconds));
        }

        IEnumerator DespawnLater(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Despawn(instance);
        }

        public bool IsSpawned(Transform instance)
        {
            return spawned.Contains(instance);
        }
    }
}
