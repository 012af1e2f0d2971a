/*
 * Shared kinds of the game objects: the game status, the object kinds that collisions tell
 * apart, the sides of the play area and the base every kind-marked object derives from.
 */
using UnityEngine;

namespace BelmeRix
{
    public enum CNBGameStatus
    {
        Wait,
        Gaming,
        Pause,
        UpGrade,
        GameOver,
    }

    /// <summary>Brick comes first, so a part that sets no kind counts as a brick part.</summary>
    public enum CNBGameObjectType
    {
        Brick,
        Bullet,
        GunCarriage,
        Border,
        Tool,
        Coin,
    }

    public enum DALTALINBorderType
    {
        Left,
        Top,
        Right,
        Bottom,
    }

    public class CNBGameBaseObject : MonoBehaviour
    {
        [HideInInspector]
        public CNBGameObjectType GameObjectType;
    }

    /// <summary>A background animation that starts its loop on Launch.</summary>
    public abstract class CNBBGAnimationBase : MonoBehaviour
    {
        public abstract void Launch();
    }
}
