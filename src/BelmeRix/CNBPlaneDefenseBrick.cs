/*
 * Defense brick: bullets do a quarter of normal damage, and its colour stays fixed after launch.
 */
using System;
using CNBUtil;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;

namespace BelmeRix
{
    /// <summary>
    /// 描述 3飞机砖头防御
    /// </summary>
    public class CNBPlaneDefenseBrick : CNBPlaneBrick
    {
        #region Unity回调

        void Awake()
        {
            base.Awake();

            doRefreshBrickUI = delegate
            {
                // Set inside the refresh delegate, so it takes effect when Launch calls
                // RefreshBrickUI.
                defenseParam = 4;
                canChangeBrickColor = false;
                ShowBrickScore();
                RefreshBrickColor(false);
                ChangeNumberColor(CNBGameDataSetting.AfterBrickHitGunCarriageNormalColor);
            };
        }

        #endregion
    }
}
