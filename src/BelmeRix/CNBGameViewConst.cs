/*
 * Holds the names of prefabs and effects as fixed strings for spawning by name; the coin launcher,
 * for example, passes CoinCollection to TrashMan.spawn.
 */
using UnityEngine;

namespace BelmeRix
{
  public class CNBGameViewConst
  {
    /// <summary>
    /// These fields are static readonly rather than const, so their values are read at run time and
    /// not copied into calling code.
    /// </summary>
    public static readonly string Bullet = "CNBBullet";
    public static readonly string Brick = "CNBBrick";

    public static readonly string Popodino = "CNBPopodino";

    public static readonly string PlaneBrick = "CNBPlaneBrick";
    public static readonly string PlaneToolBrick = "CNBPlaneToolBrick";
    public static readonly string PlaneGoldenBrick = "CNBPlaneGoldenBrick";
    public static readonly string PlaneSateliteBrick = "CNBPlaneSateliteBrick";
    public static readonly string PlaneStoneBrick = "CNBPlaneStoneBrick";
    public static readonly string PlaneUnknownBrick = "CNBPlaneUnknownBrick";

    public static readonly string PlaneDefenseBrick = "CNBPlaneDefenseBrick";
    public static readonly string PlaneIceBrick = "CNBPlaneIceBrick";
    public static readonly string PlaneSnowBrick = "CNBPlaneSnowBrick";
    public static readonly string PlanePopoBrick = "CNBPlanePopoBrick";

    /// <summary>
    /// Must match the pooled prefab name, and the launcher expects each spawned instance to carry a
    /// CNBGameCoinCollection component.
    /// </summary>
    public static readonly string CoinCollection = "CNBGameCoinCollection";
    public static readonly string GameTool = "CNBGameTool";

    public static readonly string BrickSplitColorEffect = "CNBBrickSplitColorEffect";
    public static readonly string BrickSplitBlackEffect = "CNBBrickSplitBlackEffect";
    public static readonly string BrickSplitWhiteEffect = "CNBBrickSplitWhiteEffect";

    public static readonly string BulletHitBrickEffect = "CNBBulletHitBrickEffect";
    public static readonly string BrickSplitBlasstEffect = "CNBBrickSplitBlasstEffect";

    /// <summary>
    /// Unlike its neighbours, this name has no CNB prefix, so it must match a prefab named exactly
    /// that.
    /// </summary>
    public static readonly string PlaneBombEffect= "bluefire";

    public static readonly string BrickFallEffect = "CNBBrickFallEffect";

    public static readonly string WaterColor = "CNBWaterColor";
    public static readonly string PlaneStar = "PlaneStar";

  }
}
