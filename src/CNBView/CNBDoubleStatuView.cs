/*
 * Shows one icon for each running timed power-up and adds a pause widget once play starts. Start
 * asks the addition function manager for the remaining seconds of four power-up types, creates
 * icons for those above zero, then subscribes to later power-up starts and to game status changes;
 * OnDestroy removes both handlers. The shared doubleFunctionTypeList on CNBGameData records which
 * types already have an icon, and a type found there gets no new one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace CNBView
{
    public class CNBDoubleStatuView : MonoBehaviour
    {
        [SerializeField]
        private Transform statusContent;
        [SerializeField]
        private GameObject statuPre;
        [SerializeField]
        private GameObject pauseWidgetPre;
        [SerializeField]
        private GameObject statuPlane;
        private BelmeRix.CNBGamePauseWidget _pauseWidget;

        // Use this for initialization
        void Start()
        {
            // These checks cover power-ups already running before this view existed; the
            // subscription at the end of Start only reports ones started later.
            var coin = MonoSingleton<CNBData.CNBTimeLimitAdditionFunctionManager>.Instance.AdditionFunctionRemainSeconds(CNBData.CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.Coins);
            if (coin > 0)
            {
                OnAdditionFunctionStart(CNBData.CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.Coins, coin);
            }
            var fireSpeed = MonoSingleton<CNBData.CNBTimeLimitAdditionFunctionManager>.Instance.AdditionFunctionRemainSeconds(CNBData.CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.FireSpeed);
            if (fireSpeed > 0)
            {
                OnAdditionFunctionStart(CNBData.CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.FireSpeed, fireSpeed);
            }
            var magnetForce = MonoSingleton<CNBData.CNBTimeLimitAdditionFunctionManager>.Instance.AdditionFunctionRemainSeconds(CNBData.CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.MagnetForce);
            if (magnetForce > 0)
            {
                OnAdditionFunctionStart(CNBData.CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.MagnetForce, magnetForce);
            }
            var shield = MonoSingleton<CNBData.CNBTimeLimitAdditionFunctionManager>.Instance.AdditionFunctionRemainSeconds(CNBData.CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.Shield);
            if (shield > 0)
            {
                OnAdditionFunctionStart(CNBData.CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.Shield, shield);
            }

            MonoSingleton<CNBData.CNBTimeLimitAdditionFunctionManager>.Instance.OnAdditionFunctionStart += OnAdditionFunctionStart;
            MonoSingleton<BelmeRix.CNBGameController>.Instance.OnGameStatusChange += WhenGameStatuChange;
        }

        void OnDestroy()
        {
            MonoSingleton<CNBData.CNBTimeLimitAdditionFunctionManager>.Instance.OnAdditionFunctionStart -= OnAdditionFunctionStart;
            MonoSingleton<BelmeRix.CNBGameController>.Instance.OnGameStatusChange -= WhenGameStatuChange;
        }

        private void OnAdditionFunctionStart(CNBData.CNBTimeLimitAdditionFunctionManager.DoubleFunctionType type, long time)
        {
            // The list lives on the shared CNBGameData rather than on this view, so an entry added
            // here stays until other code removes it, and while it stays that type gets no icon.
            // Plane mode uses the statuPlane prefab with CNBStatusPlaneWidget, other modes
            // statuPre with CNBStatusWidget, both under statusContent and given the remaining
            // seconds.
            if (!MonoSingleton<CNBData.CNBGameData>.Instance.doubleFunctionTypeList.Contains(type))
            {
                MonoSingleton<CNBData.CNBGameData>.Instance.doubleFunctionTypeList.Add(type);
                if (MonoSingleton<BelmeRix.CNBGameController>.Instance.CurGameMode == CNBGameModeConfig.CNBGameModeType.Plane)
                {
                    GameObject status = Instantiate(statuPlane, statusContent);
                    status.GetComponent<BelmeRix.CNBStatusPlaneWidget>().Init(type, time);
                }
                else
                {
                    GameObject status = Instantiate(statuPre, statusContent);
                    status.GetComponent<BelmeRix.CNBStatusWidget>().Init(type, time);
                }
            }
        }
        private void WhenGameStatuChange(BelmeRix.CNBGameStatus statu, BelmeRix.CNBGameStatus newStatu)
        {
            // Gaming and Wait both count as play: the widget is created on the first such change
            // and told GameStatuIsGaming on later ones, both inside the action passed to
            // DelayAction with 0.5f. Any other status calls GameStatuIsOther at once, and is
            // ignored while no widget exists yet.
            if (newStatu == BelmeRix.CNBGameStatus.Gaming || newStatu == BelmeRix.CNBGameStatus.Wait)
            {
                StartCoroutine(CNBUtil.CNBCoroutineUtil.DelayAction(0.5f, () =>
                {
                    if (_pauseWidget == null)
                    {
                        _pauseWidget = GameObject.Instantiate(pauseWidgetPre, this.transform).GetComponent<BelmeRix.CNBGamePauseWidget>();
                    }
                    else
                    {
                        _pauseWidget.GameStatuIsGaming();
                    }
                }));
            }
            else
            {
                if (_pauseWidget != null)
                {
                    _pauseWidget.GameStatuIsOther();
                }
            }
        }
    }
}
