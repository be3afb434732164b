/*
 * Pools GameObjects by prefab name. Awake loads the prefabs under PathLimit into a static
 * dictionary keyed by name. Despawn deactivates an object and adds it to the static spawned list,
 * which holds the inactive pooled objects. RespawnObj reuses a pooled object with a matching name
 * or instantiates the prefab, then calls ISpawnable.Respawn and reports the object to
 * EventManager.main. New objects are renamed to the prefab name, which is what every name lookup
 * matches.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SpawnManager : MonoBehaviour
{
    public string PathLimit;

    public static SpawnManager main;
    public static GameObject spawn;
    public static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    public static List<GameObject> spawned = new List<GameObject>();

    void Awake()
    {
        // The first instance stays main; any later one is destroyed after one second and leaves
        // the shared lists alone.
        main = main == null ? this : main;
		if (main != this)
		{
            Destroy(gameObject, 1f);
            return;
		}

        prefabs.Clear();
        spawned.Clear();
        Object[] resourcePrefabs = Resources.LoadAll(PathLimit, typeof(GameObject));
        foreach (GameObject resource in resourcePrefabs)
        {
            // Two resources with the same name make Add throw.
            prefabs.Add(resource.name, resource);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    [ContextMenu("Reload Prefabs")]
    public void ReloadPrefabs()
    {
        prefabs.Clear();
        Object[] resourcePrefabs = Resources.LoadAll(PathLimit, typeof(GameObject));
        foreach (GameObject resource in resourcePrefabs)
        {
            prefabs.Add(resource.name, resource);
        }
    }

    /// <summary>
    /// True only when an inactive pooled object has this name; CheckSpawns instead tests for a
    /// prefab.
    /// </summary>
    public bool CheckSpawned(string prefabName)
    {
        foreach(GameObject spawn in spawned)
        {
            if(spawn.name == prefabName)
            {
                return true;
            }
        }
        return false;
    }

    public bool CheckSpawns(string prefabName)
    {
        return prefabs.ContainsKey(prefabName);
    }

    public static void Despawn(GameObject newObj)
    {
        // Keeps each object in the pool at most once.
        if(spawned.Contains(newObj))
        {
            return;
        }

        spawned.Add(newObj);
        newObj.SetActive(false);
    }

    public GameObject RespawnObj(string prefabName, Transform parent = null, Vector3 position = default)
    {
        spawn = null;
        // Find gives null when no pooled object matches.
        spawn = spawned.Find(obj=> obj.name == prefabName);
        if(spawn != null)
        {
            spawn.transform.position = position;
            spawn.transform.parent = parent;
            spawn.transform.localScale = Vector3.one;
		    spawn.SetActive(true);
	    }
	    else if(prefabs.ContainsKey(prefabName))
	    {
            if(spawn == null)
		    spawn = SpawnNewObj(prefabs[prefabName], parent, position);
	    }

        spawn?.GetComponent<ISpawnable>()?.Respawn();
        // Receives null when the name is neither pooled nor a known prefab.
        EventManager.main.SpawnObj(spawn);

        // Takes a reused object out of the pool; for a new instance this changes nothing.
        spawned.Remove(spawn);
        return spawn;
    }

    public static void SpawnObj(string prefabName, Transform parent, Vector3 position)
    {
        SpawnNewObj(prefabs[prefabName], parent, position);
    }

    public static GameObject SpawnNewObj(GameObject prefab, Transform parent, Vector3 position)
    {
        if(prefab != null)
        {
            // Also stored in the static spawn, so GetSpawn returns the result of the latest
            // RespawnObj or SpawnNewObj.
            spawn = Instantiate(prefab, position, Quaternion.identity, parent);
            spawn.name = prefab.name;
	        return spawn;
	    }
        else return null;
    }

    public GameObject GetSpawn()
    {
        return spawn;
    }
}
