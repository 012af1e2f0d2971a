/*
 * Timing helpers of the game: delayed calls, a queue of work for the main thread, the UTC clock
 * in milliseconds, the sound player's record of playing clips and the mode list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DelayInvokeUtils : MonoSingleton<DelayInvokeUtils>
{
    public static IEnumerator DelayToInvokeDo(Action action, float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        action();
    }

    public void DelayInvoke(Action action, float delaySeconds)
    {
        StartCoroutine(DelayToInvokeDo(action, delaySeconds));
    }
}

/// <summary>
/// Runs queued actions on the main thread in its next Update.
/// </summary>
public class Loom : MonoSingleton<Loom>
{
    private readonly List<Action> queued = new List<Action>();

    public static void QueueOnMainThread(Action action)
    {
        lock (Instance.queued)
        {
            Instance.queued.Add(action);
        }
    }

    void Update()
    {
        Action[] running;
        lock (queued)
        {
            running = queued.ToArray();
            queued.Clear();
        }
        foreach (var action in running)
        {
            action();
        }
    }
}

/// <summary>
/// Plays the game's sound clips by name; with no audio device the playing clips are only kept
/// in a list.
/// </summary>
public static class HQSound
{
    public static readonly List<string> Playing = new List<string>();

    public static void PlaySound(string clip)
    {
        Playing.Add(clip);
    }

    public static void StopAudio(string clip)
    {
        Playing.Remove(clip);
    }
}

public class CNBGameModeConfig
{
    public enum CNBGameModeType
    {
        Cannon,
        Popodino,
        Plane,
    }
}

namespace Utils
{
    public static class TimeUtils
    {
        public static long GetCurrentUTCMilliSeconds()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }
    }
}
