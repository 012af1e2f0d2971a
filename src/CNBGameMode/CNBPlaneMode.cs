/*
 * Runs the plane mode's brick spawning. Init builds a weighted bag of brick sizes and the
 * per-level wait times, picks this level's two satellite prefabs, and sets the crash counts at
 * which golden and special bricks appear. StartLaunch then runs two coroutines that drop bricks
 * from the top and from the sides while the game status is Gaming. Each launch draws a size, a
 * position, a speed scaled by level progress and a roll from 1 to 200; the roll, gated by level,
 * decides whether a normal or special prefab is spawned through TrashMan. Crash callbacks advance
 * _curBrickCount, which drives the scheduled golden and special launches and the progress-based
 * score and speed. The shared hasSnow flag doubles wait times and halves new velocities until the
 * timer in SlowAllBricks clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CNBData;
using BelmeRix;
using CNBGameModel;
using CNBRoot;
using UnityEngine;
using Utils;
using Object = UnityEngine.Object;
using Random = System.Random;

namespace CNBGameMode
{
    /// <summary>
    /// Init must run before StartLaunch, because the launch coroutines read _levelBricksList, rand
    /// and the wait objects that Init creates.
    /// </summary>
    public class CNBPlaneMode : CNBGameModeBase
    {
        private long _lastLaunchTime;
        private long _lastBrickCrashTime;
        /// <summary>
        /// Weighted bag of size indices 0 to 3, with one entry per copy added by MakeRandomGrab;
        /// GrabBricks draws from it uniformly.
        /// </summary>
        private List<int> _levelBricksList;
        /// <summary>
        /// Brick total for the level, taken from the arrangement's Pass; it bounds where golden and
        /// special bricks are scheduled and is the denominator for the progress part.
        /// </summary>
        private int _maxBrickCount;
        /// <summary>
        /// Counts crashes, plus 2 for each golden brick; AfterSmallBricksCrash compares it by
        /// equality against the scheduled indices.
        /// </summary>
        private int _curBrickCount;
        private bool _canLaunchBrick;
        /// <summary>
        /// Handles kept so StartLaunch can stop a running loop before starting another, which keeps
        /// at most one of each loop alive.
        /// </summary>
        private Coroutine topCoroutine;
        private Coroutine lrCoroutine;
        private Random rand;
        /// <summary>
        /// Base downward speed for top launches; Launch multiplies it by the progress ratio.
        /// </summary>
        private float speedTopY = 10f;
        /// <summary>
        /// Base speeds for side launches and for the sideways third of top launches.
        /// </summary>
        private Vector2 speedXY = new Vector2(7f, 7f);
        /// <summary>
        /// Row 0 holds the inclusive minimum and row 1 the maximum brick size for each size index,
        /// so size index 2 draws between 170 and 200.
        /// </summary>
        private readonly int[][] BrickSizeList = new int[2][] {
            new int[]{100,140,170,200},
            new int[]{140,170,200,230}
            };
        /// <summary>
        /// Init takes the first level satellite from entries 0 to 4 and the second from entries 5
        /// to 9, so the two picks never coincide.
        /// </summary>
        private readonly string[] SateliteBrickList = new string[] {
            "CNBPlaneKnifeBrick",
            "CNBPlaneNoMoveBrick",
            "CNBPlaneSateliteBallBrick",
            "CNBPlaneSateliteDiamondBrick",
            "CNBPlaneSateliteRoundBallBrick",
            "CNBPlaneSateliteTriangleBrick",
            "CNBPlaneSateliteTwoTriangleBrick",
            "CNBPlaneSateliteWindBrick",
            "CNBPlaneSelfRotateBrick",
            "CNBPlaneWingBrick"};
        /// <summary>
        /// The two satellite prefab names for this level; the satellite branch of Launch spawns one
        /// of them at random.
        /// </summary>
        private string[] SateliteBrickListCurrentLevel = new string[2];
        /// <summary>
        /// Crash count at which a golden brick is launched; any value not above 0 means none is
        /// scheduled.
        /// </summary>
        private int goldenBrickIndex = -1;
        private string specialBrickName;
        /// <summary>
        /// Crash counts for the two special-brick launches; a value not above 0 disables a slot,
        /// and that is how a slot is switched off after it fires.
        /// </summary>
        private int[] specialBrickIndex = new int[2] { -1, -2};
        /// <summary>
        /// While true, the coroutines use the doubled waits and OperateSpeed halves new velocities;
        /// SlowAllBricks sets and clears it.
        /// </summary>
        private bool hasSnow = false;
        /// <summary>
        /// Waits built once in Init from the level; each coroutine picks the plain or snow variant
        /// on every pass of its loop.
        /// </summary>
        private WaitForSeconds topCreateBallRate;
        private WaitForSeconds lrCreateBallRate;
        private WaitForSeconds topCreateBallRateWithSnow;
        private WaitForSeconds lrCreateBallRateWithSnow;
        /// <summary>
        /// Edge a brick enters from; Left and Right start off screen and move diagonally inward.
        /// </summary>
        private enum BrickPosition
        {
            Top,
            Left,
            Right,
        }

        public override void Init()
        {
            // The indexer assumes the arrangement config has an entry for the current GameLevel.
            var brickArrangeModel = CNBGameDataSetting.PlaneModeBrickSizeArrangeModelConfig[MonoSingleton<CNBGameData>.Instance.GameLevel];
            // The list is reused across levels and emptied, so sizes from the previous level do
            // not carry over.
            if (_levelBricksList == null)
            {
                _levelBricksList = new List<int>();
            }
            if (_levelBricksList.Count > 0)
            {
                _levelBricksList.Clear();
            }
            // Fresh generator on every Init; Launch, the top loop and all scheduling draws use it.
            rand = new Random();

            // 关卡随机卫星砖块
            SateliteBrickListCurrentLevel[0] = SateliteBrickList[rand.Next(SateliteBrickList.Length / 2)];
            // Next(5, 10) yields indices 5 to 9.
            SateliteBrickListCurrentLevel[1] = SateliteBrickList[rand.Next(SateliteBrickList.Length / 2, SateliteBrickList.Length)];

            // 顶部发射砖块频率，随等级提高而减少，最小为 0.3 s 每块砖块
            topCreateBallRate = new WaitForSeconds(1f * Mathf.Max(1f - MonoSingleton<CNBGameData>.Instance.GameLevel / 100f, 0.3f));
            topCreateBallRateWithSnow = new WaitForSeconds(2f * Mathf.Max(1f - MonoSingleton<CNBGameData>.Instance.GameLevel / 100f, 0.3f));
            // 左右侧发射砖块频率，随等级提高而减少，最小为 1.2 s 每块砖块
            lrCreateBallRate = new WaitForSeconds(4f * Mathf.Max(1f - MonoSingleton<CNBGameData>.Instance.GameLevel / 100f, 0.3f));
            lrCreateBallRateWithSnow = new WaitForSeconds(8f * Mathf.Max(1f - MonoSingleton<CNBGameData>.Instance.GameLevel / 100f, 0.3f));

            // Counts of 6, 3, 1 and 0 put 6 zeros, 3 ones and 1 two in the bag, so a small brick
            // comes 6 times in 10. At least one count must be positive, or GrabBricks indexes an
            // empty list.
            MakeRandomGrab(brickArrangeModel.Ssize, 0);
            MakeRandomGrab(brickArrangeModel.Msize, 1);
            MakeRandomGrab(brickArrangeModel.Lsize, 2);
            MakeRandomGrab(brickArrangeModel.XLsize, 3);

            // Pass is written to the launcher and read back as this level's brick total; the crash
            // count restarts at zero, with no golden brick scheduled.
            CNBBrickLauncher.Instance.MaxSmallBrickCount = brickArrangeModel.Pass;
            _maxBrickCount = CNBBrickLauncher.Instance.MaxSmallBrickCount;
            _curBrickCount = 0;
            goldenBrickIndex = -1;
            // Golden bricks can appear only on levels 6, 9, 12 and so on, each with a 1 in 5
            // chance.
            if (MonoSingleton<CNBGameData>.Instance.GameLevel >= 6 && (MonoSingleton<CNBGameData>.Instance.GameLevel - 6) % 3 == 0&& rand.Next(5) == 0)
            {
                // The index falls in [total/2, total*3/4): a total of 40 gives 20 to 29.
                goldenBrickIndex = rand.Next(_maxBrickCount / 2, _maxBrickCount * 3 / 4);
            }

            // 计算飞机关卡变颜色阈值
            if (CNBBrickLauncher.Instance.BricksColorChangeLimit == null || CNBBrickLauncher.Instance.BricksColorChangeLimit.Length <= 0)
            {
                CNBBrickLauncher.Instance.BricksColorChangeLimit = new float[CNBBrickLauncher.Instance.BrickColorList.Count];
            }
            var planeLevelScoreRange = CNBGameDataSetting.GetMinAndMaxPlaneModeBrickScoreAtCurLevel();
            // Splits the level's score range evenly: a range of 100 to 500 with five colours gives
            // a step of 100 and thresholds of 100, 200, 300, 400 and 500.
            var planeLevelStep = (planeLevelScoreRange.y - planeLevelScoreRange.x) / (CNBBrickLauncher.Instance.BrickColorList.Count - 1);
            for (int i = 0; i < CNBBrickLauncher.Instance.BricksColorChangeLimit.Length; i++)
            {
                CNBBrickLauncher.Instance.BricksColorChangeLimit[i] = (planeLevelScoreRange.x + planeLevelStep * i);
            }

            CNBGameToolsLauncher.Instance.InitRandomNum();

            // Levels listed in the show config get two scheduled special bricks of the configured
            // prefab; other levels clear the name, so AfterSmallBricksCrash skips that part.
            if (CNBGameDataSetting.PlaneBrickShowLevelConfigModel.ContainsKey(MonoSingleton<CNBGameData>.Instance.GameLevel))
            {
                specialBrickName = CNBGameDataSetting.PlaneBrickShowLevelConfigModel[MonoSingleton<CNBGameData>.Instance.GameLevel].PrefabName;

                // The first slot falls in [1, total/2) and the second in [total/2, total-2); a
                // total of 40 gives 1 to 19 and 20 to 37. Random.Next throws when its upper bound
                // is below its lower bound, so the total must be at least 3 here.
                specialBrickIndex[0] = rand.Next(1, _maxBrickCount / 2);
                specialBrickIndex[1] = rand.Next(_maxBrickCount / 2, _maxBrickCount - 2);
            }
            else
            {
                specialBrickName = null;
            }
        }

        public override void StartLaunch()
        {
            _canLaunchBrick = true;
            _lastLaunchTime = TimeUtils.GetCurrentUTCMilliSeconds();
            _lastBrickCrashTime = TimeUtils.GetCurrentUTCMilliSeconds();

            // Stops any running loop first, so repeated calls never run two top loops at once.
            if (topCoroutine != null)
            {
                StopCoroutine(topCoroutine);
                topCoroutine = null;
            }
            // Each loop checks for Gaming before its first wait, so this must be called once the
            // status is Gaming, or the loop ends at once.
            topCoroutine = StartCoroutine(LaunchFromTop());
            if (lrCoroutine != null)
            {
                StopCoroutine(lrCoroutine);
                lrCoroutine = null;
            }
            lrCoroutine = StartCoroutine(LaunchFromLeftRight());
        }

        public override void ReStartLaunch()
        {
            StartLaunch();
        }

        /// <summary>
        /// Stops both launch loops as StartLaunch does, but leaves _canLaunchBrick and the
        /// timestamps unchanged.
        /// </summary>
        public override void StopLaunch()
        {
            if (topCoroutine != null)
            {
                StopCoroutine(topCoroutine);
                topCoroutine = null;
            }
            if (lrCoroutine != null)
            {
                StopCoroutine(lrCoroutine);
                lrCoroutine = null;
            }
        }

        /// <summary>
        /// Runs for each counted crash, whether called from outside or from AfterBigBricksCrash. It
        /// increments the count and fires any golden or special launch scheduled for exactly that
        /// count.
        /// </summary>
        public override void AfterSmallBricksCrash()
        {
            _curBrickCount++;
            // A count that moves past the index without landing on it, such as the +2 from a
            // golden brick, does not trigger the launch.
            if (goldenBrickIndex > 0 && goldenBrickIndex == _curBrickCount)
            {
                Launch(1, BrickPosition.Top, CNBPlaneBrick.CNBPlaneBrickType.Golden);
                // Disarming the slot makes the golden brick launch only once per Init.
                goldenBrickIndex = -1;
            }
            if (specialBrickName != null)
            {
                if (specialBrickIndex[0] > 0 && specialBrickIndex[0] == _curBrickCount)
                {
                    LaunchSpecialBrick(specialBrickName);
                    // Both -1 and -2 fail the > 0 guard, so each slot fires once.
                    specialBrickIndex[0] = -1;
                }
                else if (specialBrickIndex[1] > 0 && specialBrickIndex[1] == _curBrickCount)
                {
                    LaunchSpecialBrick(specialBrickName);
                    specialBrickIndex[1] = -2;
                }
            }
        }

        /// <summary>
        /// Maps the configured prefab name to a forced brick type and launches it from the top with
        /// size index 1; a name that matches none of the constants launches nothing.
        /// </summary>
        private void LaunchSpecialBrick(string PrefabName)
        {
            if (PrefabName.Equals(CNBGameViewConst.PlaneSateliteBrick))
            {
                Launch(1, BrickPosition.Top, CNBPlaneBrick.CNBPlaneBrickType.SateliteAround);
            }
            else if (PrefabName.Equals(CNBGameViewConst.PlaneStoneBrick))
            {
                Launch(1, BrickPosition.Top, CNBPlaneBrick.CNBPlaneBrickType.Stone);
            }
            else if (PrefabName.Equals(CNBGameViewConst.PlaneSnowBrick))
            {
                Launch(1, BrickPosition.Top, CNBPlaneBrick.CNBPlaneBrickType.Snow);
            }
            else if (PrefabName.Equals(CNBGameViewConst.PlaneUnknownBrick))
            {
                Launch(1, BrickPosition.Top, CNBPlaneBrick.CNBPlaneBrickType.Unknown);
            }
            else if (PrefabName.Equals(CNBGameViewConst.PlanePopoBrick))
            {
                Launch(1, BrickPosition.Top, CNBPlaneBrick.CNBPlaneBrickType.Split);
            }
            else if (PrefabName.Equals(CNBGameViewConst.PlaneIceBrick))
            {
                Launch(1, BrickPosition.Top, CNBPlaneBrick.CNBPlaneBrickType.Ice);
            }
            else if (PrefabName.Equals(CNBGameViewConst.PlaneDefenseBrick))
            {
                Launch(1, BrickPosition.Top, CNBPlaneBrick.CNBPlaneBrickType.Defense);
            }
        }

        void GrabBricks(BrickPosition brickPosition)
        {
            Debug.Log("[CNBBrickLauncher] GrabBricks: _curBrickCount -> " + _curBrickCount);
            // Uniform draw from the weighted bag; the value is a size index from 0 to 3 into
            // BrickSizeList.
            var brickSplitCount = _levelBricksList[rand.Next(_levelBricksList.Count)];
            Debug.Log("[CNBBrickLauncher] GrabBricks: brick size -> " + brickSplitCount);
            Launch(brickSplitCount, brickPosition);
        }

        // 顶部和侧边发射砖块
        void Launch(int splitCount, BrickPosition brickPosition = BrickPosition.Top, CNBPlaneBrick.CNBPlaneBrickType brickType = CNBPlaneBrick.CNBPlaneBrickType.Normal)
        {
            // The upper bound gets +1 because Random.Next excludes it, so size index 1 gives 140
            // to 170.
            var brickSize = rand.Next(BrickSizeList[0][splitCount], BrickSizeList[1][splitCount] + 1);
            var screenBorderSize = CNBGameDataSetting.ScreenBorderSize;
            // Half the border height plus half the brick size in centre-based coordinates: a
            // border height of 1920 and a size of 140 give a y of 1030, just above the top edge.
            var positionY = (screenBorderSize.y + brickSize) / 2;
            // A random offset within half the free width, mirrored to the left or right with equal
            // odds.
            float positionX = rand.Next((int)((screenBorderSize.x - brickSize) / 2));
            positionX = rand.Next(0, 2) == 0 ? positionX : -positionX;
            var v = new Vector2();

            // The progress part comes from crashes so far against the total; it sets both the
            // brick's score and its speed ratio.
            var partIndex = CNBGameDataSetting.GetSinglePlanePartByPercent(_curBrickCount, _maxBrickCount);
            var planeBrickScore = CNBGameDataSetting.GetSinglePlaneScoreByPart(partIndex);

            var ratio = CNBGameDataSetting.GetSinglePlaneDownSpeedByPart(partIndex);
            var isOutLaunch = false;
            switch (brickPosition)
            {
                case BrickPosition.Top:
                    // One top launch in three moves sideways at the horizontal speed and starts
                    // from the centre line.
                    if (rand.Next(3) == 0)
                    {
                        v.x = speedXY.x * ratio;
                        v.x = rand.Next(0, 2) == 0 ? v.x : -v.x;
                        positionX = 0;
                    }
                    v.y = -speedTopY * ratio;
                    break;
                case BrickPosition.Left:
                    isOutLaunch = true;
                    // Starts fully outside the edge, at a height from the centre up to a quarter
                    // of the border height, and moves inward and down.
                    positionX = -(screenBorderSize.x + brickSize) / 2;
                    positionY = rand.Next((int)(screenBorderSize.y / 4));
                    v.x = speedXY.x * ratio;
                    v.y = -speedXY.y * ratio;
                    break;
                case BrickPosition.Right:
                    isOutLaunch = true;
                    positionX = (screenBorderSize.x + brickSize) / 2;
                    positionY = rand.Next((int)(screenBorderSize.y / 4));
                    v.x = -speedXY.x * ratio;
                    v.y = -speedXY.y * ratio;
                    break;
            }

            // The roll picks the brick kind: 1 to 177 is normal (88.5%), 178 to 185 satellite, 186
            // and 187 stone, 188 and 189 snow, 190 unknown, 191 split, 192 ice, 193 and 194
            // defense, and 195 to 200 tool. Each special kind needs its minimum level and, except
            // tool, a top launch; otherwise a normal brick is launched.
            var id = rand.Next(1, 201);
            // Applies the snow halving to the base velocity before any branch below rewrites it.
            OperateSpeed(ref v);
            if (brickType == CNBPlaneBrick.CNBPlaneBrickType.Golden)
            {
                var obj = TrashMan.spawn(CNBGameViewConst.PlaneGoldenBrick, new Vector2(positionX, positionY));
                obj.transform.SetParent(CNBBrickLauncher.Instance.transform, false);
                // The fall speed is set after OperateSpeed, so snow does not slow the golden
                // brick's fall.
                v.y = -20f;
                obj.GetComponent<CNBPlaneBrick>().Launch(new CNBPlaneBrick.CNBPlaneBrickInfo()
                {
                    BrickType = CNBBrickBase.CNBBrickType.Diamond,
                    InitialNumber = planeBrickScore,
                    SplitCount = splitCount,
                    PlaneBrickType = CNBPlaneBrick.CNBPlaneBrickType.Golden,
                    BrickSizeNum = brickSize,
                }, v, isOutLaunch);
            }
            else if (brickType == CNBPlaneBrick.CNBPlaneBrickType.Split)
            {
                var obj = TrashMan.spawn(CNBGameViewConst.PlanePopoBrick, new Vector2(positionX, positionY));
                obj.transform.SetParent(CNBBrickLauncher.Instance.transform, false);
                v.y = -20f;
                obj.GetComponent<CNBPlaneBrick>().Launch(new CNBPlaneBrick.CNBPlaneBrickInfo()
                {
                    BrickType = CNBBrickBase.CNBBrickType.Ball,
                    InitialNumber = planeBrickScore,
                    SplitCount = splitCount,
                    PlaneBrickType = CNBPlaneBrick.CNBPlaneBrickType.Split,
                    BrickSizeNum = 190,
                }, v, isOutLaunch);
            }
            else
            {
                // A forced type overwrites the roll with an id inside its range, so the level and
                // top checks below still apply to it.
                if (brickType == CNBPlaneBrick.CNBPlaneBrickType.SateliteAround)
                {
                    id = 180;
                }
                else if (brickType == CNBPlaneBrick.CNBPlaneBrickType.Stone)
                {
                    id = 186;
                }
                else if (brickType == CNBPlaneBrick.CNBPlaneBrickType.Snow)
                {
                    id = 188;
                }
                else if (brickType == CNBPlaneBrick.CNBPlaneBrickType.Unknown)
                {
                    id = 190;
                }
                else if (brickType == CNBPlaneBrick.CNBPlaneBrickType.Split)
                {
                    id = 191;
                }
                else if (brickType == CNBPlaneBrick.CNBPlaneBrickType.Ice)
                {
                    id = 192;
                }
                else if (brickType == CNBPlaneBrick.CNBPlaneBrickType.Defense)
                {
                    id = 193;
                }
                if (id >= 1 && id <= 177)
                {
                    LaunchNormalBrick(new Vector2(positionX, positionY), planeBrickScore, splitCount, brickSize, v, isOutLaunch);
                }
                else if (id >= 178 && id <= 185)
                {
                    if (MonoSingleton<CNBGameData>.Instance.GameLevel >= 2 &&
                    brickPosition == BrickPosition.Top)
                    {
                        // The satellite starts within a fifth of the border width of the centre
                        // and falls straight down.
                        var offsetX = rand.Next(-(int)screenBorderSize.x / 5, (int)screenBorderSize.x / 5);
                        v.x = 0;
                        var obj = TrashMan.spawn(SateliteBrickListCurrentLevel[rand.Next(2)], new Vector2(offsetX, positionY));
                        obj.transform.SetParent(CNBBrickLauncher.Instance.transform, false);
                        obj.GetComponent<CNBPlaneBrick>().Launch(new CNBPlaneBrick.CNBPlaneBrickInfo()
                        {
                            BrickType = CNBBrickBase.CNBBrickType.Ball,
                            InitialNumber = planeBrickScore,
                            SplitCount = splitCount,
                            PlaneBrickType = CNBPlaneBrick.CNBPlaneBrickType.SateliteAround,
                            BrickSizeNum = brickSize,
                        }, v, isOutLaunch);
                    }
                    else
                    {
                        LaunchNormalBrick(new Vector2(positionX, positionY), planeBrickScore, splitCount, brickSize, v, isOutLaunch);
                    }
                }
                else if (id >= 186 && id <= 187)
                {
                    if (MonoSingleton<CNBGameData>.Instance.GameLevel >= 3 &&
                        brickPosition == BrickPosition.Top)
                    {
                        var obj = TrashMan.spawn(CNBGameViewConst.PlaneStoneBrick, new Vector2(positionX, positionY));
                        obj.transform.SetParent(CNBBrickLauncher.Instance.transform, false);
                        // Stone, snow, split and ice bricks are given a fixed size instead of the
                        // drawn one.
                        obj.GetComponent<CNBPlaneBrick>().Launch(new CNBPlaneBrick.CNBPlaneBrickInfo()
                        {
                            BrickType = CNBBrickBase.CNBBrickType.Ball,
                            InitialNumber = planeBrickScore,
                            SplitCount = splitCount,
                            PlaneBrickType = CNBPlaneBrick.CNBPlaneBrickType.Stone,
                            BrickSizeNum = 176,
                        }, v, isOutLaunch);
                    }
                    else
                    {
                        LaunchNormalBrick(new Vector2(positionX, positionY), planeBrickScore, splitCount, brickSize, v, isOutLaunch);
                    }
                }
                else if (id >= 188 && id <= 189)
                {
                    if (MonoSingleton<CNBGameData>.Instance.GameLevel >= 8 &&
                        brickPosition == BrickPosition.Top)
                    {
                        // Replaces the speed with 20 in the same directions, so the OperateSpeed
                        // call below is the only halving it gets; a zero component stays zero.
                        v.x = (v.x == 0 ? 0 : (v.x > 0 ? 20 : -20));
                        v.y = (v.y == 0 ? 0 : -20);
                        OperateSpeed(ref v);
                        var obj = TrashMan.spawn(CNBGameViewConst.PlaneSnowBrick, new Vector2(positionX, positionY));
                        obj.transform.SetParent(CNBBrickLauncher.Instance.transform, false);
                        obj.GetComponent<CNBPlaneBrick>().Launch(new CNBPlaneBrick.CNBPlaneBrickInfo()
                        {
                            BrickType = CNBBrickBase.CNBBrickType.Ball,
                            InitialNumber = planeBrickScore,
                            SplitCount = splitCount,
                            PlaneBrickType = CNBPlaneBrick.CNBPlaneBrickType.Snow,
                            BrickSizeNum = 190,
                        }, v, isOutLaunch);
                    }
                    else
                    {
                        LaunchNormalBrick(new Vector2(positionX, positionY), planeBrickScore, splitCount, brickSize, v, isOutLaunch);
                    }
                }
                else if (id == 190)
                {
                    if (MonoSingleton<CNBGameData>.Instance.GameLevel >= 9 &&
                        brickPosition == BrickPosition.Top)
                    {
                        v.x = (v.x == 0 ? 0 : (v.x > 0 ? 20 : -20));
                        v.y = (v.y == 0 ? 0 : -20);
                        OperateSpeed(ref v);
                        var obj = TrashMan.spawn(CNBGameViewConst.PlaneUnknownBrick, new Vector2(positionX, positionY));
                        obj.transform.SetParent(CNBBrickLauncher.Instance.transform, false);
                        obj.GetComponent<CNBPlaneBrick>().Launch(new CNBPlaneBrick.CNBPlaneBrickInfo()
                        {
                                BrickType = CNBBrickBase.CNBBrickType.Ball,
                                InitialNumber = planeBrickScore,
                                SplitCount = splitCount,
                                PlaneBrickType = CNBPlaneBrick.CNBPlaneBrickType.Stone,
                                BrickSizeNum = brickSize,
                        }, v, isOutLaunch);
                    }
                    else
                    {
                        LaunchNormalBrick(new Vector2(positionX, positionY), planeBrickScore, splitCount, brickSize, v, isOutLaunch);
                    }
                }
                else if (id == 191)
                {
                    if (MonoSingleton<CNBGameData>.Instance.GameLevel >= 11 &&
                        brickPosition == BrickPosition.Top)
                    {
                        v.x = (v.x == 0 ? 0 : (v.x > 0 ? 20 : -20));
                        v.y = (v.y == 0 ? 0 : -20);
                        OperateSpeed(ref v);
                        var obj = TrashMan.spawn(CNBGameViewConst.PlanePopoBrick, new Vector2(positionX, positionY));
                        obj.transform.SetParent(CNBBrickLauncher.Instance.transform, false);
                        obj.GetComponent<CNBPlaneBrick>().Launch(new CNBPlaneBrick.CNBPlaneBrickInfo()
                        {
                            BrickType = CNBBrickBase.CNBBrickType.Ball,
                            InitialNumber = planeBrickScore,
                            SplitCount = splitCount,
                            PlaneBrickType = CNBPlaneBrick.CNBPlaneBrickType.Split,
                            BrickSizeNum = 190,
                        }, v, isOutLaunch);
                    }
                    else
                    {
                        LaunchNormalBrick(new Vector2(positionX, positionY), planeBrickScore, splitCount, brickSize, v, isOutLaunch);
                    }
                }
                else if (id == 192)
                {
                    if (MonoSingleton<CNBGameData>.Instance.GameLevel >= 4 &&
                        brickPosition == BrickPosition.Top)
                    {
                        v.x = (v.x == 0 ? 0 : (v.x > 0 ? 20 : -20));
                        v.y = (v.y == 0 ? 0 : -20);
                        OperateSpeed(ref v);
                        var obj = TrashMan.spawn(CNBGameViewConst.PlaneIceBrick, new Vector2(positionX, positionY));
                        obj.transform.SetParent(CNBBrickLauncher.Instance.transform, false);
                        obj.GetComponent<CNBPlaneBrick>().Launch(new CNBPlaneBrick.CNBPlaneBrickInfo()
                        {
                            BrickType = CNBBrickBase.CNBBrickType.Ball,
                            InitialNumber = planeBrickScore,
                            SplitCount = splitCount,
                            PlaneBrickType = CNBPlaneBrick.CNBPlaneBrickType.Ice,
                            BrickSizeNum = 176,
                        }, v, isOutLaunch);
                    }
                    else
                    {
                        LaunchNormalBrick(new Vector2(positionX, positionY), planeBrickScore, splitCount, brickSize, v, isOutLaunch);
                    }
                }
                else if (id >= 193 && id <= 194)
                {
                    if (MonoSingleton<CNBGameData>.Instance.GameLevel >= 12 &&
                        brickPosition == BrickPosition.Top)
                    {
                        var obj = TrashMan.spawn(CNBGameViewConst.PlaneDefenseBrick, new Vector2(positionX, positionY));
                        obj.transform.SetParent(CNBBrickLauncher.Instance.transform, false);
                        obj.GetComponent<CNBPlaneBrick>().Launch(new CNBPlaneBrick.CNBPlaneBrickInfo()
                        {
                            BrickType = CNBBrickBase.CNBBrickType.Ball,
                            InitialNumber = planeBrickScore,
                            SplitCount = splitCount,
                            PlaneBrickType = CNBPlaneBrick.CNBPlaneBrickType.Defense,
                            BrickSizeNum = brickSize,
                        }, v, isOutLaunch);
                    }
                    else
                    {
                        LaunchNormalBrick(new Vector2(positionX, positionY), planeBrickScore, splitCount, brickSize, v, isOutLaunch);
                    }
                }
                else
                {
                    // Tool bricks are gated by level only, so they can also come from the sides.
                    if (MonoSingleton<CNBGameData>.Instance.GameLevel >= 10)
                    {
                        var obj = TrashMan.spawn(CNBGameViewConst.PlaneToolBrick, new Vector2(positionX, positionY));
                        obj.transform.SetParent(CNBBrickLauncher.Instance.transform, false);
                        obj.GetComponent<CNBPlaneBrick>().Launch(new CNBPlaneBrick.CNBPlaneBrickInfo()
                        {
                            BrickType = CNBBrickBase.CNBBrickType.Ball,
                            InitialNumber = planeBrickScore,
                            SplitCount = splitCount,
                            PlaneBrickType = CNBPlaneBrick.CNBPlaneBrickType.Tool,
                            BrickSizeNum = brickSize,
                        }, v, isOutLaunch);
                    }  
                    else
                    {
                        LaunchNormalBrick(new Vector2(positionX, positionY), planeBrickScore, splitCount, brickSize, v, isOutLaunch);
                    }
                }
            }
        }

        /// <summary>
        /// Halves both components while snow is active, so bricks launched during snow also move at
        /// half speed.
        /// </summary>
        void OperateSpeed(ref Vector2 velocity)
        {
            if (hasSnow)
            {
                velocity.x = velocity.x / 2;
                velocity.y = velocity.y / 2;
            }
        }

        // 普通砖块
        void LaunchNormalBrick(Vector2 position, float initialNumber, int splitCount, int brickSize, Vector2 velocity, bool outLaunch)
        {
            // The spawned object is parented without keeping its world position, so the position
            // is read in the launcher's local space.
            var obj = TrashMan.spawn(CNBGameViewConst.PlaneBrick, position);
            obj.transform.SetParent(CNBBrickLauncher.Instance.transform, false);
            var cnb_brick = obj.GetComponent<CNBPlaneBrick>();
            // The behaviour type is chosen 50/50 between Ball and Slide.
            cnb_brick.Launch(new CNBPlaneBrick.CNBPlaneBrickInfo()
            {
                BrickType = rand.Next(0, 2) == 0 ? 
                CNBBrickBase.CNBBrickType.Ball : CNBBrickBase.CNBBrickType.Slide,
                InitialNumber = initialNumber,
                SplitCount = splitCount,
                BrickSizeNum = brickSize,
            }, velocity, outLaunch);
        }
        // 命令砖块从顶部发射
        IEnumerator LaunchFromTop()
        {
            // The status is checked only here, before the wait, not before each batch.
            while (MonoSingleton<CNBGameController>.Instance.CurGameStatus == CNBGameStatus.Gaming)
            {
                yield return hasSnow ? topCreateBallRateWithSnow : topCreateBallRate;
                // The batch size is 1 to round(2 + level/20), capped at 5: level 0 gives 1 to 2,
                // level 40 gives 1 to 4, and level 60 and above gives 1 to 5.
                var batchSize = Mathf.Min(rand.Next(1, Mathf.RoundToInt(2f + MonoSingleton<CNBGameData>.Instance.GameLevel / 20f) + 1), 5);
                for (var i = 0; i < batchSize; i++)
                {
                    GrabBricks(BrickPosition.Top);
                    // Spreads a batch over successive frames, one brick per frame.
                    yield return null;
                }
            }
        }

        IEnumerator LaunchFromLeftRight()
        {
            // This local generator hides the field and is used only for the left or right choice.
            var rand = new System.Random();
            while (MonoSingleton<CNBGameController>.Instance.CurGameStatus == CNBGameStatus.Gaming)
            {
                yield return hasSnow ? lrCreateBallRateWithSnow : lrCreateBallRate;
                // The status is checked again after the wait, so no side brick launches if play
                // ended during it.
                if (MonoSingleton<CNBGameController>.Instance.CurGameStatus == CNBGameStatus.Gaming)
                {
                    GrabBricks(rand.Next(0, 2) == 0 ? BrickPosition.Left : BrickPosition.Right);
                }
            }
        }
        void MakeRandomGrab(int count, int value)
        {
            // A count of zero or less adds nothing.
            if (count > 0)
            {
                var bricks = new List<int>();
                for (var i = 0; i < count; i++)
                {
                    bricks.Add(value);
                }
                _levelBricksList.AddRange(bricks);
            }
        }

        /// <summary>
        /// Rewards apply only to bricks destroyed by a bullet; HitGun destruction only plays the
        /// split effect. The cast requires the brick's info to be a CNBPlaneBrickInfo.
        /// </summary>
        public override void AfterBigBricksCrash(CNBBrickBase cnbBrick, Vector3 position)
        {
            if (cnbBrick.destroyType == CNBBrickBase.CNBBrickDestroyType.Bullet)
            {
                var brickInfo = ((CNBPlaneBrick.CNBPlaneBrickInfo)cnbBrick.CurBrickInfo);
                switch (brickInfo.PlaneBrickType)
                {
                    case CNBPlaneBrick.CNBPlaneBrickType.Golden:
                        CNBGameCoinCollectionLauncher.Instance.GoldenLaunch(position);
                         // Adds 2 directly instead of calling AfterSmallBricksCrash, so scheduled
                         // launches are not checked for this crash.
                         _curBrickCount += 2;
                         MonoSingleton<CNBGameController>.Instance.ChangeUpGradeProcess(1);
                        break;
                    case CNBPlaneBrick.CNBPlaneBrickType.Tool:
                        CNBGameToolsLauncher.Instance.Launch(position, 0);
                        // Tool and default bricks count as crashes, which can trigger golden and
                        // special launches.
                        AfterSmallBricksCrash();
                        MonoSingleton<CNBGameController>.Instance.ChangeUpGradeProcess(1);
                        break;
                    case CNBPlaneBrick.CNBPlaneBrickType.Split:
                        // Spawns two pieces 150 units to the left and right, moving down and
                        // outward, each carrying the destroyed brick's previous number; this case
                        // adds no count and no progress.
                        for (var i = 0; i < 2; i++)
                        {
                            // The pieces carry the Split type themselves, so shooting one runs
                            // this case again.
                            var obj = TrashMan.spawn(CNBGameViewConst.PlanePopoBrick, i == 0 ? new Vector2(position.x - 150, position.y) : new Vector2(position.x + 150, position.y));
                            obj.transform.SetParent(CNBBrickLauncher.Instance.transform, false);
                            var cnb_brick = obj.GetComponent<CNBPlaneBrick>();
                            cnb_brick.Launch(new CNBPlaneBrick.CNBPlaneBrickInfo()
                            {
                                BrickType = CNBBrickBase.CNBBrickType.Ball,
                                InitialNumber = cnbBrick._oldNumber,
                                SplitCount = 1,
                                PlaneBrickType = CNBPlaneBrick.CNBPlaneBrickType.Split,
                                BrickSizeNum = 190,
                            }, i == 0 ? new Vector2(-5,-5) : new Vector2(5, -5), false);
                        }
                        break;
                    case CNBPlaneBrick.CNBPlaneBrickType.Snow:
                        // Snow adds progress but does not advance the crash count.
                        SlowAllBricks();
                        MonoSingleton<CNBGameController>.Instance.ChangeUpGradeProcess(1);
                        break;
                    default:
                        // Coins drop only when the tools launcher does not drop a tool from this
                        // brick.
                        if(!CNBGameToolsLauncher.Instance.LaunchFromNormalBrick(position))
                        {
                            CNBGameCoinCollectionLauncher.Instance.Launch(position);
                        }
                        AfterSmallBricksCrash();
                        MonoSingleton<CNBGameController>.Instance.ChangeUpGradeProcess(1);
                        break;
                }
                CNBBrickSplitLauncher.Instance.LaunchBrickSplitEffect(position, cnbBrick.CurBrickInfo.BrickSize);
            }
            else if (cnbBrick.destroyType == CNBBrickBase.CNBBrickDestroyType.HitGun)
            {
                CNBBrickSplitLauncher.Instance.LaunchBrickSplitEffect(position, cnbBrick.CurBrickInfo.BrickSize);
            }
        }

        /// <summary>
        /// Halves the velocity of every current child of this object and sets hasSnow. After the
        /// delay of 5 given to DelayToInvokeDo, it clears hasSnow and doubles the velocity of the
        /// recorded children that are still active. Every child must carry a Rigidbody2D.
        /// </summary>
        public void SlowAllBricks()
        {
            GetComponent<ParticleSystem>().Play();
            hasSnow = true;
            // Records only the children present now; bricks launched during snow are slowed by
            // OperateSpeed and are never sped back up.
            List<GameObject> beenSlow = new List<GameObject>();
            var childCount = transform.childCount;
            if (childCount > 0)
            {
                for (int i = 0; i < childCount; i++)
                {
                    beenSlow.Add(transform.GetChild(i).gameObject);
                    var rigid = transform.GetChild(i).gameObject.GetComponent<Rigidbody2D>();
                    rigid.velocity = new Vector2(rigid.velocity.x / 2, rigid.velocity.y / 2);
                }
            }

            StartCoroutine(DelayInvokeUtils.DelayToInvokeDo(() => {
                hasSnow = false;
                for (int i = 0; i < beenSlow.Count; i++)
                {
                    // Despawned or inactive children are skipped, so their velocity is left alone.
                    if (beenSlow[i].activeSelf)
                    {
                        var rigid2 = beenSlow[i].GetComponent<Rigidbody2D>();
                        rigid2.velocity = new Vector2(rigid2.velocity.x * 2, rigid2.velocity.y * 2);
                    }
                }
            }, 5));
        }

        /// <summary>
        /// Sets each child's number to zero and returns it to the TrashMan pool.
        /// </summary>
        public override void ClearScene()
        {
            var childCount = transform.childCount;
            if (childCount > 0)
            {
                for (int i = 0; i < childCount; i++)
                {
                    // Reads index 0 on every pass, so the loop moves on only when despawn removes
                    // the child from this transform; the count is fixed before the loop starts.
                    var obj = transform.GetChild(0).gameObject;
                    obj.GetComponent<CNBPlaneBrick>()._curNumber = 0;
                    if (obj != null)
                    {
                        TrashMan.despawn(obj);
                    }
                }
            }
        }

        public override void ClearSceneInDistance(Vector3 position)
        {
            var childCount = transform.childCount;
            if (childCount > 0)
            {
                // Collects the children first and despawns afterwards, so removing children does
                // not shift the indices being walked.
                List<GameObject> despawnObjs = new List<GameObject>();
                for (int i = 0; i < childCount; i++)
                {
                    var obj = transform.GetChild(i).gameObject;
                    // Measures distance in this object's local space against a threshold of 1000
                    // units.
                    if (obj != null&& Vector3.Distance(obj.transform.localPosition, position) < 1000)
                    {
                        despawnObjs.Add(obj);
                    }
                }
                foreach (var item in despawnObjs)
                {
                    item.GetComponent<CNBPlaneBrick>()._curNumber = 0;
                    TrashMan.despawn(item);
                }
            }
        }
    }
}
