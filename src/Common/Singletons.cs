/*
 * The two singleton bases the game's managers derive from. MonoSingleton<T> finds the live
 * component of its type in the scene, or creates one on a new object named after the type, and
 * lets a subclass claim the slot in Awake. Singleton<T> holds one plain instance for the run.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

    public static T Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType<T>();
                if (!instance)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
            }
            return instance;
        }
    }
}

public class Singleton<T> where T : class, new()
{
    private static T instance;

    public static T Instance
    {
        get { return instance ?? (instance = new T()); }
    }
}
