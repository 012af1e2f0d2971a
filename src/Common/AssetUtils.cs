/*
 * Loads the game's assets from Resources: views under "Views/", game objects under "Game/" and
 * sprites under "Sprites/", and places prefab copies under a parent.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AssetUtils
{
    private static readonly Dictionary<string, GameObject> cachedViews = new Dictionary<string, GameObject>();

    /// <summary>The view prefab at path; with cache set, it is kept for later calls.</summary>
    public static GameObject GetView(string path, Transform parent = null, bool cache = false)
    {
        GameObject view;
        if (cachedViews.TryGetValue(path, out view) && view)
        {
            return view;
        }
        view = Resources.Load<GameObject>("Views/" + path);
        if (cache)
        {
            cachedViews[path] = view;
        }
        return parent == null ? view : Object.Instantiate(view, parent);
    }

    public static GameObject GetGame(string path)
    {
        return Resources.Load<GameObject>("Game/" + path);
    }

    public static Sprite GetSprite(string path)
    {
        return Resources.Load<Sprite>("Sprites/" + path);
    }

    public static GameObject AddViewByPrefab(GameObject prefab, GameObject parent)
    {
        return Object.Instantiate(prefab, parent.transform, false);
    }
}
