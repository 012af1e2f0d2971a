/*
 * Shows a second copy of the cannon model that only loads the current skin, takes the normal
 * colour and follows moves; it has no shield, fire or death logic. Start reads the main
 * CNBGunCarriage singleton's local position, so that object must exist first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BelmeRix
{
    public class CNBGunCarriageHolder : MonoBehaviour
    {
        /// <summary>
        /// Set in Start; DragMove relies on Start having run.
        /// </summary>
        CNBGameGunCarriage.CNBGunCarriageModel _curGunCarriageModel;
        /// <summary>
        /// 所有游戏物体集合
        /// </summary>
        private Dictionary<string, GameObject> _allObjects;

        void Start()
        {
            OnCannonSkinChange();
            ChangeGunCarriageColor(CNBGameDataSetting.AfterBrickHitGunCarriageNormalColor);
        }

        /// <summary>
        /// 改变炮颜色
        /// </summary>
        /// <param name="changeColor"></param>
        public void ChangeGunCarriageColor(Color changeColor, bool needChangeImmediately = true)
        {
            if (_curGunCarriageModel != null)
            {
                _curGunCarriageModel.ChangeGunCarriageColor(changeColor, needChangeImmediately);
            }
        }

        /// <summary>
        /// 皮肤改变
        /// </summary>
        private void OnCannonSkinChange()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }

            _curGunCarriageModel =
                AssetUtils.AddViewByPrefab(AssetUtils.GetGame("GunCarriageModel/CNBGunCarriageModel" + Singleton<CNBData.CNBDataMananger>.Instance.CurrentCannonSkinID),
                    gameObject).GetComponent<CNBGameGunCarriage.CNBGunCarriageModel>();
            // Placed at the main cannon's current local position each time the skin loads.
            transform.localPosition = MonoSingleton<CNBGunCarriage>.Instance.transform.localPosition;

            _curGunCarriageModel.ChangeSkin();
        }

        public void ChangeLayer(int layer)
        {
            foreach (KeyValuePair<string, GameObject> keyValuePair in GameUIUtils.CollectAllGameObjects(gameObject))
            {
                keyValuePair.Value.gameObject.layer = layer;
            }
        }

        public void DragMove(float deltaDistance, bool needSmooth)
        {
            _curGunCarriageModel.DragMove(deltaDistance, needSmooth);
        }
        public void MoveGunCarriage(float positionX, float positionY, bool needWheelRotate, bool isLocalPosition = true, bool ignoreTimeScale = false)
        {
            _allObjects = GameUIUtils.CollectAllGameObjects(gameObject);

            // Unlike the main cannon, the snap path keeps the current y and ignores positionY. The
            // glide path needs a CNBGunCarriageMoveController on this object, and that controller
            // reports each move to the main cannon's DragMove.
            if (!needWheelRotate && isLocalPosition)
            {
                gameObject.transform.localPosition = new Vector3(positionX, gameObject.transform.localPosition.y);
            }
            else
            {
                GetComponent<CNBGunCarriageMoveController>().MoveGunCarriage(positionX, positionY, true, true, isLocalPosition, ignoreTimeScale);
            }
        }
    }
}
