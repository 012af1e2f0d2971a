/*
 * Chooses and spawns the destruction effect for a ball. Popodino mode plays the blast effect and
 * Plane mode the white effect. Cannon mode and any unlisted mode use the white effect on black map
 * backgrounds and the black effect otherwise. Each effect comes from the TrashMan pool and is
 * parented under this object without keeping world position, so the given position acts as local.
 */
using UnityEngine;
using CNBData;
using CNBView;
using CNBUtil;
using CNBRoot;

namespace BelmeRix
{
    public class CNBBrickSplitLauncher : MonoSingleton<CNBBrickSplitLauncher>
    {
       
		public void LaunchBrickSplitEffect(Vector3 position,CNBRoot.CNBBrickBase.CNBBrickSize size) {

            GameObject trashBrickSplitObj;
            switch (MonoSingleton<CNBGameController>.Instance.CurGameMode)
            {
                case CNBGameModeConfig.CNBGameModeType.Popodino:
                    trashBrickSplitObj = TrashMan.spawn(CNBGameViewConst.BrickSplitBlasstEffect, position, default(Quaternion));
                    trashBrickSplitObj.transform.SetParent(this.transform, false);
                    trashBrickSplitObj.GetComponent<CNBBrickSplitBlasstEffect>().Launch();
                    break;
                case CNBGameModeConfig.CNBGameModeType.Plane:
                    trashBrickSplitObj = TrashMan.spawn(CNBGameViewConst.BrickSplitWhiteEffect, position, default(Quaternion));
                    trashBrickSplitObj.transform.SetParent(this.transform, false);
                    trashBrickSplitObj.GetComponent<CNBBrickSplitBlackWhiteEffect>().Launch(size);
                    break;
                case CNBGameModeConfig.CNBGameModeType.Cannon:
                default:
					// Both branches launch the same CNBBrickSplitBlackWhiteEffect component; only
					// the spawned prefab differs.
					if (CNBSkinManager.Instance.BGIsBlack(CNBDataMananger.Instance.CurrentMapSkinID))
					{
						trashBrickSplitObj = TrashMan.spawn(CNBGameViewConst.BrickSplitWhiteEffect, position, default(Quaternion));
						trashBrickSplitObj.transform.SetParent(this.transform, false);
						trashBrickSplitObj.GetComponent<CNBBrickSplitBlackWhiteEffect>().Launch(size);
					}
					else
					{
						trashBrickSplitObj = TrashMan.spawn(CNBGameViewConst.BrickSplitBlackEffect, position, default(Quaternion));
						trashBrickSplitObj.transform.SetParent(this.transform, false);
						trashBrickSplitObj.GetComponent<CNBBrickSplitBlackWhiteEffect>().Launch(size);
					}
                    break;
            }
        }
    }
}
