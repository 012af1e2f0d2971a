/*
 * The cannon mode. Each level lines up a set of numbered balls that enter from the sides, fall
 * and bounce. A shot-down ball splits into two smaller balls with half its number until the
 * smallest size, whose crash fills the level bar. Every crash drops coins or a tool.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelmeRix;
using CNBData;
using CNBRoot;
using UnityEngine;

namespace CNBGameMode
{
    public class CNBNormalMode : CNBGameModeBase
    {
        private const float LaunchInterval = 3f;
        /// <summary>Split counts of the balls still to enter this level.</summary>
        private readonly Queue<int> levelBalls = new Queue<int>();
        private Coroutine launchCoroutine;

        protected virtual string BrickPrefab
        {
            get { return CNBGameViewConst.Brick; }
        }

        /// <summary>Number on a ball of the given split count at the current level.</summary>
        protected static float BallNumber(int splitCount)
        {
            return (10 + 5 * MonoSingleton<CNBGameData>.Instance.GameLevel) * (splitCount + 1);
        }

        /// <summary>
        /// Lines up 2 + level/3 balls with split counts up to 1 + level/5 (at most 3); the level
        /// passes when all their smallest pieces are crashed.
        /// </summary>
        public override void Init()
        {
            var level = MonoSingleton<CNBGameData>.Instance.GameLevel;
            var launcher = CNBBrickLauncher.Instance;
            levelBalls.Clear();
            for (var i = 0; i < 2 + level / 3; i++)
            {
                levelBalls.Enqueue(Random.Range(0, Mathf.Min(1 + level / 5, 3) + 1));
            }
            launcher.MaxSmallBrickCount = levelBalls.Sum(split => 1 << split);
            launcher.BricksColorChangeLimit = Enumerable.Range(1, launcher.BrickColorList.Count)
                .Select(i => BallNumber(3) * i / launcher.BrickColorList.Count).ToArray();
            CNBGameToolsLauncher.Instance.InitRandomNum();
        }

        public override void StartLaunch()
        {
            StopLaunch();
            launchCoroutine = StartCoroutine(LaunchBalls());
        }

        public override void ReStartLaunch()
        {
            StartLaunch();
        }

        public override void StopLaunch()
        {
            if (launchCoroutine != null)
            {
                StopCoroutine(launchCoroutine);
                launchCoroutine = null;
            }
        }

        private IEnumerator LaunchBalls()
        {
            while (levelBalls.Count > 0 && MonoSingleton<CNBGameController>.Instance.CurGameStatus == CNBGameStatus.Gaming)
            {
                var split = levelBalls.Dequeue();
                var fromLeft = Random.Range(0, 2) == 0;
                var screen = CNBGameDataSetting.ScreenBorderSize;
                var position = new Vector2((fromLeft ? -1 : 1) * (screen.x + CNBGameDataSetting.BrickSizeList[split]) / 2, screen.y / 4);
                LaunchBall(position, BallNumber(split), split, new Vector2(fromLeft ? 2f : -2f, 0), true);
                yield return new WaitForSeconds(LaunchInterval);
            }
        }

        private void LaunchBall(Vector2 position, float number, int splitCount, Vector2 speed, bool outLaunch)
        {
            var ball = TrashMan.spawn(BrickPrefab, position);
            ball.transform.SetParent(CNBBrickLauncher.Instance.transform, false);
            ball.GetComponent<CNBBrickBase>().Launch(new CNBBrick.CNBBrickInfo
            {
                BrickType = CNBBrickBase.CNBBrickType.Ball,
                InitialNumber = number,
                SplitCount = splitCount,
            }, speed, outLaunch);
        }

        public override void AfterSmallBricksCrash()
        {
            MonoSingleton<CNBGameController>.Instance.ChangeUpGradeProcess(1);
        }

        public override void AfterBigBricksCrash(CNBBrickBase cnbBrick, Vector3 position)
        {
            // The crashed ball is back in the pool and may be reused for a piece below, so its
            // values are read first.
            var split = cnbBrick.LeftSplitCount;
            var size = cnbBrick.CurBrickInfo.BrickSize;
            var number = Mathf.Ceil(cnbBrick.CurBrickInfo.InitialNumber / 2);
            if (!CNBGameToolsLauncher.Instance.LaunchFromNormalBrick(position))
            {
                CNBGameCoinCollectionLauncher.Instance.Launch(position);
            }
            CNBBrickSplitEffectLauncher.Instance.LaunchBrickSplitParticleEffect(position, size);
            if (split > 0)
            {
                CNBBrickSplitLauncher.Instance.LaunchBrickSplitEffect(position, size);
                var bounce = CNBGameDataSetting.BrickBouncingSpeed[split - 1];
                for (var side = -1; side <= 1; side += 2)
                {
                    LaunchBall(position, number, split - 1, new Vector2(side * bounce.x, bounce.y / 2), false);
                }
            }
            else
            {
                var burst = TrashMan.spawn(CNBGameViewConst.BrickSplitColorEffect, position);
                burst.transform.SetParent(CNBBrickSplitLauncher.Instance.transform, false);
                burst.GetComponent<CNBBrickSplitEffect>().Launch(size);
                AfterSmallBricksCrash();
            }
        }

        public override void ClearScene()
        {
            ClearSceneWhere(brick => true);
        }

        public override void ClearSceneInDistance(Vector3 position)
        {
            ClearSceneWhere(brick => Vector3.Distance(brick.transform.localPosition, position) < 1000);
        }

        private void ClearSceneWhere(System.Func<GameObject, bool> inRange)
        {
            foreach (var brick in CNBBrickLauncher.Instance.GetAllBrick().Where(inRange))
            {
                brick.GetComponent<CNBBrickBase>()._curNumber = 0;
                TrashMan.despawn(brick);
            }
        }
    }

    /// <summary>The cannon mode with bomb balls, whose splits are announced.</summary>
    public class CNBPopodinoMode : CNBNormalMode
    {
        protected override string BrickPrefab
        {
            get { return CNBGameViewConst.Popodino; }
        }

        public override void AfterBigBricksCrash(CNBBrickBase cnbBrick, Vector3 position)
        {
            base.AfterBigBricksCrash(cnbBrick, position);
            var data = new Hashtable();
            data["position"] = position;
            NotificationCenter.DefaultCenter.PostNotification(this, CNBGameNotificationConst.OnPopodinoBombSplit, data);
        }
    }
}
