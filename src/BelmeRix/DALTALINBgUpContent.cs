/*
 * Swaps the top background prefab whenever the map skin changes. Start applies the current skin
 * and then subscribes. OnMapSkinChange clears the old children and loads "GameBgUp/MapUpBg<skin
 * id>". If the prefab exists, a copy goes under this transform; if not, the area stays empty.
 */
using UnityEngine;

namespace BelmeRix
{
    public class DALTALINBgUpContent:MonoBehaviour
    {
        private void Start()
        {
            OnMapSkinChange();
            NotificationCenter.DefaultCenter.AddObserver(this, CNBGameNotificationConst.OnMapSkinChange);
        }

        private void OnDestroy()
        {
            NotificationCenter.DefaultCenter.RemoveObserver(this,CNBGameNotificationConst.OnMapSkinChange);
        }

        public void OnMapSkinChange()
        {
            // Destroy takes effect at the end of the frame, so childCount and the indices stay
            // steady while this loop runs.
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
            var asset=AssetUtils.GetGame("GameBgUp/MapUpBg"+Singleton<CNBData.CNBDataMananger>.Instance.CurrentMapSkinID);
            if (asset)
            {
               Instantiate(asset,transform);
            }
   
            
        }
    }
}
