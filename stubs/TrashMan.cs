// Stand-in for the TrashMan object pool: spawn takes an inactive copy of a prefab (registered in
// Resources under its name) or makes a new one, places it and activates it; despawn deactivates it
// and parks it under the pool again for reuse.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class TrashMan
{
    static readonly Dictionary<string, Stack<GameObject>> free = new Dictionary<string, Stack<GameObject>>();
    static readonly Dictionary<GameObject, string> owner = new Dictionary<GameObject, string>();
    static GameObject root;

    static Transform Root
    {
        get
        {
            if (!root) { root = new GameObject("TrashMan"); Object.DontDestroyOnLoad(root); }
            return root.transform;
        }
    }

    /// <summary>How many spawned copies of the prefab are out of the pool now.</summary>
    public static int LiveCount(string name) => owner.Count(p => p.Value == name && p.Key && p.Key.activeSelf);

    public static GameObject spawn(string name, Vector3 position = default, Quaternion rotation = default)
    {
        // Prefabs are looked up in Resources by name here; TrashMan serves only names set up as
        // recycle bins on its manager.
        var prefab = Resources.Load<GameObject>(name);
        if (prefab == null) { Debug.LogError("TrashMan: no prefab named " + name); return null; }
        if (!free.TryGetValue(name, out var stack)) free[name] = stack = new Stack<GameObject>();
        while (stack.Count > 0 && !stack.Peek()) stack.Pop();
        GameObject go;
        if (stack.Count > 0)
        {
            go = stack.Pop();
            go.transform.SetParent(Root, false);
        }
        else
        {
            var was = prefab.activeSelf;
            prefab.SetActive(false);
            go = Object.Instantiate(prefab, Root);
            prefab.SetActive(was);
            go.name = name;
            owner[go] = name;
        }
        go.transform.position = position;
        go.transform.rotation = rotation.w == 0 && rotation.x == 0 && rotation.y == 0 && rotation.z == 0 ? Quaternion.identity : rotation;
        go.SetActive(true);
        return go;
    }

    public static GameObject spawn(GameObject prefab, Vector3 position = default, Quaternion rotation = default) => spawn(prefab.name, position, rotation);

    public static void despawn(GameObject go)
    {
        if (!go || !owner.TryGetValue(go, out var name)) { if (go) Object.Destroy(go); return; }
        if (!go.activeSelf && go.transform.parent == Root) return;
        go.SetActive(false);
        go.transform.SetParent(Root, false);
        free[name].Push(go);
    }

    public static void despawnAfterDelay(GameObject go, float delay) => Pool.Delay(go, delay);

    sealed class Pool : MonoBehaviour
    {
        static Pool timer;
        internal static void Delay(GameObject go, float delay)
        {
            if (!timer) timer = Root.gameObject.AddComponent<Pool>();
            timer.StartCoroutine(Later(go, delay));
        }
        static System.Collections.IEnumerator Later(GameObject go, float delay)
        {
            yield return new WaitForSeconds(delay);
            despawn(go);
        }
    }
}
