/*
 * Turns a smashed brick into coin and gem pickups. The drop total comes from the brick launcher's
 * crash progress through the game data settings and is split into coin denominations. Each pickup
 * is spawned from the pool on the main thread and parented under this object. The coin multiplier
 * and the magnet flag are cached from the time-limited bonus manager: they are read once in Awake,
 * then refreshed on the start and finish events, which Start subscribes to and OnDestroy removes.
 * Init clears spawned pickups, and GetCoinIcon returns a cached child object.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CNBData;

namespace BelmeRix
{
  public class CNBGameCoinCollectionLauncher : MonoSingleton<CNBGameCoinCollectionLauncher>
  {
    #region launcher

    /// <summary>
    /// Kind of pickup passed on to each spawned collection item.
    /// </summary>
    public enum DropType
    {
      Coin = 0x01,
      Gem = 0x02,
    }

    private Dictionary<string, GameObject> _allObjects;
    private bool _additionFunctionValueHasMagnet;
    /// <summary>
    /// Coin denominations, walked from the last entry to the first, so larger values should come
    /// later; with the single entry 5, every coin is worth 5 unless the total is below 5.
    /// </summary>
    private readonly List<int> _coinValueList = new List<int>{5};

    /// <summary>
    /// Multiplier on the number of coins spawned; 1 means no bonus is active.
    /// </summary>
    private float _additionFunctionValue = 1;

    // Use this for initialization
    void Awake()
    {
      MonoSingleton<CNBGameCoinCollectionLauncher>.instance = this;

      // Child objects keyed for lookup, used by GetCoinIcon.
      _allObjects = GameUIUtils.CollectAllGameObjects(gameObject);

      // Reads the current bonus state once before any event arrives, because Start only subscribes
      // to later changes.
      OnAdditionFunctionFinish(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.Coins);
      OnAdditionFunctionFinish(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.MagnetForce);
    }

    // Use this for initialization
    void Start ()
    {
      CNBTimeLimitAdditionFunctionManager.Instance.OnAdditionFunctionFinish += OnAdditionFunctionFinish;
      CNBTimeLimitAdditionFunctionManager.Instance.OnAdditionFunctionStart += OnAdditionFunctionStart;
    }

    void OnDestroy()
    {
      CNBTimeLimitAdditionFunctionManager.Instance.OnAdditionFunctionFinish -= OnAdditionFunctionFinish;
      CNBTimeLimitAdditionFunctionManager.Instance.OnAdditionFunctionStart -= OnAdditionFunctionStart;
    }

    void OnAdditionFunctionStart(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType type, long time)
    {
      ChangeAdditionFunction(type);
    }

    void OnAdditionFunctionFinish(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType type)
    {
      ChangeAdditionFunction(type);
    }

    void ChangeAdditionFunction(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType type)
    {
      if (type == CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.Coins)
      {
        _additionFunctionValue = CNBTimeLimitAdditionFunctionManager.Instance.AdditionFunctionValue(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.Coins);
        Debug.Log("[GameCoinCollectionLauncher] : _additionFunctionValue -> " + _additionFunctionValue);
      }
      if (type == CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.MagnetForce)
      {
        // The magnet counts as active only when the manager reports exactly 2 for it.
        _additionFunctionValueHasMagnet = 
          CNBTimeLimitAdditionFunctionManager.Instance.AdditionFunctionValue(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.MagnetForce) == 2;
        Debug.Log("[GameCoinCollectionLauncher] : _additionFunctionValueHasMagnet -> " + _additionFunctionValueHasMagnet);

      }
    }

    /// <summary>
    /// param scales the total before it is split: Launch passes 1 and GoldenLaunch passes 100.
    /// </summary>
    public void BaseLaunch(Vector2 position, int param = 1)
    {
      var totalCoinValue = CNBGameDataSetting.GetBrickSplitDropCoinTotalValueByPercent(
        CNBBrickLauncher.Instance.SmallBrickCrashProcess()) * param;
      Debug.Log("[GameCoinCollectionLauncher] : drop coin :-> " + totalCoinValue);
      for (var i = _coinValueList.Count - 1; i >= 0; i--)
      {
        var collectionCount = totalCoinValue / _coinValueList[i];
                
        // When the total is below this denomination, one coin carrying the whole total is dropped
        // instead; for example, a total of 3 gives one coin worth 3.
        var perCoinValue = collectionCount == 0 ? totalCoinValue : _coinValueList[i];
        collectionCount = collectionCount == 0 ? 1 : collectionCount;
        // The bonus multiplies the coin count, not the coin value, and the cast truncates. For
        // example, a total of 12 gives 12/5 = 2 coins of 5, which a 2x bonus turns into 4 and a
        // 1.5x bonus into 3.
        var curCollectionCount = (int)(collectionCount * _additionFunctionValue);
        LaunchSeveralItems(DropType.Coin, curCollectionCount, perCoinValue, position);
        totalCoinValue = totalCoinValue % _coinValueList[i];
        if (totalCoinValue <= 0) break;
      }

      // Gems come from the same crash progress, and each list entry spawns one gem of that value.
      var gems = CNBGameDataSetting.GetBrickSplitDropGemByPercent(
        CNBBrickLauncher.Instance.SmallBrickCrashProcess());
      if (gems.Count > 0)
      {
        Debug.Log("[GameCoinCollectionLauncher] : drop gem :-> " + gems.Count);
        gems.ForEach(gemValue =>
        {
          LaunchSeveralItems(DropType.Gem, 1, (int)gemValue, position);
        });
      }
    }

    public void Launch(Vector2 position)
    {
      BaseLaunch(position, 1);
    }

    public void GoldenLaunch(Vector2 position)
    {
      BaseLaunch(position, 100);
    }

    /// <summary>
    /// Uses the same split as BaseLaunch but without the scale parameter or the fallback for small
    /// totals, so a total below 5 yields no coins here. It waits one frame after each denomination
    /// that leaves a remainder.
    /// </summary>
    public IEnumerator RealLaunch(Vector2 position)
    {
      var totalCoinValue = CNBGameDataSetting.GetBrickSplitDropCoinTotalValueByPercent(
        CNBBrickLauncher.Instance.SmallBrickCrashProcess());
      Debug.Log("[GameCoinCollectionLauncher] : drop coin :-> " + totalCoinValue);
      for (var i = _coinValueList.Count - 1; i >= 0; i--)
      {
        var collectionCount = totalCoinValue / _coinValueList[i];
        var curCollectionCount = (int)(collectionCount * _additionFunctionValue);

        LaunchSeveralItems(DropType.Coin, curCollectionCount, _coinValueList[i], position);
        totalCoinValue = totalCoinValue % _coinValueList[i];
        if (totalCoinValue <= 0) break;
        yield return null;
      }

      var gems = CNBGameDataSetting.GetBrickSplitDropGemByPercent(
        CNBBrickLauncher.Instance.SmallBrickCrashProcess());
      if (gems.Count > 0)
      {
        Debug.Log("[GameCoinCollectionLauncher] : drop gem :-> " + gems.Count);
        gems.ForEach(gemValue =>
        {
          LaunchSeveralItems(DropType.Gem, 1, (int)gemValue, position);
        });
      }
    }

    private void LaunchSeveralItems(DropType type, int count, int coinValue, Vector2 position)
    {
      // One random side, 0 or 1, is picked per call and shared by every item in the batch.
      System.Random r = new System.Random();
      int isLeft = r.Next(0, 2);
      for (var i = 0; i < count; i++)
      {
        // Spawning is queued onto the main thread, where Unity objects must be created. SetParent
        // with false treats position as a local offset from this object.
        Loom.QueueOnMainThread(() =>
        {
          var go = TrashMan.spawn(
            CNBGameViewConst.CoinCollection,
            position,
            default(Quaternion)
          );
          go.transform.SetParent(transform, false);
          go.GetComponent<CNBGameCoinCollection>().Launch(type, coinValue, isLeft);
        });
      }
    }

    public void Init()
    {
      int count = transform.childCount;
      if (count <= 0)
      {
        return;
      }
      // Targets index 1 on each of count - 1 passes, so the child at index 0 is never despawned.
      for (int i = 1; i < count; ++i)
      {
        TrashMan.despawn(transform.GetChild(1).gameObject);
      }
    }

    public GameObject GetCoinIcon()
    {
      // Throws KeyNotFoundException if the dictionary has no "icon" key.
      return _allObjects["icon"];
    }

    #endregion
  }
}
