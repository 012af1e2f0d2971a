// The start: runs the game's scenes in the Unity stand-in and drives them from typed commands
// (one per line on stdin, or the arguments split at ';'), printing what each command did.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BelmeRix;
using CNBData;
using CNBRoot;
using CNBView;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public class GameHost
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static CNBGameController Controller => MonoSingleton<CNBGameController>.Instance;
        static Transform Bricks => MonoSingleton<CNBBrickLauncher>.Instance.transform;
        CNBPlaneBrick lastBrick;

        public const string Help =
            "load | offline | online | run <s> | state | mode cannon|popodino|plane | level <n> | coins <n> | diamonds <n> | start | pause | play\n" +
            "down|drag|up <x> <y> (screen pixels) | fire <s> | brick <prefab> <number> [x y [vx vy]] | bricks | snow | clear | clearnear <x> <y>\n" +
            "skin <id> | map <id> | tool <1-4> | boost Coins|FireSpeed|MagnetForce|Shield <s> | die | effect split|fall|watercolor\n" +
            "bg | store cannon|bullet|map | scroll <i> | click <button> | toggle <name> | levelup | gameover | gift <level> <coins> | focus | adready | views | quit";

        /// <summary>Starts the game at its loading scene and waits until the main scene is up.</summary>
        public string Load()
        {
            Scenes.Start();
            return AwaitMain();
        }

        static string AwaitMain()
        {
            Engine.Tick();
            for (var i = 0; i < 600 && SceneManager.GetActiveScene().name != "CNB_Main"; i++) Engine.Tick();
            Engine.Run(0.5f);
            var panel = GameObject.Find("noNetworkView");
            return "scene " + SceneManager.GetActiveScene().name + ", loaded " + string.Join(" > ", SceneManager.Loaded) +
                (panel ? ", no-network panel shown" : "") + "\n" + State();
        }

        public string Do(string line)
        {
            var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0) return "";
            float F(int i) => float.Parse(a[i], Inv);
            switch (a[0])
            {
                case "load": return Load();
                case "offline":
                    Application.internetReachability = NetworkReachability.NotReachable;
                    return SceneManager.Loaded.Count == 0 ? Load() : "network off";
                case "online":
                    Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
                    var panel = GameObject.Find("noNetworkView");
                    if (panel) panel.GetComponent<CNBWindow.CNBWindowBase>().Dismiss();
                    return AwaitMain();
                case "run": Engine.Run(F(1)); return State();
                case "state": return State();
                case "mode": Controller.CurGameMode = Enum.Parse<CNBGameModeConfig.CNBGameModeType>(a[1], true); return "mode " + Controller.CurGameMode;
                case "level": CNBGameData.Instance.GameLevel = int.Parse(a[1]); return "level " + CNBGameData.Instance.GameLevel;
                case "coins": CNBDataMananger.Instance.Coin = int.Parse(a[1]); return "coins " + CNBDataMananger.Instance.Coin;
                case "diamonds":
                    CNBDataMananger.Instance.Diamond = int.Parse(a[1]);
                    return "diamond view shows " + GameObject.Find("diamondNum").GetComponent<Text>().text;
                case "start":
                    Controller.StartGame();
                    Engine.Tick();
                    return "mode component " + Bricks.GetComponent<CNBGameMode.CNBGameModeBase>().GetType().Name + ", " + State();
                case "pause": Controller.PauseGame(); return State();
                case "play":
                    // Play without brick launches, so single bricks can be tried out.
                    if (Bricks.GetComponent<CNBGameMode.CNBGameModeBase>() == null) MonoSingleton<CNBBrickLauncher>.Instance.InitGameMode();
                    else MonoSingleton<CNBBrickLauncher>.Instance.Init();
                    var holder = MonoSingleton<CNBGunCarriage>.Instance;
                    holder.MoveGunCarriage(holder.transform.localPosition.x, holder.oPosition.y, true);
                    Controller.CurGameStatus = CNBGameStatus.Gaming;
                    return State();
                case "down": FingerGestures.Down(new Vector2(F(1), F(2))); Engine.Tick(); return Gun();
                case "drag": FingerGestures.Move(new Vector2(F(1), F(2))); Engine.Run(0.5f); return Gun();
                case "up": FingerGestures.Up(new Vector2(F(1), F(2))); Engine.Run(0.5f); return Gun();
                case "fire":
                    var at = Camera(MonoSingleton<CNBGunCarriage>.Instance.transform.localPosition);
                    FingerGestures.Down(at);
                    Engine.Run(F(1));
                    FingerGestures.Up(at);
                    Engine.Tick();
                    return State() + "\n" + Brick();
                case "brick": return SpawnBrick(a[1], F(2), a.Length > 4 ? new Vector2(F(3), F(4)) : Vector2.zero, a.Length > 6 ? new Vector2(F(5), F(6)) : Vector2.zero);
                case "bricks":
                    return string.Join("\n", MonoSingleton<CNBBrickLauncher>.Instance.GetAllBrick().Select(b =>
                        $"{b.name} number={b.GetComponent<CNBRoot.CNBBrickBase>()._curNumber.ToString("0.#", Inv)} at={V(b.transform.localPosition)} velocity={V(b.GetComponent<Rigidbody2D>().velocity, "0.##")}"));
                case "snow": Bricks.GetComponent<CNBGameMode.CNBPlaneMode>().SlowAllBricks(); return Do("bricks");
                case "clear": MonoSingleton<CNBBrickLauncher>.Instance.ClearScene(); Engine.Tick(); return State();
                case "clearnear": MonoSingleton<CNBBrickLauncher>.Instance.ClearSceneDistance(new Vector3(F(1), F(2))); Engine.Tick(); return State();
                case "skin":
                    CNBDataMananger.Instance.CurrentCannonSkinID = int.Parse(a[1]);
                    NotificationCenter.DefaultCenter.PostNotification(null, CNBGameNotificationConst.OnCannonSkinChange);
                    Engine.Tick();
                    return "cannon model " + MonoSingleton<CNBGunCarriage>.Instance.GetComponentInChildren<CNBGameGunCarriage.CNBGunCarriageModel>().name;
                case "map":
                    CNBDataMananger.Instance.CurrentMapSkinID = int.Parse(a[1]);
                    NotificationCenter.DefaultCenter.PostNotification(null, CNBGameNotificationConst.OnMapSkinChange);
                    Engine.Tick();
                    return Background();
                case "tool":
                    var gun = MonoSingleton<CNBGunCarriage>.Instance.transform.localPosition;
                    MonoSingleton<CNBGameToolsLauncher>.Instance.Launch(gun + new Vector3(0, 150), int.Parse(a[1]));
                    Engine.Run(1.5f);
                    return Boosts();
                case "boost":
                    MonoSingleton<CNBTimeLimitAdditionFunctionManager>.Instance.StartAdditionFunction(Enum.Parse<CNBTimeLimitAdditionFunctionManager.DoubleFunctionType>(a[1], true), long.Parse(a[2]));
                    Engine.Tick();
                    return Boosts();
                case "die":
                    var gunAt = MonoSingleton<CNBGunCarriage>.Instance.transform.localPosition;
                    SpawnBrick(CNBGameViewConst.PlaneBrick, 10, new Vector2(gunAt.x, gunAt.y + 400), new Vector2(0, -6));
                    Engine.Run(2.5f);
                    return "dead=" + MonoSingleton<CNBGunCarriage>.Instance.isDead + ", " + State();
                case "effect": return Effect(a[1]);
                case "bg":
                    Find<DALTALINShip>().Launch();
                    Find<DALTALINWitch>().Launch();
                    Find<DALTALINSmoke>().Launch(new Vector2(120, -300));
                    var before = Background();
                    Engine.Run(5);
                    return before + "\nafter 5 s: " + Background();
                case "store":
                    var store = Singleton<CNBWindow.CNBNormalWindow>.Instance.ShowView("StoreView/CNBStoreView").GetComponent<CNBStoreView>();
                    store.Init(Enum.Parse<CNBStoreItem.SkinType>(a[1], true));
                    Engine.Tick();
                    return Store();
                case "scroll":
                    var storeList = GameObject.Find("StoreList");
                    if (!storeList) return "no store open";
                    var list = storeList.GetComponent<CNBScrollContent>();
                    list.index = int.Parse(a[1]);
                    list.MoveScroll();
                    return Store();
                case "toggle":
                    var toggle = GameObject.Find(a[1]);
                    if (!toggle) return "no toggle " + a[1];
                    toggle.GetComponent<Toggle>().isOn = true; Engine.Tick(); return Store();
                case "click":
                    var button = GameObject.Find(a[1]);
                    if (!button) return "no button " + a[1];
                    button.GetComponent<Button>().Click();
                    Engine.Run(1.5f);
                    return State() + (GameObject.Find("StoreList") ? "\n" + Store() : "");
                case "levelup":
                    Controller.ChangeUpGradeProcess(MonoSingleton<CNBBrickLauncher>.Instance.MaxSmallBrickCount);
                    Engine.Run(2);
                    return State();
                case "gameover": Controller.GameOver(); Engine.Run(2); return State();
                case "focus": Engine.Broadcast("OnApplicationFocus", true); Engine.Run(3); return State() + " opened=" + string.Join(",", Application.OpenedUrls);
                case "gift":
                    // The remote config as the gift client would have fetched it.
                    PlayerPrefs.SetString(GiftClient.GiftConfigCache.SettingsKey, "{\"bonus_config\":{\"like_bonus\":{\"enable\":true,\"reward\":" + int.Parse(a[2]) + ",\"effect_requirement\":{\"level\":" + int.Parse(a[1]) + "}}}}");
                    return "rate-us bonus of " + a[2] + " coins at level " + a[1];
                case "adready": FyberPlugin.AdPlayer.Ready = true; return "an interstitial is ready";
                case "views": return Views();
                default: return "unknown command; commands:\n" + Help;
            }
        }

        /// <summary>Spawns one plane brick of the prefab, standing or moving, with the given number.</summary>
        public string SpawnBrick(string prefab, float number, Vector2 at, Vector2 velocity = default)
        {
            var go = TrashMan.spawn(prefab, at);
            if (!go) return "no brick " + prefab;
            go.transform.SetParent(Bricks, false);
            var type = prefab == CNBGameViewConst.PlanePopoBrick ? CNBPlaneBrick.CNBPlaneBrickType.Split : Enum.GetValues<CNBPlaneBrick.CNBPlaneBrickType>().FirstOrDefault(t => prefab.Replace("Satelite", "SateliteAround").EndsWith("Plane" + t + "Brick"));
            lastBrick = go.GetComponent<CNBPlaneBrick>();
            lastBrick.Launch(new CNBPlaneBrick.CNBPlaneBrickInfo { BrickType = CNBRoot.CNBBrickBase.CNBBrickType.Ball, InitialNumber = number, SplitCount = 1, BrickSizeNum = 150, PlaneBrickType = type }, velocity);
            Engine.Tick();
            return Brick();
        }

        string Brick()
        {
            if (lastBrick == null) return "";
            var parts = lastBrick.GetComponentsInChildrenOf<CNBPlaneSubBrick>();
            return $"{lastBrick.name} ({lastBrick.GetType().Name}) alive={lastBrick.gameObject.activeSelf} number={lastBrick._curNumber.ToString("0.##", Inv)} destroyed by {lastBrick.destroyType}" +
                string.Concat(parts.Select(p => $"\n  part {p.name} active={p.gameObject.activeSelf} number={p._curNumber.ToString("0.##", Inv)} at={V(p.transform.localPosition)} angle={p.transform.localEulerAngles.z.ToString("0", Inv)}"));
        }

        string Effect(string name)
        {
            var at = new Vector3(0, 100);
            var size = CNBRoot.CNBBrickBase.CNBBrickSize.L;
            switch (name)
            {
                case "split": MonoSingleton<CNBBrickSplitLauncher>.Instance.LaunchBrickSplitEffect(at, size); break;
                case "fall": MonoSingleton<CNBBrickFallToTheGroundEffectLauncher>.Instance.LaunchBrickFallToTheGroundEffect(at, size); break;
                case "watercolor": MonoSingleton<CNBBrickSplitEffectLauncher>.Instance.LaunchBrickSplitParticleEffect(at, size); break;
            }
            Engine.Tick();
            var effects = new[] { CNBGameViewConst.BrickSplitBlackEffect, CNBGameViewConst.BrickSplitWhiteEffect, CNBGameViewConst.BrickSplitBlasstEffect, CNBGameViewConst.BrickFallEffect, CNBGameViewConst.WaterColor, CNBGameViewConst.BrickSplitColorEffect };
            return "effects playing: " + string.Join(", ", effects.Where(e => TrashMan.LiveCount(e) > 0).Select(e => e + " x" + TrashMan.LiveCount(e)));
        }

        static T Find<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();
        static string V(Vector3 v, string format = "0") => $"({v.x.ToString(format, Inv)},{v.y.ToString(format, Inv)})";

        /// <summary>The screen pixel of a canvas point, as a finger would touch it.</summary>
        static Vector2 Camera(Vector3 canvas)
        {
            var screen = CNBGameDataSetting.ScreenBorderSize;
            return new Vector2((canvas.x + screen.x / 2) * Screen.width / screen.x, (canvas.y + screen.y / 2) * Screen.height / screen.y);
        }

        static string Gun()
        {
            var gun = MonoSingleton<CNBGunCarriage>.Instance;
            return $"cannon at {V(gun.transform.localPosition)}, screen border ±{(CNBGameDataSetting.ScreenBorderSize.x / 2).ToString("0.#", Inv)}";
        }

        static string Boosts() =>
            "boosts: " + string.Join(", ", Enum.GetValues<CNBTimeLimitAdditionFunctionManager.DoubleFunctionType>()
                .Select(t => t + "=" + MonoSingleton<CNBTimeLimitAdditionFunctionManager>.Instance.AdditionFunctionRemainSeconds(t) + "s")) +
            "; shield=" + (GameObject.Find("Shield") != null) + ", cannon layer=" + MonoSingleton<CNBGunCarriage>.Instance.GetComponentInChildren<CNBGameGunCarriage.CNBGunCarriageModel>().gameObject.layer +
            "; status icons: " + string.Join(", ", GameObject.Find("statusContent").transform.Cast<Transform>().Select(s => s.GetComponent<CNBStatusWidget>().GetType().Name + " " + s.Find("Time").GetComponent<Text>().text));

        static string Background()
        {
            var map = CNBSkinManager.Instance.MapConditionDic[CNBDataMananger.Instance.CurrentMapSkinID];
            return $"map {map.Name}: background {GameObject.Find("Background").GetComponent<Image>().sprite?.name}, up {GameObject.Find("BgUp").transform.Cast<Transform>().LastOrDefault()?.name}" +
                $", ship {V(Find<DALTALINShip>().transform.localPosition)}, witch {V(Find<DALTALINWitch>().transform.localPosition)}, smoke {V(Find<DALTALINSmoke>().transform.localPosition)}" +
                $", wave {V(Find<DALTALINWaveMove>().transform.localPosition)}, stars and clouds falling {TrashMan.LiveCount(CNBGameViewConst.PlaneStar)}";
        }

        static string Store()
        {
            var list = GameObject.Find("StoreList").GetComponent<CNBScrollContent>();
            var content = list.GetComponent<ScrollRect>().content;
            var bean = content.GetChild(list.index).GetComponent<CNBStoreItem>().CurItemSkinBean;
            var price = GameObject.Find("coinNum");
            var bought = GameObject.Find("HasBought");
            return $"store {list.curStore}: {content.childCount} items, current {bean.Name} (id {bean.ID}, owned {bean.HasUnlock})" +
                $", price {(price ? price.GetComponent<Text>().text : "-")}, label {(bought ? bought.GetComponent<Text>().text : "-")}" +
                $", cannon {CNBDataMananger.Instance.CurrentCannonSkinID}, bullet {CNBDataMananger.Instance.CurrentBulletSkinID}, map {CNBDataMananger.Instance.CurrentMapSkinID}" +
                $", next bullet price {CNBDataMananger.Instance.CurrentBulletPrice}, owned [{string.Join(",", CNBSkinManager.Instance.UnlockedSkinIdList)}]";
        }

        static string Views()
        {
            var canvas = GameObject.Find("Canvas");
            return canvas ? string.Join(",", canvas.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf && (t.name.Contains("View") || t.name.Contains("Container"))).Select(t => t.name)) : "";
        }

        public static string State()
        {
            if (SceneManager.GetActiveScene().name != "CNB_Main") return "scene " + SceneManager.GetActiveScene().name;
            var c = Controller;
            return $"status={c.CurGameStatus} mode={c.CurGameMode} level={CNBGameData.Instance.GameLevel} score={c.CurScore.ToString("0.#", Inv)} " +
                $"progress={c.CurUpGradeProcess.ToString("0.##", Inv)} coins={CNBDataMananger.Instance.Coin} (+{c.CurCoin} this level) " +
                $"diamonds={CNBDataMananger.Instance.Diamond} (+{c.CurDiamond}) bricks={Bricks.childCount} views=[{Views()}]";
        }

        public static int Main(string[] args)
        {
            var host = new GameHost();
            var lines = args.Length > 0 ? string.Join(" ", args).Split(';') : ReadLines();
            var first = true;
            foreach (var line in lines)
            {
                // The game starts at once, unless it is to start with no network.
                if (first && line.Trim() != "offline") Console.WriteLine(host.Load());
                first = false;
                if (line.Trim() == "quit") break;
                Console.WriteLine("> " + line.Trim());
                Console.WriteLine(host.Do(line));
                foreach (var e in Engine.Errors) Console.WriteLine("error: " + e.Message);
                Engine.Errors.Clear();
            }
            return 0;
        }

        static IEnumerable<string> ReadLines()
        {
            Console.WriteLine("commands: " + Help);
            string line;
            while ((line = Console.ReadLine()) != null) yield return line;
        }
    }

    static class Tree
    {
        public static T[] GetComponentsInChildrenOf<T>(this Component root) where T : Component =>
            root.transform.Cast<Transform>().SelectMany(t => (t.GetComponent<T>() is T c ? new[] { c } : new T[0]).Concat(t.GetComponentsInChildrenOf<T>())).ToArray();
    }
}
