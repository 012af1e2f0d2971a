/*
 * Keeps the player's cannon singleton. It loads the model prefab for the current skin, switches
 * the cannon's physics layer and colour between the normal and shielded states, and passes move,
 * fire and colour requests to that model or to the move controller on the same object. Awake sets
 * the singleton and the normal layer before any model exists. Start loads the model, subscribes to
 * the timed-boost manager and the notifications, and records the resting position. Show(false) is
 * the death path: it stops firing, plays an explosion and calls GameOver 1.3 seconds later. The
 * move controller and AnimToTop both read the resting spot, oPosition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CNBData;
using CNBGameGunCarriage;
using DG.Tweening;

namespace BelmeRix
{
    /// <summary>
    /// 描述 炮
    /// </summary>
    public class CNBGunCarriage : MonoSingleton<CNBGunCarriage>
    {
        /// <summary>
        /// Model created from the skin prefab. It stays null until Start runs OnCannonSkinChange,
        /// which is why Init, HasShield, Show and the fire and colour calls check it first.
        /// </summary>
        private CNBGunCarriageModel _curGunCarriageModel;
        /// <summary>
        /// 所有游戏物体集合
        /// </summary>
        private Dictionary<string, GameObject> _allObjects;
        /// <summary>
        /// Scale given to each spawned upgrade particle effect.
        /// </summary>
        private Vector3 upgradeEffectSize = new Vector3(1.5f,1.5f,1.5f);
        /// <summary>
        /// Seconds since the last upgrade effect: Update adds deltaTime and OnCannonPropertyUpgrade
        /// resets it to zero.
        /// </summary>
        private float upgradeTriggerTime = 0;
        /// <summary>
        /// Resting local position, captured in Start. In non-plane modes the move controller pins
        /// the target y to it, and AnimToTop returns here first.
        /// </summary>
        public Vector3 oPosition;
        /// <summary>
        /// Y recorded in Start, so plane mode can lower oPosition by 80 and later restore it
        /// without drift.
        /// </summary>
        private float oPositionY;
        #region Unity回调

        void Awake()
        {
            MonoSingleton<CNBGunCarriage>.instance = this;
            // The model is not loaded yet, so Init here only changes the layer.
            Init();

            // Runs the shield check once so the layer matches a shield that the timed-boost
            // manager still reports.
            OnAdditionFunctionFinish(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.Shield);
        }

        void Start()
        {
            // The model must exist before the handlers below can fire, since they call into it.
            OnCannonSkinChange();
            // Shield start and shield end both go through ChangeAdditionFunction; OnDestroy
            // removes these handlers and observers.
            MonoSingleton<CNBTimeLimitAdditionFunctionManager>.Instance.OnAdditionFunctionFinish += OnAdditionFunctionFinish;
            MonoSingleton<CNBTimeLimitAdditionFunctionManager>.Instance.OnAdditionFunctionStart += OnAdditionFunctionStart;
            NotificationCenter.DefaultCenter.AddObserver(this, CNBGameNotificationConst.OnCannonSkinChange);
            NotificationCenter.DefaultCenter.AddObserver(this, CNBGameNotificationConst.OnCannonPropertyUpgrade);

            // Captured in Start, so wherever the cannon sits at this point becomes the resting
            // spot.
            oPosition = gameObject.transform.localPosition;
            oPositionY = oPosition.y;
        }

        void OnDestroy()
        {
            MonoSingleton<CNBTimeLimitAdditionFunctionManager>.Instance.OnAdditionFunctionFinish -= OnAdditionFunctionFinish;
            MonoSingleton<CNBTimeLimitAdditionFunctionManager>.Instance.OnAdditionFunctionStart -= OnAdditionFunctionStart;
            NotificationCenter.DefaultCenter.RemoveObserver(this, CNBGameNotificationConst.OnCannonSkinChange);
            NotificationCenter.DefaultCenter.RemoveObserver(this, CNBGameNotificationConst.OnCannonPropertyUpgrade);
        }
        
        #endregion
        
        #region 功能函数

        private void OnAdditionFunctionStart(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType type, long time)
        {
            ChangeAdditionFunction(type);
        }


        private void OnAdditionFunctionFinish(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType type)
        {
            ChangeAdditionFunction(type);
        }
        
        /// <summary>
        /// Only the shield type is handled. A value of 2 from the manager means the shield is on
        /// and the invincible layer is used. Any other value runs Init without clearing the other
        /// boosts' countdowns.
        /// </summary>
        private void ChangeAdditionFunction(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType type)
        {
            if (type == CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.Shield)
            {
                if (
                    MonoSingleton<CNBTimeLimitAdditionFunctionManager>.Instance.AdditionFunctionValue(
                        CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.Shield) == 2f)
                {
                    HasShield();
                }
                else
                {
                    Init(false);
                }
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public void Init(bool clearCountDown = true)
        {
            // Show(true) clears isDead and re-enables movement; it does nothing until the model
            // exists.
            Show(true);
            if (_curGunCarriageModel != null)
            {
                _curGunCarriageModel.ShowShield(false);
                if (clearCountDown)
                {
                    MonoSingleton<CNBTimeLimitAdditionFunctionManager>.Instance.ClearAllAdditionFunctionCountDown();
                }
            }

            ChangeLayer(CNBGameController.CNBGunCarriageLayer);
            ChangeGunCarriageColor(CNBGameDataSetting.AfterBrickHitGunCarriageNormalColor);
        }

        /// <summary>
        /// 获得盾牌
        /// </summary>
        public void HasShield()
        {
            // Puts the cannon and all its children on the invincible layer; Init switches them
            // back to the normal layer.
            ChangeLayer(CNBGameController.CNBGunCarriageInvincibleLayer);
            if (_curGunCarriageModel != null)
            {
                _curGunCarriageModel.ShowShield(true);
            }
        }


        /// <summary>
        /// Only plane mode moves the rest point, to 80 units below the Y recorded in Start. Calling
        /// it twice gives the same value because it always starts from oPositionY.
        /// </summary>
        public void SetGunCarriageYPosition()
        {
            switch (MonoSingleton<CNBGameController>.Instance.CurGameMode)
            {
                case CNBGameModeConfig.CNBGameModeType.Plane:
                    oPosition = new Vector3(oPosition.x, oPositionY - 80);
                    break;
            }
        }

        /// <summary>
        /// Restores the plane-mode rest point to the Y recorded in Start; other modes are
        /// untouched.
        /// </summary>
        public void InitGunCarriageYPosition()
        {
            switch (MonoSingleton<CNBGameController>.Instance.CurGameMode)
            {
                case CNBGameModeConfig.CNBGameModeType.Plane:
                    oPosition = new Vector3(oPosition.x, oPositionY);
                    break;
            }
        }
        /// <summary>
        /// 移动炮
        /// </summary>
        /// <param name="positionX"></param>
        /// <param name="needWheelRotate"></param>
        public void MoveGunCarriage(float positionX,float positionY, bool needWheelRotate, bool isLocalPosition=true, bool ignoreTimeScale=false)
        {
            _allObjects = GameUIUtils.CollectAllGameObjects(gameObject);

            // A local target with no wheel rotation snaps at once, including y. Otherwise the move
            // controller glides there with moveImmediately and ignoreGameStatus set, so it moves
            // even outside the Gaming status. Example: MoveGunCarriage(0, -500, false) places the
            // cannon at (0, -500) this frame.
            if (!needWheelRotate && isLocalPosition)
            {
                gameObject.transform.localPosition = new Vector3(positionX, positionY);
            }
            else
            {
                GetComponent<CNBGunCarriageMoveController>().MoveGunCarriage(positionX, positionY, true, true, isLocalPosition, ignoreTimeScale);
            }
        }

        /// <summary>
        /// 重置轮子转动
        /// </summary>
        public void ResetWheelRotation()
        {
            if (_curGunCarriageModel != null)
            {
                _curGunCarriageModel.ResetWheelRotation();
            }
        }

        /// <summary>
        /// Runs the model's invincibility; when it calls back, Init restores the normal layer and
        /// colour and clears the boost countdowns.
        /// </summary>
        public void Invincible()
        {
            if (_curGunCarriageModel != null)
            {
                _curGunCarriageModel.Invincible(()=>
                {
                    Init();
                });
            }
        }

        /// <summary>
        /// 改变炮颜色
        /// </summary>
        /// <param name="changeColor"></param>
        public void ChangeGunCarriageColor(Color changeColor,bool needChangeImmediately=true)
        {
            if (_curGunCarriageModel != null)
            {
                _curGunCarriageModel.ChangeGunCarriageColor(changeColor, needChangeImmediately);
            }
        }

        /// <summary>
        /// 开始开炮
        /// </summary>
        /// <param name="loop">是否循环</param>
        public void StartFire(bool loop)
        {
            if (_curGunCarriageModel != null)
            {
                _curGunCarriageModel.StartFire(loop);
            }
        }

        /// <summary>
        /// 停止开炮
        /// </summary>
        public void StopFire()
        {
            if (_curGunCarriageModel != null)
            {
                _curGunCarriageModel.StopFire();
            }
        }
        /// <summary>
        /// 皮肤改变
        /// </summary>
        private void OnCannonSkinChange()
        {
            // Removes the old model. Destroy takes effect at the end of the frame, so the new
            // model sits alongside it until then.
            for (int i = 0; i < transform.childCount; i++)
            {
                Destroy(transform.GetChild(i).gameObject);
            }

            // The prefab path ends with the skin ID; for example, skin 3 loads
            // GunCarriageModel/CNBGunCarriageModel3.
            _curGunCarriageModel =
                AssetUtils.AddViewByPrefab(AssetUtils.GetGame("GunCarriageModel/CNBGunCarriageModel" +Singleton<CNBData.CNBDataMananger>.Instance.CurrentCannonSkinID),
                    gameObject).GetComponent<CNBGunCarriageModel>();

            _curGunCarriageModel.ChangeSkin();
        }

        /// <summary>
        /// Sets the layer on every object that GameUIUtils.CollectAllGameObjects returns for this
        /// cannon.
        /// </summary>
        public void ChangeLayer(int layer)
        {
            foreach (KeyValuePair<string, GameObject> keyValuePair in GameUIUtils.CollectAllGameObjects(gameObject))
            {
                keyValuePair.Value.gameObject.layer = layer;
            }
        }

        public void AnimToTop(Action action)
        {
            // Moves back to oPosition in 1 second, then flies up to 200 units past the screen
            // border in 1.5 seconds with an InBack ease, then runs the callback. SetUpdate(true)
            // keeps the sequence running when the time scale is zero.
            DOTween.Sequence().Append(transform.DOLocalMove(oPosition, 1)).Append(transform.DOLocalMoveY(CNBGameDataSetting.ScreenBorderSize.y + 200,1.5f).SetEase(Ease.InBack)).AppendCallback(()=>
                {
                    if(action!=null)
                        action();
                }).SetUpdate(true);
        }

        public void Show(bool show)
        {
            if (_curGunCarriageModel != null)
            {
                // isDead mirrors visibility, and the move controller's canMove switches with it,
                // so a hidden cannon stops following touches.
                isDead = !show;
                GetComponent<CNBGunCarriageMoveController>().canMove = show;

                // Death sequence: stop the bullets, explode at the current world position, then
                // end the game 1.3 seconds later.
                if (!show)
                {
                    MonoSingleton<CNBBulletLauncher>.Instance.StopFire();
                    MonoSingleton<CNBEffectLauncher>.Instance.LaunchPlaneBoomEffect(transform.position);
                    StartCoroutine(DelayInvokeUtils.DelayToInvokeDo(()=>
                    {
                        MonoSingleton < CNBGameController>.Instance.GameOver();}, 1.3f));
                }
                _curGunCarriageModel.gameObject.SetActive(show);
            }
        }

        #endregion
        

        public void DragMove(float deltaDistance, bool needSmooth)
        {
            // Called every frame by the move controller with the x distance moved in that frame.
            _curGunCarriageModel.DragMove(deltaDistance, needSmooth);
        }

        public bool isDead = false;
        public void OnCannonPropertyUpgrade()
        {
            // Pooled particle effect, parented without keeping its world position. It sits at the
            // cannon's local origin at 1.5x scale and returns to the pool after 2 seconds.
            GameObject upgradeEffect = TrashMan.spawn("upgradeEffect", new Vector3(0, 0, 0));
            Transform upgradeEffectTransform = upgradeEffect.transform;
            upgradeEffectTransform.SetParent(transform, false);
            upgradeEffectTransform.localScale = upgradeEffectSize;
            upgradeEffectTransform.GetComponent<ParticleSystem>().Play();
            TrashMan.despawnAfterDelay(upgradeEffect, 2);
            upgradeTriggerTime = 0;

        }

        void Update()
        {
            // Counts up from the last upgrade effect.
            upgradeTriggerTime += Time.deltaTime;
        }
    }
}
