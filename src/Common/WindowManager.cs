/*
 * Opens and closes the game's views by path. A view is a copy of its prefab placed under the
 * object named "Canvas", kept behind any open view of a higher layer, and found again by the
 * path it was opened with.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class WindowManager
{
    private static readonly Dictionary<string, GameObject> openViews = new Dictionary<string, GameObject>();
    private static readonly Dictionary<GameObject, int> viewLayers = new Dictionary<GameObject, int>();

    public static Vector2 GetDesignResolution()
    {
        return new Vector2(750, 1334);
    }

    /// <summary>Opens the view at path, or returns it when it is already open.</summary>
    public static GameObject ShowView(string path, int layer = 0)
    {
        var view = GetView(path);
        if (view)
        {
            return view;
        }
        var canvas = GameObject.Find("Canvas");
        view = Object.Instantiate(AssetUtils.GetView(path), canvas ? canvas.transform : null, false);
        view.name = path.Substring(path.LastIndexOf('/') + 1);
        openViews[path] = view;
        viewLayers[view] = layer;
        var above = openViews.Values.Where(v => v && v != view && viewLayers[v] > layer && v.transform.parent == view.transform.parent)
            .Select(v => v.transform.GetSiblingIndex()).DefaultIfEmpty(int.MaxValue).Min();
        view.transform.SetSiblingIndex(above);
        return view;
    }

    public static GameObject GetView(string path)
    {
        GameObject view;
        return openViews.TryGetValue(path, out view) && view ? view : null;
    }

    public static void CloseView(string path)
    {
        var view = GetView(path);
        openViews.Remove(path);
        if (view)
        {
            viewLayers.Remove(view);
            Object.Destroy(view);
        }
    }
}
