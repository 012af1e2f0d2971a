/*
 * Spawns an extra burst tied to the map skin. A particle setting of "0" means none, and only
 * "watercolor" is handled: a pooled water colour effect is spawned under this object and launched
 * by size, while any other value does nothing.
 */
using UnityEngine;
using CNBRoot;
using CNBData;
using CNBView;

namespace BelmeRix
{
    public class CNBBrickSplitEffectLauncher : MonoSingleton<CNBBrickSplitEffectLauncher>
    {
        public void LaunchBrickSplitParticleEffect(Vector3 position, CNBRoot.CNBBrickBase.CNBBrickSize size)
        {
			string particleType = CNBSkinManager.Instance.GetCurMapBrickParticle ();
			if (!particleType.Equals ("0")) {
				switch (particleType) {
				case "watercolor":
					var watercolor = TrashMan.spawn(CNBGameViewConst.WaterColor, position, default(Quaternion));
					watercolor.transform.SetParent(this.transform, false);
					watercolor.GetComponent<DALTALINWaterColor>().Launch(size);

					break;
				}
				
			}
		}
    }
}
