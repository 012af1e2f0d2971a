/*
 * The player's saved data: wallet, equipped skins, the shared bullet price and the vibration
 * switch, all kept in PlayerPrefs.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace CNBData
{
    public enum UnlockItemType
    {
        Coin,
        Diamond,
    }

    public class CNBDataMananger : Singleton<CNBDataMananger>
    {
        /// <summary>Raised after every change of the diamond count.</summary>
        public event Action OnDiamondChange;

        public int Coin
        {
            get { return PlayerPrefs.GetInt("Coin", 0); }
            set { PlayerPrefs.SetInt("Coin", value); }
        }

        public int Diamond
        {
            get { return PlayerPrefs.GetInt("Diamond", 0); }
            set
            {
                PlayerPrefs.SetInt("Diamond", value);
                if (OnDiamondChange != null)
                {
                    OnDiamondChange();
                }
            }
        }

        public int CurrentCannonSkinID
        {
            get { return PlayerPrefs.GetInt("CurrentCannonSkinID", 1); }
            set { PlayerPrefs.SetInt("CurrentCannonSkinID", value); }
        }

        /// <summary>Key of the equipped cannon in the skin manager's cannon table.</summary>
        public int CurrentCannonIDIndex
        {
            get { return CurrentCannonSkinID; }
        }

        public int CurrentBulletSkinID
        {
            get { return PlayerPrefs.GetInt("CurrentBulletSkinID", 101); }
            set { PlayerPrefs.SetInt("CurrentBulletSkinID", value); }
        }

        public int CurrentMapSkinID
        {
            get { return PlayerPrefs.GetInt("CurrentMapSkinID", 201); }
            set { PlayerPrefs.SetInt("CurrentMapSkinID", value); }
        }

        /// <summary>Price of the next bullet skin; the store raises it after each purchase.</summary>
        public int CurrentBulletPrice
        {
            get { return PlayerPrefs.GetInt("CurrentBulletPrice", 1600); }
            set { PlayerPrefs.SetInt("CurrentBulletPrice", value); }
        }

        public bool VibrateStatu
        {
            get { return PlayerPrefs.GetInt("VibrateStatu", 1) == 1; }
            set { PlayerPrefs.SetInt("VibrateStatu", value ? 1 : 0); }
        }

        /// <summary>
        /// Abbreviated, 1500 shows 1.5K and 2000000 shows 2M; otherwise thousands are grouped, so
        /// 1600 shows 1,600.
        /// </summary>
        public string NumberFormat(long number, bool abbreviate = true)
        {
            if (abbreviate && Math.Abs(number) >= 1000000)
            {
                return (number / 1000000f).ToString("0.#", CultureInfo.InvariantCulture) + "M";
            }
            if (abbreviate && Math.Abs(number) >= 1000)
            {
                return (number / 1000f).ToString("0.#", CultureInfo.InvariantCulture) + "K";
            }
            return number.ToString("#,0", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>Level progress and records.</summary>
    public class CNBGameData : MonoSingleton<CNBGameData>
    {
        /// <summary>Timed boosts that have an icon on the double status view.</summary>
        public readonly System.Collections.Generic.List<CNBTimeLimitAdditionFunctionManager.DoubleFunctionType> doubleFunctionTypeList =
            new System.Collections.Generic.List<CNBTimeLimitAdditionFunctionManager.DoubleFunctionType>();

        /// <summary>A new level starts with no failed tries.</summary>
        public int GameLevel
        {
            get { return PlayerPrefs.GetInt("GameLevel", 1); }
            set
            {
                PlayerPrefs.SetInt("GameLevel", value);
                CurLevelPlayGameFailTimes = 0;
            }
        }

        public int BestScore
        {
            get { return PlayerPrefs.GetInt("BestScore", 0); }
            set { PlayerPrefs.SetInt("BestScore", value); }
        }

        public int CurLevelPlayGameFailTimes
        {
            get { return PlayerPrefs.GetInt("CurLevelPlayGameFailTimes", 0); }
            set { PlayerPrefs.SetInt("CurLevelPlayGameFailTimes", value); }
        }
    }

    /// <summary>Records kept per calendar day.</summary>
    public class CNBDailyFunctionDataManager : MonoSingleton<CNBDailyFunctionDataManager>
    {
        private static string Today
        {
            get { return DateTime.Now.ToString("yyyyMMdd"); }
        }

        /// <summary>The best score of today; a new day starts at 0.</summary>
        public int DailyScore
        {
            get { return PlayerPrefs.GetInt("DailyScore" + Today, 0); }
            set { PlayerPrefs.SetInt("DailyScore" + Today, value); }
        }
    }

    public class CNBUpgradeManager : Singleton<CNBUpgradeManager>
    {
        /// <summary>Bullet power of the bought upgrade level, 1 at the start.</summary>
        public float CurPowerProperty()
        {
            return PlayerPrefs.GetInt("PowerLevel", 1);
        }
    }
}
