/*
 * The skin tables of the store: cannons, bullets and background maps with their prices and
 * bonuses, and the list of skins the player owns, kept in PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CNBView
{
    public class CNBSkinManager : Singleton<CNBSkinManager>
    {
        /// <summary>
        /// One skin. Type 1 is paid in coins and type 2 in diamonds; the bonuses are percentages.
        /// Maps also carry their side-shade colour, a dark-background flag and the particle shown
        /// when a brick splits ("0" for none).
        /// </summary>
        public class SkinCondition
        {
            public int ID;
            public string Name;
            public int Type = 1;
            public int UnlockNumber;
            public string Description;
            public int FireSpeed;
            public int FirePower;
            public int Coins;
            public string ShadowColor = "#000000";
            public bool IsBlack;
            public string BrickParticle = "0";
        }

        public readonly Dictionary<int, SkinCondition> CannonConditionDic = new Dictionary<int, SkinCondition>
        {
            { 1, new SkinCondition { ID = 1, Name = "Cannon1" } },
            { 2, new SkinCondition { ID = 2, Name = "Cannon2", UnlockNumber = 2000, FireSpeed = 10 } },
            { 3, new SkinCondition { ID = 3, Name = "Cannon3", Type = 2, UnlockNumber = 50, FirePower = 20 } },
            { 4, new SkinCondition { ID = 4, Name = "Cannon4", Type = 2, FireSpeed = 20, FirePower = 30, Coins = 20 } },
        };

        /// <summary>The cannons the store lists; the VIP cannon leaves it when VIP is switched off.</summary>
        public readonly Dictionary<int, SkinCondition> CannonShowInStoreDic;

        public readonly Dictionary<int, SkinCondition> BulletConditionDic = new Dictionary<int, SkinCondition>
        {
            { 101, new SkinCondition { ID = 101, Name = "Bullet1" } },
            { 102, new SkinCondition { ID = 102, Name = "Bullet2" } },
            { 103, new SkinCondition { ID = 103, Name = "Bullet3" } },
        };

        public readonly Dictionary<int, SkinCondition> MapConditionDic = new Dictionary<int, SkinCondition>
        {
            { 201, new SkinCondition { ID = 201, Name = "Day", ShadowColor = "#3B7BC4" } },
            { 202, new SkinCondition { ID = 202, Name = "Night", UnlockNumber = 3000, ShadowColor = "#101830", IsBlack = true } },
            { 203, new SkinCondition { ID = 203, Name = "Watercolor", Type = 2, UnlockNumber = 80, ShadowColor = "#C46A9B", BrickParticle = "watercolor" } },
        };

        /// <summary>Owned skin IDs; the first cannon, bullet and map are owned from the start.</summary>
        public readonly List<int> UnlockedSkinIdList;

        public CNBSkinManager()
        {
            CannonShowInStoreDic = new Dictionary<int, SkinCondition>(CannonConditionDic);
            UnlockedSkinIdList = PlayerPrefs.GetString("UnlockedSkinIdList", "1,101,201").Split(',').Select(int.Parse).ToList();
        }

        public void AddUnlockedSkinName(int id)
        {
            if (!UnlockedSkinIdList.Contains(id))
            {
                UnlockedSkinIdList.Add(id);
                PlayerPrefs.SetString("UnlockedSkinIdList", string.Join(",", UnlockedSkinIdList));
            }
        }

        public bool BGIsBlack(int mapId)
        {
            return MapConditionDic[mapId].IsBlack;
        }

        public string GetCurMapBrickParticle()
        {
            return MapConditionDic[CNBData.CNBDataMananger.Instance.CurrentMapSkinID].BrickParticle;
        }

        public void RemoveVipCannonWhenVipSwitchFalse()
        {
            CannonShowInStoreDic.Remove(CNBRoot.CNBSubscribeVIPManager.Instance.VipCannonID);
        }
    }
}
