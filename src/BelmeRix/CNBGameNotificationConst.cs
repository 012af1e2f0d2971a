/*
 * Keeps the names of events passed between game scenes in one place, so that senders and listeners
 * use the same string.
 */
namespace BelmeRix
{
  public class CNBGameNotificationConst
  { 
    /// <summary>
    /// Listeners match these names exactly, spelling included, so renaming a value here changes
    /// which handlers fire.
    /// </summary>
    public static readonly string OnGameOver = "OnGameOver";
    public static readonly string OnGameStart = "OnGameStart";
    public static readonly string OnGameContinue = "OnGameContinue";
    public static readonly string OnGamingScoreChange = "OnGamingScoreChange";
    public static readonly string OnUpGradeProcessChange = "OnUpGradeProcessChange";
    public static readonly string OnCannonSkinChange = "OnCannonSkinChange";
    public static readonly string OnMapSkinChange = "OnMapSkinChange";
    public static readonly string OnLevelUpGrade = "OnLevelUpGrade";
    public static readonly string OnCompleteLevel = "OnCompleteLevel";
    public static readonly string RefreshUIAfterNewMap = "RefreshUIAfterNewMap";
    public static readonly string OnBackToMainUI = "OnBackToMainUI";

    public static readonly string OnUnlockNewCannon = "OnUnlockNewCannon";
    public static readonly string OnBulletSkinChange = "OnBulletSkinChange";

    public static readonly string OnUserPackageShowStateChange = "OnUserPackageShowStateChange";
    public static readonly string OnUserPackageColorChange = "OnUserPackageColorChange";

    /// <summary>
    /// Entries from here down are const, so they can serve as switch case labels, but their values
    /// are copied into callers when compiled and changing one means rebuilding those callers.
    /// </summary>
    public const string OnCannonPropertyUpgrade = "OnCannonPropertyUpgrade";
    public const string OnGetRemoteConfig = "OnGetRemoteConfig";
    public const string ShowDailyReward = "ShowDailyReward";
    public const string ShowDailyTasks = "ShowDailyTasks";
    public const string OnSheildBreak = "OnSheildBreak";
    public const string OnLoadingProgressChange = "OnLoadingProgressChange";
    public const string OnPopodinoBombSplit = "OnPopodinoBombSplit";
  }
}
