// Stand-ins for the outside plug-ins src/ calls: the analytics logger (records events), the ad
// network FyberPlugin (no ad is ever ready unless a test says so), remote config GiftClient (read
// from a local settings value), TapticPlugin haptics (no-op), ProCamera2D's shake (records the
// preset) and fastJSON, which hands on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Analytics logger: keeps every event it is given, newest last.</summary>
public class EventLogger
{
    public readonly List<string> Events = new List<string>();
    public void LogEvent(string category, string action, string label, Dictionary<string, object> extra = null) =>
        Events.Add($"{category}/{action}/{label}");
    public void OnGameBuy(string item, int count, int price) => Events.Add($"buy/{item}/{count}/{price}");
    public void OnFailGameLevel(string level) => Events.Add($"fail/{level}");
    public void calEvent(string category, string action, string label, int value) => Events.Add($"{category}/{action}/{label}/{value}");
}

namespace FyberPlugin
{
    /// <summary>Rewarded and interstitial ads. The stand-in has none to show unless a test sets Ready.</summary>
    public static class AdPlayer
    {
        public static bool Ready;
        public static bool Rewarded;
        public static bool IsRewardedVideoReady() => Ready;
        public static bool IsInterstitialReady() => Ready;
        /// <summary>Plays a rewarded video; the callback says whether the reward was earned.</summary>
        public static void ShowRewardedVideo(Action<bool> finished) => finished(Ready && Rewarded);
        public static void ShowInterstitial(Action closed) => closed();
    }
}

namespace GiftClient
{
    public class LikeBonusRequirement { public int level; }
    public class LikeBonus { public bool enable; public int reward; public LikeBonusRequirement effect_requirement = new LikeBonusRequirement(); }
    public class BonusConfig { public LikeBonus like_bonus; }
    public class RemoteConfig { public BonusConfig bonus_config = new BonusConfig(); }

    /// <summary>Remote config as last fetched; the stand-in reads the JSON kept under a settings key.</summary>
    public class GiftConfigCache
    {
        public const string SettingsKey = "GiftRemoteConfig";
        public static readonly GiftConfigCache Instance = new GiftConfigCache();
        public RemoteConfig RemoteConfig
        {
            get
            {
                var json = PlayerPrefs.GetString(SettingsKey, "");
                return string.IsNullOrEmpty(json) ? null : fastJSON.JSON.ToObject<RemoteConfig>(json);
            }
        }
    }
}

namespace fastJSON
{
    public static class JSON
    {
        public static T ToObject<T>(string json) => Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        public static string ToJSON(object o) => Newtonsoft.Json.JsonConvert.SerializeObject(o);
    }
}

namespace TapticPlugin
{
    public enum ImpactFeedback { Light, Medium, Heavy }
    /// <summary>Haptics: there is no device, so an impact only counts.</summary>
    public static class TapticManager
    {
        public static int Impacts;
        public static void Impact(ImpactFeedback feedback) => Impacts++;
    }
}

namespace Com.LuisPedroFonseca.ProCamera2D
{
    /// <summary>Camera shake: there is no camera, so it records the preset asked for.</summary>
    public class ProCamera2DShake
    {
        public static readonly ProCamera2DShake Instance = new ProCamera2DShake();
        public readonly List<string> Shakes = new List<string>();
        public void Shake(string preset) => Shakes.Add(preset);
    }
}
