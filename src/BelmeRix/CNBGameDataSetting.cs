/*
 * The game's tuning: ball sizes and physics per size, hit and scale animation values, the drop
 * of coins and gems by level progress, and the plane mode's level settings.
 */
using System;
using System.Collections.Generic;
using CNBData;
using CNBGameModel;
using UnityEngine;

namespace BelmeRix
{
    public static class CNBGameDataSetting
    {
        /// <summary>The screen in design units: design height, width by the screen's aspect.</summary>
        public static Vector2 ScreenBorderSize
        {
            get
            {
                var scale = Screen.height / WindowManager.GetDesignResolution().y;
                return new Vector2(Screen.width / scale, Screen.height / scale);
            }
        }

        public static readonly Color AfterBrickHitGunCarriageNormalColor = Color.white;
        public static readonly float BaseBulletFirePower = 1f;
        public static readonly float BigScale = 1.2f;
        public static readonly float SmallScale = 0.9f;

        /// <summary>Spin of every brick in degrees per second.</summary>
        public static readonly float BrickAllLifeAngleVelocity = 60f;

        /// <summary>Per size S, M, L, XL: bounce speed off the ground, gravity, entry time and diameter.</summary>
        public static readonly Vector2[] BrickBouncingSpeed = { new Vector2(1.5f, 8f), new Vector2(1.8f, 9f), new Vector2(2f, 10f), new Vector2(2.2f, 11f) };
        public static readonly float[] BrickFallDownGravityScale = { 0.6f, 0.7f, 0.8f, 0.9f };
        public static readonly float[] BrickInitialTranslationTime = { 1.5f, 1.8f, 2.1f, 2.4f };
        public static readonly float[] BrickSizeList = { 100f, 140f, 180f, 220f };

        public static readonly float HitBrickChangeSize = 0.9f;
        public static readonly float HitBrickChangeSizeTime = 0.05f;

        /// <summary>Coins a crash drops: 5 at the start of a level, up to 25 at its end.</summary>
        public static int GetBrickSplitDropCoinTotalValueByPercent(float percent)
        {
            return 5 + (int)(Mathf.Clamp01(percent) * 20);
        }

        /// <summary>A crash drops one gem with a chance of a fifth of the level progress.</summary>
        public static List<float> GetBrickSplitDropGemByPercent(float percent)
        {
            var gems = new List<float>();
            if (UnityEngine.Random.value < Mathf.Clamp01(percent) * 0.2f)
            {
                gems.Add(1);
            }
            return gems;
        }

        /// <summary>Lowest (x) and highest (y) plane brick number of the current level.</summary>
        public static Vector2 GetMinAndMaxPlaneModeBrickScoreAtCurLevel()
        {
            var level = MonoSingleton<CNBGameData>.Instance.GameLevel;
            return new Vector2(5 + 3 * (level - 1), 20 + 10 * (level - 1));
        }

        /// <summary>Which fifth of the level the crash count is in, 0 to 4.</summary>
        public static int GetSinglePlanePartByPercent(int cur, int max)
        {
            return max <= 0 ? 0 : Math.Min(Math.Max(cur * 5 / max, 0), 4);
        }

        /// <summary>Brick number for a part: the level's lowest at part 0, its highest at part 4.</summary>
        public static float GetSinglePlaneScoreByPart(int part)
        {
            var range = GetMinAndMaxPlaneModeBrickScoreAtCurLevel();
            return range.x + (range.y - range.x) * part / 4f;
        }

        /// <summary>Speed ratio of falling bricks, faster in each part of the level.</summary>
        public static float GetSinglePlaneDownSpeedByPart(int part)
        {
            return 0.2f + 0.05f * part;
        }

        /// <summary>Levels 1 to 200: fewer small and more big bricks, and more crashes to pass, as levels rise.</summary>
        public static readonly Dictionary<int, CNBPlaneBrickSizeArrangeModel> PlaneModeBrickSizeArrangeModelConfig = BuildArrangeConfig();

        private static Dictionary<int, CNBPlaneBrickSizeArrangeModel> BuildArrangeConfig()
        {
            var config = new Dictionary<int, CNBPlaneBrickSizeArrangeModel>();
            for (var level = 1; level <= 200; level++)
            {
                config[level] = new CNBPlaneBrickSizeArrangeModel
                {
                    Ssize = Mathf.Max(6 - level / 10, 2),
                    Msize = 3 + level / 20,
                    Lsize = 1 + level / 15,
                    XLsize = level / 25,
                    Pass = 30 + 2 * level,
                };
            }
            return config;
        }

        /// <summary>The level at which each special plane brick first shows.</summary>
        public static readonly Dictionary<int, CNBPlaneBrickShowLevelModel> PlaneBrickShowLevelConfigModel = new Dictionary<int, CNBPlaneBrickShowLevelModel>
        {
            { 2, new CNBPlaneBrickShowLevelModel { PrefabName = CNBGameViewConst.PlaneSateliteBrick } },
            { 3, new CNBPlaneBrickShowLevelModel { PrefabName = CNBGameViewConst.PlaneStoneBrick } },
            { 4, new CNBPlaneBrickShowLevelModel { PrefabName = CNBGameViewConst.PlaneIceBrick } },
            { 8, new CNBPlaneBrickShowLevelModel { PrefabName = CNBGameViewConst.PlaneSnowBrick } },
            { 9, new CNBPlaneBrickShowLevelModel { PrefabName = CNBGameViewConst.PlaneUnknownBrick } },
            { 11, new CNBPlaneBrickShowLevelModel { PrefabName = CNBGameViewConst.PlanePopoBrick } },
            { 12, new CNBPlaneBrickShowLevelModel { PrefabName = CNBGameViewConst.PlaneDefenseBrick } },
        };
    }
}
