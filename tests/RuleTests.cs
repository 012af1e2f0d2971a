// The rules the jobs rest on: rewards, level settings, boosts, formats, notifications and windows.
using System.Collections;
using System.Linq;
using BelmeRix;
using CNBData;
using CNBRoot;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test checks one rule directly on the game's classes, some after World.Start with load:
/// false and some after driving the host with commands. Reward and level tables are read through
/// CNBGameDataSetting, while the launcher, controller, boost manager, tool launcher, data manager,
/// notification centre and window manager are called directly and their resulting state is compared
/// with fixed numbers.
/// </summary>
public class RuleTests
{
    [Fact]
    public void CrashRewardsGrowWithProgressAndStayInRange()
    {
        World.Start(load: false);
        Assert.Equal(5, CNBGameDataSetting.GetBrickSplitDropCoinTotalValueByPercent(0));
        Assert.Equal(15, CNBGameDataSetting.GetBrickSplitDropCoinTotalValueByPercent(0.5f));
        // Zero progress gives 5 coins and half gives 15, while a percent of 3 gives 25.
        Assert.Equal(25, CNBGameDataSetting.GetBrickSplitDropCoinTotalValueByPercent(3));
        Assert.Empty(CNBGameDataSetting.GetBrickSplitDropGemByPercent(0));
    }

    [Fact]
    public void PlaneLevelSettingsCoverEveryLevelTheModeCanReach()
    {
        World.Start(load: false);
        foreach (var level in Enumerable.Range(1, 200))
        {
            var model = CNBGameDataSetting.PlaneModeBrickSizeArrangeModelConfig[level];
            // The mode draws special-brick slots below Pass - 2 and sizes from a non-empty bag.
            Assert.True(model.Pass >= 3 && model.Ssize + model.Msize + model.Lsize + model.XLsize > 0);
        }
        Assert.Equal(0, CNBGameDataSetting.GetSinglePlanePartByPercent(3, 0));
        Assert.Equal(2, CNBGameDataSetting.GetSinglePlanePartByPercent(20, 40));
        Assert.Equal(4, CNBGameDataSetting.GetSinglePlanePartByPercent(60, 40));
        var range = CNBGameDataSetting.GetMinAndMaxPlaneModeBrickScoreAtCurLevel();
        Assert.Equal(range.x, CNBGameDataSetting.GetSinglePlaneScoreByPart(0));
        // Part 0 and part 4 score exactly the level's minimum and maximum.
        Assert.Equal(range.y, CNBGameDataSetting.GetSinglePlaneScoreByPart(4));
    }

    [Fact]
    public void ShotDownBallsSplitInHalvesAndOnlyTheSmallestFillTheBar()
    {
        var host = World.Start();
        host.Do("start");
        host.Do("clear");
        var launcher = MonoSingleton<CNBBrickLauncher>.Instance;
        var ball = TrashMan.spawn(CNBGameViewConst.Brick, new Vector3(0, 300)).GetComponent<CNBBrick>();
        ball.transform.SetParent(launcher.transform, false);
        ball.Launch(new CNBBrick.CNBBrickInfo { InitialNumber = 41, SplitCount = 1 }, Vector2.zero);
        // The ball, numbered 41 with one split left, is returned to the pool before its crash is
        // handled, so only the pieces remain in GetAllBrick.
        TrashMan.despawn(ball.gameObject);
        launcher.AfterBigBricksCrash(ball, ball.transform.localPosition);
        var pieces = launcher.GetAllBrick().Select(b => b.GetComponent<CNBBrick>()).ToList();
        Assert.Equal(2, pieces.Count);
        // 41 halves to 20.5, and each piece shows 21 with no splits left.
        Assert.All(pieces, p => Assert.Equal((0, 21f), (p.LeftSplitCount, p._curNumber)));
        Assert.Equal(0, World.Controller.CurUpGradeProcess);
        TrashMan.despawn(pieces[0].gameObject);
        launcher.AfterBigBricksCrash(pieces[0], pieces[0].transform.localPosition);
        // Crashing a piece with no splits left adds one share of MaxSmallBrickCount to the bar,
        // checked to four places.
        Assert.Equal(1f / launcher.MaxSmallBrickCount, World.Controller.CurUpGradeProcess, 4);
        World.NoErrors();
    }

    [Fact]
    public void TheLevelBarLevelsUpOnlyDuringPlayAndStopsAtFull()
    {
        var host = World.Start();
        host.Do("mode plane");
        host.Do("start");
        World.Controller.CurGameStatus = CNBGameStatus.Pause;
        World.Controller.ChangeUpGradeProcess(1000);
        // While paused, a gain of 1000 fills the bar to 1 and stops there without levelling up.
        Assert.Equal((1f, 1), (World.Controller.CurUpGradeProcess, CNBGameData.Instance.GameLevel));
        World.Controller.CurGameStatus = CNBGameStatus.Gaming;
        World.Controller.ChangeUpGradeProcess(1);
        // Back in play, a further gain on the full bar starts the level-up and moves to level 2.
        Assert.Equal((CNBGameStatus.UpGrade, 2), (World.Controller.CurGameStatus, CNBGameData.Instance.GameLevel));
    }

    [Fact]
    public void BoostsDoubleWhileTheyRunAndAnnounceTheirEnd()
    {
        var host = World.Start();
        var boosts = MonoSingleton<CNBTimeLimitAdditionFunctionManager>.Instance;
        var finished = new System.Collections.Generic.List<CNBTimeLimitAdditionFunctionManager.DoubleFunctionType>();
        boosts.OnAdditionFunctionFinish += finished.Add;
        boosts.StartAdditionFunction(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.FireSpeed, 2);
        boosts.StartAdditionFunction(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.Coins, 5);
        Assert.Equal(2f, boosts.AdditionFunctionValue(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.FireSpeed));
        host.Do("run 2.5");
        Assert.Equal(1f, boosts.AdditionFunctionValue(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.FireSpeed));
        // Coins started at 5 s; after 2.5 s the remainder shows as 3, the half second rounded up.
        Assert.Equal(3, boosts.AdditionFunctionRemainSeconds(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.Coins));
        boosts.ClearAllAdditionFunctionCountDown();
        // FireSpeed's end was announced when it ran out during the run and Coins' when the
        // countdowns were cleared, giving this order.
        Assert.Equal(new[] { CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.FireSpeed, CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.Coins }, finished);
        boosts.OnAdditionFunctionFinish -= finished.Add;
    }

    [Fact]
    public void ToolsDropAtTheDrawnCrashCount()
    {
        World.Start();
        var tools = MonoSingleton<CNBGameToolsLauncher>.Instance;
        tools.InitRandomNum();
        var drops = Enumerable.Range(0, 30).Select(_ => tools.LaunchFromNormalBrick(Vector3.zero)).ToList();
        var first = drops.IndexOf(true);
        // After InitRandomNum, the first drop comes at index 7 to 13, the 8th to 14th crash.
        Assert.InRange(first, 7, 13);
        Assert.InRange(drops.Count(d => d), 2, 4);
        // Each true result spawned a tool, so the live GameTool count matches the drops.
        Assert.Equal(drops.Count(d => d), TrashMan.LiveCount(CNBGameViewConst.GameTool));
    }

    [Fact]
    public void NumbersAndColoursAreFormattedAsShown()
    {
        World.Start(load: false);
        var data = CNBDataMananger.Instance;
        // 999 stays whole, 1500 and 2000000 shorten to K and M, and false gives 1600 in full with
        // a comma.
        Assert.Equal(new[] { "999", "1.5K", "2M", "1,600" }, new[] { data.NumberFormat(999), data.NumberFormat(1500), data.NumberFormat(2000000), data.NumberFormat(1600, false) });
        // The last two hex digits are alpha, 0x80 being 128 of 255, while six digits give full
        // alpha.
        Assert.Equal(new Color(1, 0, 0, 128 / 255f), "#FF000080".HexToColor());
        Assert.Equal(1f, ColorUtil.HexToColor("#6FC1FF").a);
    }

    /// <summary>
    /// Its private methods are the targets, matched only by the posted name.
    /// </summary>
    class Listener : MonoBehaviour
    {
        public readonly ArrayList Got = new ArrayList();
        void Plain() => Got.Add("plain");
        void WithData(NotificationCenter.Notification n) => Got.Add(n.data["k"]);
    }

    [Fact]
    public void NotificationsReachObserversByMethodNameUntilRemoved()
    {
        World.Start(load: false);
        var listener = new GameObject("listener").AddComponent<Listener>();
        NotificationCenter.DefaultCenter.AddObserver(listener, "Plain");
        NotificationCenter.DefaultCenter.AddObserver(listener, "WithData");
        NotificationCenter.DefaultCenter.PostNotification(null, "Plain");
        NotificationCenter.DefaultCenter.PostNotification(null, "WithData", new Hashtable { { "k", 7 } });
        NotificationCenter.DefaultCenter.RemoveObserver(listener, "Plain");
        NotificationCenter.DefaultCenter.PostNotification(null, "Plain");
        // Posts with no sender reach both methods; after RemoveObserver, Plain is not called
        // again, so only two entries appear.
        Assert.Equal(new object[] { "plain", 7 }, listener.Got.ToArray());
    }

    [Fact]
    public void TopLayerViewsStayInFrontOfLaterNormalViews()
    {
        World.Start();
        var top = WindowManager.ShowView("CNBUnlockTipView", 10);
        var normal = WindowManager.ShowView("CNBScoreView");
        // The view shown later on the normal layer still sits below the layer-10 view among its
        // siblings.
        Assert.True(normal.transform.GetSiblingIndex() < top.transform.GetSiblingIndex());
        // Showing an open view again returns the same object.
        Assert.Same(top, WindowManager.ShowView("CNBUnlockTipView", 10));
        WindowManager.CloseView("CNBUnlockTipView");
        Engine.Tick();
        Assert.Null(WindowManager.GetView("CNBUnlockTipView"));
    }
}
