/*
 * Posts named notifications to observers. An observer registers a component under a name, and a
 * post calls the component's method of that same name, passing the Notification when the method
 * takes one argument.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class NotificationCenter
{
    public class Notification
    {
        public Component sender;
        public string name;
        public Hashtable data;
    }

    private static NotificationCenter defaultCenter;
    public static NotificationCenter DefaultCenter
    {
        get { return defaultCenter ?? (defaultCenter = new NotificationCenter()); }
    }

    private readonly Dictionary<string, List<Component>> observers = new Dictionary<string, List<Component>>();

    public void AddObserver(Component observer, string name)
    {
        if (!observers.ContainsKey(name))
        {
            observers[name] = new List<Component>();
        }
        if (!observers[name].Contains(observer))
        {
            observers[name].Add(observer);
        }
    }

    public void RemoveObserver(Component observer, string name)
    {
        if (observers.ContainsKey(name))
        {
            observers[name].Remove(observer);
        }
    }

    public void PostNotification(Component sender, string name, Hashtable data = null)
    {
        if (!observers.ContainsKey(name))
        {
            return;
        }
        var notification = new Notification { sender = sender, name = name, data = data };
        foreach (var observer in observers[name].ToArray())
        {
            // Observers destroyed without removing themselves are dropped here.
            if (!observer)
            {
                observers[name].Remove(observer);
                continue;
            }
            var method = observer.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null)
            {
                method.Invoke(observer, method.GetParameters().Length == 1 ? new object[] { notification } : null);
            }
        }
    }
}
