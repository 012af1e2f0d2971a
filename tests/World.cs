// Test helper: a fresh game world for each test, started through the host as a user starts it.
using System;
using System.Linq;
using BelmeRix;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class World
{
    /// <summary>Clears saved data, plug-in switches and singletons, then loads the game unless told not to.</summary>
    public static GameHost Start(bool load = true)
    {
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1;
        FyberPlugin.AdPlayer.Ready = false;
        FyberPlugin.AdPlayer.Rewarded = false;
        BillingStore.Paid = false;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Application.OpenedUrls.Clear();
        SceneManager.Loaded.Clear();
        Engine.Errors.Clear();
        var singletons = typeof(CNBGameController).Assembly.GetTypes()
            .Where(t => t.BaseType != null && t.BaseType.IsGenericType && t.BaseType.GetGenericTypeDefinition() == typeof(Singleton<>)).Append(typeof(EventLogger));
        foreach (var t in singletons)
            typeof(Singleton<>).MakeGenericType(t).GetField("instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        var host = new GameHost();
        if (load) host.Load();
        return host;
    }

    public static void NoErrors() => Assert.Empty(Engine.Errors.Select(e => e.ToString()));

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>() as T;

    public static CNBGameController Controller => MonoSingleton<CNBGameController>.Instance;
}
