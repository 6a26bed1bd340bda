// Stand-in for PoolManager (PathologicalGames): a spawn pool of named prefabs that reuses despawned instances.
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static SpawnPool TilePool;
    }

    public class SpawnPool : MonoBehaviour
    {
        public List<GameObject> prefabs = new List<GameObject>();
        readonly Dictionary<Transform, string> spawned = new Dictionary<Transform, string>();
        readonly List<Transform> idle = new List<Transform>();

        void Awake() { PoolManager.TilePool = this; }

        public Transform Spawn(string prefabName)
        {
            idle.RemoveAll(t => t == null);
            Transform inst = idle.Find(t => spawned[t] == prefabName);
            if (inst != null) idle.Remove(inst);
            else
            {
                GameObject prefab = prefabs.Find(p => p != null && p.name == prefabName);
                if (prefab == null)
                {
                    Debug.LogError("SpawnPool: no prefab named " + prefabName);
                    return null;
                }
                inst = ((GameObject)Instantiate(prefab, transform)).transform;
                inst.name = prefabName + (spawned.Count + 1).ToString("000");
                spawned[inst] = prefabName;
            }
            inst.gameObject.SetActive(true);
            return inst;
        }

        public void Despawn(Transform inst)
        {
            if (!spawned.ContainsKey(inst) || idle.Contains(inst))
            {
                Debug.LogError("SpawnPool: " + inst.name + " is not a spawned instance");
                return;
            }
            inst.gameObject.SetActive(false);
            inst.SetParent(transform);
            idle.Add(inst);
        }
    }
}
