/*
 * Spawns a pooled landing effect and parents it under this singleton without keeping world
 * position, so the given position acts as local. Then starts it sized for the ball.
 */
using UnityEngine;
using CNBRoot;

namespace BelmeRix
{
    public class CNBBrickFallToTheGroundEffectLauncher : MonoSingleton<CNBBrickFallToTheGroundEffectLauncher>
    {
        public void LaunchBrickFallToTheGroundEffect(Vector3 position , CNBRoot.CNBBrickBase.CNBBrickSize size) {
			GameObject brickFallObj = TrashMan.spawn(CNBGameViewConst.BrickFallEffect, position, default(Quaternion));
            brickFallObj.transform.SetParent(this.transform, false);
			brickFallObj.GetComponent<CNBBrickFallEffect> ().Launch (size);
        }
    }
}
