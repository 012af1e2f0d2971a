/*
 * Small UI helpers: a name lookup of an object's descendants and hex colour parsing.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class GameUIUtils
{
    /// <summary>
    /// Every descendant of root keyed by its name, depth first; when names repeat, the first one
    /// found is kept. The root itself is not included.
    /// </summary>
    public static Dictionary<string, GameObject> CollectAllGameObjects(GameObject root)
    {
        var all = new Dictionary<string, GameObject>();
        Collect(root.transform, all);
        return all;
    }

    private static void Collect(Transform parent, Dictionary<string, GameObject> all)
    {
        for (int i = 0; i < parent.childCount; i++)
        {
            var child = parent.GetChild(i);
            if (!all.ContainsKey(child.name))
            {
                all[child.name] = child.gameObject;
            }
            Collect(child, all);
        }
    }
}

public static class ColorUtil
{
    /// <summary>"#RRGGBB" or "#RRGGBBAA"; alpha is 1 when left out.</summary>
    public static Color HexToColor(this string hex)
    {
        hex = hex.TrimStart('#');
        float Part(int i) => int.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber) / 255f;
        return new Color(Part(0), Part(1), Part(2), hex.Length >= 8 ? Part(3) : 1f);
    }
}
