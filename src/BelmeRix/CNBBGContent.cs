/*
 * Shows the background decoration for the current map skin. Start applies the skin once and then
 * registers for skin-change notifications. OnMapSkinChange looks up the skin name and loads
 * "GameBG/<name>_bgContent". If the sprite exists, the image shows it at native size; otherwise
 * the image is hidden.
 */
using UnityEngine;

namespace BelmeRix
{
    public class CNBBGContent:MonoBehaviour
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
            var image=GetComponent<UnityEngine.UI.Image>();
            var mapKey = Singleton<CNBView.CNBSkinManager>.Instance.MapConditionDic[Singleton<CNBData.CNBDataMananger>.Instance.CurrentMapSkinID].Name;
         var sprite= AssetUtils.GetSprite("GameBG/" + mapKey + "_bgContent");
         // A Unity object tests false when it is null, so a missing sprite hides the image.
         if (sprite)
         {
             image.enabled = true;
             image.sprite = sprite;
             image.SetNativeSize();
             // Raises the image by half its height, so a 400-tall sprite sits 200 units up.
             GetComponent<RectTransform>().anchoredPosition= Vector2.up * (GetComponent<RectTransform>().sizeDelta.y / 2);
         }
         else
         {
             image.enabled = false; 
         }
        }
    }
}
