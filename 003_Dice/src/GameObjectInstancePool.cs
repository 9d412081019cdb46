/*
 * Pools of reusable GameObject instances, one per name. Get takes the most recently returned
 * instance, or instantiates the prefab when the pool is empty. Return puts an instance back, and
 * Remove drops it from the pool.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectInstancePool
{
    private static Dictionary<string, GameObjectInstancePool> _pools = new Dictionary<string, GameObjectInstancePool>();

    private GameObjectInstancePool()
    {
    }

    /// <summary>
    /// The prefab is stored only when a name is first used; later calls with the same name keep the
    /// original prefab.
    /// </summary>
    public static GameObjectInstancePool GetPool(string name, GameObject prefab)
    {
        GameObjectInstancePool pool = null;
        if (!_pools.TryGetValue(name, out pool))
        {
            pool = new GameObjectInstancePool();
            pool._prefab = prefab;
            _pools[name] = pool;
        }
        return pool;
    }

    private GameObject _prefab;

    private List<GameObject> _instances = new List<GameObject>(20);

    public GameObject Get()
    {
        GameObject instance = null;
        // Instances come off the end of the list, so they are reused last-in, first-out.
        if (_instances.Count > 0)
        {
            instance = _instances[_instances.Count - 1];
            _instances.RemoveAt(_instances.Count - 1);
        }
        else
        {
            instance = MonoBehaviour.Instantiate(_prefab);
        }
        // A pooled object that has since been destroyed compares equal to null in Unity; the call
        // then retries and takes the next instance.
        if (instance == null)
        {
            return Get();
        }
        return instance;
    }
    /// <summary>
    /// Does not deactivate the object or check for duplicates.
    /// </summary>
    public void Return(GameObject go)
    {
        _instances.Add(go);
    }
    public void Remove(GameObject go)
    {
        _instances.Remove(go);
    }
}
