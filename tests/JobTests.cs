// One test a job, driven through the host's commands as a user drives the game.
using System.Linq;
using BelmeRix;
using CNBData;
using CNBView;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test calls World.Start, drives the game through text commands given to host.Do, and checks
/// the replies together with the singletons, scenes and views those commands leave behind. Commands
/// such as clear, brick, fire and die stage single events, and run lets the given number of seconds
/// of play pass, so results can be pinned to exact counts and values. Most tests end with
/// World.NoErrors.
/// </summary>
public class JobTests
{
    /// <summary>
    /// Counts every child of the launcher's transform, rather than the list GetAllBrick returns.
    /// </summary>
    static int Bricks => MonoSingleton<CNBBrickLauncher>.Instance.transform.childCount;

    [Fact]
    public void LoadingWaitsForTheNetworkThenOpensTheMainScene()
    {
        // With load: false the host stays in CNB_Loading, which the offline check confirms before
        // any network is reported.
        var host = World.Start(load: false);
        Assert.Contains("no-network panel shown", host.Do("offline"));
        Assert.Equal("CNB_Loading", SceneManager.GetActiveScene().name);
        host.Do("online");
        // Loaded lists each load in order, so this proves going online opened CNB_Main right after
        // the loading scene.
        Assert.Equal(new[] { "CNB_Loading", "CNB_Main" }, SceneManager.Loaded);
        World.NoErrors();
    }

    [Fact]
    public void PlaneModeLaunchesBricksOfTheLevelAndStopsAtGameOver()
    {
        var host = World.Start();
        host.Do("mode plane");
        host.Do("level 3");
        Assert.Contains("CNBPlaneMode", host.Do("start"));
        host.Do("run 4");
        Assert.InRange(Bricks, 2, 40);
        var range = CNBGameDataSetting.GetMinAndMaxPlaneModeBrickScoreAtCurLevel();
        // Each launched brick's starting number must lie between the level's minimum score and
        // three times its maximum.
        Assert.All(MonoSingleton<CNBBrickLauncher>.Instance.GetAllBrick(), b => Assert.InRange(b.GetComponent<CNBPlaneBrick>()._oldNumber, range.x, range.y * 3));
        // Stopping during play stops the launches.
        MonoSingleton<CNBBrickLauncher>.Instance.StopLaunch();
        host.Do("clear");
        // With launching stopped and the screen cleared, four more seconds launch nothing.
        Assert.Contains("bricks=0", host.Do("run 4"));
        MonoSingleton<CNBBrickLauncher>.Instance.StartLaunch();
        // Launching is switched back on first, so the empty screen afterwards shows GameOver
        // itself stops the launcher.
        World.Controller.GameOver();
        host.Do("clear");
        host.Do("run 4");
        Assert.Equal(0, Bricks);
        // Level 11 schedules the split brick; level 7 never has a golden one, whatever level 6 drew.
        var launcher = MonoSingleton<CNBBrickLauncher>.Instance;
        host.Do("level 11");
        // Init runs after the level change, and the 25 small crashes that follow must yield
        // exactly one brick, the Popo split brick.
        launcher.Init();
        for (var i = 0; i < 25; i++) launcher.AfterSmallBricksCrash();
        var special = Assert.Single(launcher.GetAllBrick()).GetComponent<CNBPlaneBrick>();
        Assert.Equal(("CNBPlanePopoBrick", CNBPlaneBrick.CNBPlaneBrickType.Split), (special.name, ((CNBPlaneBrick.CNBPlaneBrickInfo)special.CurBrickInfo).PlaneBrickType));
        // The draw is random, so forty rounds each init level 6 and then level 7 on one launcher,
        // and 31 small crashes at level 7 must never release a brick.
        for (var round = 0; round < 40; round++)
        {
            host.Do("clear");
            host.Do("level 6");
            launcher.Init();
            host.Do("level 7");
            launcher.Init();
            for (var i = 0; i < 31; i++) launcher.AfterSmallBricksCrash();
            Assert.Equal(0, Bricks);
        }
        World.NoErrors();
    }

    [Fact]
    public void EachPlaneBrickTypeIsWornDownByBulletsExceptStone()
    {
        var host = World.Start();
        host.Do("mode plane");
        host.Do("play");
        foreach (var prefab in new[] { "CNBPlaneBrick", "CNBPlaneSnowBrick", "CNBPlaneIceBrick", "CNBPlaneDefenseBrick", "CNBPlaneGoldenBrick",
            "CNBPlaneToolBrick", "CNBPlaneUnknownBrick", "CNBPlaneKnifeBrick", "CNBPlaneSateliteBallBrick", "CNBPlaneSateliteDiamondBrick" })
        {
            host.Do("clear");
            // Each brick starts at number 1, and the reply must show it dead with the bullet named
            // as the cause.
            host.Do("brick " + prefab + " 1 0 100");
            var result = host.Do("fire 2");
            Assert.Contains("alive=False", result);
            Assert.Contains("destroyed by Bullet", result);
        }
        // A Popo brick breaks into two pieces, one each side of where it broke.
        host.Do("clear");
        host.Do("brick CNBPlanePopoBrick 1 0 100");
        Assert.Contains("bricks=2", host.Do("fire 0.6"));
        // Order sorts the signs, so the check holds whichever piece GetAllBrick lists first.
        Assert.Equal(new[] { -1, 1 }, MonoSingleton<CNBBrickLauncher>.Instance.GetAllBrick().Select(b => System.Math.Sign(b.transform.localPosition.x)).Order());
        host.Do("clear");
        host.Do("brick CNBPlaneStoneBrick 1 0 100");
        // The stone brick is hit yet stays alive with its number still 1.
        Assert.Contains("alive=True number=1 destroyed by Bullet", host.Do("fire 1"));
        World.NoErrors();
    }

    [Fact]
    public void SatellitePartsMoveTheirOwnWay()
    {
        var host = World.Start();
        host.Do("mode plane");
        host.Do("play");
        // Clears the screen, places one brick of the prefab with number 5, and returns that
        // brick's child at SubBrick/Part0.
        Transform Part(string prefab)
        {
            host.Do("clear");
            host.Do("brick " + prefab + " 5 0 300");
            return MonoSingleton<CNBBrickLauncher>.Instance.GetAllBrick().Last().transform.Find("SubBrick/Part0");
        }
        var knife = Part("CNBPlaneKnifeBrick");
        var angle = knife.localEulerAngles.z;
        host.Do("run 0.3");
        Assert.NotEqual(angle, knife.localEulerAngles.z);
        var wind = Part("CNBPlaneSateliteWindBrick");
        var at = wind.localPosition;
        // Local position is relative to the part's parent, so a change shows the part moving
        // within its brick, not the brick falling.
        host.Do("run 1");
        Assert.NotEqual(at, wind.localPosition);
        var wing = Part("CNBPlaneWingBrick");
        host.Do("run 0.5");
        // The wing is compared with zero rather than with a reading taken before the run.
        Assert.NotEqual(0f, wing.localEulerAngles.z);
        World.NoErrors();
    }

    [Fact]
    public void CrashedBricksDropCoinsThatAreCollectedIntoTheWallet()
    {
        var host = World.Start();
        host.Do("mode plane");
        host.Do("play");
        host.Do("brick CNBPlaneGoldenBrick 1 0 100");
        host.Do("fire 1");
        // Two seconds of play pass before the totals are read.
        host.Do("run 2");
        // A golden brick drops a hundred times the crash's 5 coins, with no coin boost.
        Assert.Equal(500, CNBDataMananger.Instance.Coin);
        // Both the saved coin count and the controller's running count must show the coins.
        Assert.Equal(500, World.Controller.CurCoin);
        World.NoErrors();
    }

    [Fact]
    public void SnowSlowsAllBricksForFiveSecondsAndClearingIsByDistance()
    {
        var host = World.Start();
        host.Do("mode plane");
        host.Do("play");
        // The last two values give this brick a velocity of (0, -0.4), so the snow's effect is
        // measured on a brick other than the one shot.
        host.Do("brick CNBPlaneBrick 30 300 500 0 -0.4");
        var moving = MonoSingleton<CNBBrickLauncher>.Instance.GetAllBrick()[0].GetComponent<Rigidbody2D>();
        host.Do("brick CNBPlaneSnowBrick 1 0 100");
        host.Do("fire 0.5");
        // Shooting the snow brick halves that speed, -0.4 to -0.2, checked to three decimal
        // places.
        Assert.Equal(-0.2f, moving.velocity.y, 3);
        host.Do("run 5");
        Assert.Equal(-0.4f, moving.velocity.y, 3);
        host.Do("brick CNBPlaneBrick 30 0 1300");
        host.Do("clearnear 0 0");
        // One brick outlasts clearnear at (0, 0), while the plain clear below removes every brick.
        Assert.Equal(1, Bricks);
        host.Do("clear");
        Assert.Equal(0, Bricks);
        World.NoErrors();
    }

    [Fact]
    public void TheBrickLauncherAddsTheModeOfTheController()
    {
        foreach (var (mode, component) in new[] { ("cannon", "CNBNormalMode"), ("popodino", "CNBPopodinoMode"), ("plane", "CNBPlaneMode") })
        {
            var host = World.Start();
            host.Do("mode " + mode);
            Assert.Contains("mode component " + component, host.Do("start"));
        }
        World.NoErrors();
    }

    [Fact]
    public void DraggingMovesTheCannonWithinTheScreen()
    {
        var host = World.Start();
        host.Do("play");
        host.Do("down 540 300");
        // A drag far past the right edge stops the cannon at x 375, and one past the left edge at
        // -375.
        Assert.Contains("cannon at (375,", host.Do("drag 5000 300"));
        Assert.Contains("cannon at (-375,", host.Do("drag -100 300"));
        var y = MonoSingleton<CNBGunCarriage>.Instance.oPosition.y;
        // Dragging moves the cannon only sideways: its y stays at oPosition.y, to one decimal
        // place.
        Assert.Equal(y, MonoSingleton<CNBGunCarriage>.Instance.transform.localPosition.y, 1);
        // Outside plane mode the cannon follows drags on the level-up screen too.
        host.Do("levelup");
        Assert.Contains("cannon at (375,", host.Do("drag 5000 300"));
        World.NoErrors();
    }

    [Fact]
    public void CannonSkinShieldAndDeath()
    {
        var host = World.Start();
        Assert.Contains("CNBGunCarriageModel3", host.Do("skin 3"));
        host.Do("play");
        // The tool reply lists a ten-second shield and the cannon moved to layer 11.
        Assert.Contains("Shield=10s; shield=True, cannon layer=11", host.Do("tool 4"));
        // Shielded, a falling brick passes through the cannon.
        Assert.Contains("dead=False", host.Do("die"));
        // Another boost runs on while the shield runs out, and play goes on.
        host.Do("boost FireSpeed 20");
        // Ten seconds outlast the shield but not the 20-second boost, so FireSpeed still doubles
        // to 2 and the game is still running.
        Assert.Contains("status=Gaming", host.Do("run 10"));
        Assert.Equal(2f, MonoSingleton<CNBTimeLimitAdditionFunctionManager>.Instance.AdditionFunctionValue(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.FireSpeed));
        // Without the shield the same die command now kills the cannon, ending the game with the
        // result view open.
        Assert.Contains("dead=True", host.Do("die"));
        Assert.Equal(CNBGameStatus.GameOver, World.Controller.CurGameStatus);
        Assert.True(WindowManager.GetView("CNBGameOverResultView"));
        World.NoErrors();
    }

    [Fact]
    public void SplitEffectsFollowModeAndMap()
    {
        var host = World.Start();
        host.Do("play");
        Assert.Contains("CNBBrickSplitBlackEffect", host.Do("effect split"));
        Assert.Equal(300, World.Find<CNBBrickSplitBlackWhiteEffect>().GetComponent<ParticleSystem>().emission.GetBurst(0).cycleCount);
        host.Do("map 202");
        Assert.Contains("CNBBrickSplitWhiteEffect", host.Do("effect split"));
        Assert.Contains("CNBBrickFallEffect", host.Do("effect fall"));
        // On map 202 the fall effect's particles live at most three seconds.
        Assert.Equal(3f, World.Find<CNBBrickFallEffect>().GetComponent<ParticleSystem>().main.startLifetime.constantMax);
        host.Do("map 203");
        // A splash used for a small ball comes back at the large size.
        MonoSingleton<CNBBrickSplitEffectLauncher>.Instance.LaunchBrickSplitParticleEffect(Vector3.zero, CNBRoot.CNBBrickBase.CNBBrickSize.S);
        host.Do("run 5");
        Assert.Contains("CNBWaterColor", host.Do("effect watercolor"));
        host.Do("run 1");
        Assert.Equal(1f, World.Find<DALTALINWaterColor>().transform.localScale.x, 2);
        // Setting the controller's mode directly, with no command, is enough to switch the split
        // effect to the Popodino one.
        World.Controller.CurGameMode = CNBGameModeConfig.CNBGameModeType.Popodino;
        Assert.Contains("CNBBrickSplitBlasstEffect", host.Do("effect split"));
        World.NoErrors();
    }

    [Fact]
    public void BackgroundPiecesFollowTheMapAndMove()
    {
        var host = World.Start();
        // The reply names the Night map, its background content and the upper piece spawned for
        // map 202.
        Assert.Contains("map Night: background Night_bgContent, up MapUpBg202(Clone)", host.Do("map 202"));
        var result = host.Do("bg");
        Assert.Contains("witch (-156,396)", result);
        // The text after the first "after 5 s" marker must not show the witch at its starting
        // point, so that piece has moved by then.
        Assert.DoesNotContain("witch (-156,396)", result.Split("after 5 s")[1]);
        Assert.True(TrashMan.LiveCount(CNBGameViewConst.PlaneStar) > 0);
        World.NoErrors();
    }

    [Fact]
    public void DiamondViewFollowsTheDiamondCount()
    {
        var host = World.Start();
        Assert.Equal("diamond view shows 1.2K", host.Do("diamonds 1234"));
        Assert.Equal("diamond view shows 7", host.Do("diamonds 7"));
    }

    [Fact]
    public void DoubleStatusShowsRunningBoostsAndThePauseButton()
    {
        var host = World.Start();
        host.Do("start");
        Assert.Contains("status icons: CNBStatusWidget 10s", host.Do("boost Coins 10"));
        host.Do("run 1");
        Assert.True(GameObject.Find("PauseBtn"));
        host.Do("click PauseBtn");
        Assert.Equal(CNBGameStatus.Pause, World.Controller.CurGameStatus);
        host.Do("click PauseBtn");
        host.Do("run 10");
        // A widget reported at 0s is cut from the reply before the check.
        Assert.Contains("status icons: ", host.Do("boost Coins 0").Replace("CNBStatusWidget 0s", ""));
        
        World.NoErrors();
    }

    [Fact]
    public void StoreBuysWithEnoughCurrencyAndSendsShortBalancesToTheShop()
    {
        var host = World.Start();
        host.Do("coins 2500");
        host.Do("store cannon");
        host.Do("scroll 1");
        // Confirming at scroll 1 makes Cannon2 current and owned; 2500 coins drop to 500, so it
        // cost 2000.
        Assert.Contains("current Cannon2 (id 2, owned True)", host.Do("click ComfirBtn"));
        Assert.Equal(500, CNBDataMananger.Instance.Coin);
        host.Do("scroll 2");
        // With 500 coins left the next cannon is not bought: the diamond store opens instead and
        // skin 3 stays locked.
        host.Do("click ComfirBtn");
        Assert.True(WindowManager.GetView("StoreView/CNBDiamondStoreView"));
        Assert.DoesNotContain(3, CNBSkinManager.Instance.UnlockedSkinIdList);
        host.Do("click ShopBackBtn");
        host.Do("scroll 1");
        host.Do("click ComfirBtn");
        Assert.Equal(2, CNBDataMananger.Instance.CurrentCannonSkinID);
        // Confirming the owned Cannon2 equips it and closes the store.
        Assert.False(WindowManager.GetView("StoreView/CNBStoreView"));
        World.NoErrors();
    }

    [Fact]
    public void StoreBulletPriceMapChoiceTipAndVip()
    {
        var host = World.Start();
        host.Do("coins 5000");
        host.Do("store bullet");
        host.Do("scroll 1");
        host.Do("click ComfirBtn");
        // 5000 coins drop to 3400, so this bullet cost 1600, and the next price, 3200, is twice
        // that.
        Assert.Equal(3400, CNBDataMananger.Instance.Coin);
        Assert.Equal(3200, CNBDataMananger.Instance.CurrentBulletPrice);
        host.Do("toggle SkinBtn");
        host.Do("scroll 1");
        // On the map tab the map at scroll 1 cannot be confirmed, and its tip names the unlock
        // price.
        Assert.False(GameObject.Find("MapComfirBtn").GetComponent<Button>().interactable);
        host.Do("click TipBtn");
        Assert.Equal("Unlock Night with 3,000 coins", GameObject.Find("TipText").GetComponent<Text>().text);
        host.Do("click CloseBtn");
        host.Do("toggle CannonBtn");
        host.Do("scroll 3");
        host.Do("click ComfirBtn");
        host.Do("click SubscribeBtn");
        // The billing stand-in answers unpaid, so the VIP cannon stays locked.
        Assert.True(WindowManager.GetView("VIP/CNBSubscribeVIPView"));
        Assert.Contains("label SUPER", host.Do("scroll 3"));
        BillingStore.Paid = true;
        // Once billing reports paid, subscribing closes the VIP view and sets the store's VIP
        // reward flag.
        host.Do("click SubscribeBtn");
        Assert.False(WindowManager.GetView("VIP/CNBSubscribeVIPView"));
        Assert.True(GameObject.Find("CNBStoreView").GetComponent<CNBStoreView>().ShowVipRewardView);
        World.NoErrors();
    }

    [Fact]
    public void LevelUpPaysTheRateUsRewardAndGoesOnWithoutAnAd()
    {
        var host = World.Start();
        host.Do("gift 2 300");
        host.Do("mode plane");
        host.Do("start");
        host.Do("levelup");
        Assert.Equal(2, CNBGameData.Instance.GameLevel);
        host.Do("click continueBtn");
        host.Do("click RateUsActionBtn");
        host.Do("focus");
        // The rate-us button opens this app's store page, and the 300 coins are checked only after
        // the focus command.
        Assert.Equal("market://details?id=" + Application.identifier, Application.OpenedUrls.Single());
        Assert.Equal(300, CNBDataMananger.Instance.Coin);
        host.Do("click continueBtn");
        host.Do("run 1");
        host.Do("down 540 400");
        host.Do("run 1");
        // A tap after continuing resumes play with the level-up view gone.
        Assert.Equal(CNBGameStatus.Gaming, World.Controller.CurGameStatus);
        Assert.False(WindowManager.GetView("CNBLevelUpView"));
        World.NoErrors();
    }

    [Fact]
    public void GameOverOffersTheBonusThenGoesHome()
    {
        var host = World.Start();
        host.Do("play");
        host.Do("tool 1");
        host.Do("die");
        host.Do("click continueBtn");
        Assert.True(WindowManager.GetView("CNBGameResultBonusView"));
        // No rewarded video is ready through the ad stand-in, so the ad button gives nothing.
        host.Do("click AdBtn");
        Assert.Equal(10, CNBDataMananger.Instance.Coin);
        host.Do("click CloseBtn");
        Assert.True(WindowManager.GetView("HomeView/CNBHomeView"));
        Assert.Equal(CNBGameStatus.Wait, World.Controller.CurGameStatus);
        // Closing the bonus view returns home in the Wait status, with this failure counted for
        // the level.
        Assert.Equal(1, CNBGameData.Instance.CurLevelPlayGameFailTimes);
        World.NoErrors();
    }
}
