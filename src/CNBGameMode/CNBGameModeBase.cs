/*
 * The brick launcher's mode: how bricks enter, split and count for the level. The component sits
 * on the launcher, whose children are the bricks in play.
 */
using CNBRoot;
using UnityEngine;

namespace CNBGameMode
{
    public abstract class CNBGameModeBase : MonoBehaviour
    {
        public abstract void Init();
        public abstract void StartLaunch();
        public abstract void ReStartLaunch();
        public abstract void StopLaunch();
        public abstract void AfterSmallBricksCrash();
        public abstract void AfterBigBricksCrash(CNBBrickBase cnbBrick, Vector3 position);
        public abstract void ClearScene();
        public abstract void ClearSceneInDistance(Vector3 position);
    }
}
