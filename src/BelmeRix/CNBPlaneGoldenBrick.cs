/*
 * Golden brick: shows no number and never changes colour; bullets still lower its hidden number
 * until it breaks.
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
    /// 描述 飞机金色砖头
    /// </summary>
    public class CNBPlaneGoldenBrick : CNBPlaneBrick
    {
        #region Unity回调

        void Awake()
        {
            base.Awake();

            doRefreshBrickUI = delegate
            {
                _numberText.text = string.Empty;
                canChangeBrickColor = false;
                canShowBrickText = false;
            };
            doAfterCollisionEnter = () =>
            {
                // Runs before damage on each bullet hit: unless the y velocity equals 5, the brick
                // is sent straight down at 5 units per second.
                if (_rb.velocity.y != 5)
                {
                    _rb.velocity = new Vector2(0, -5f);
                }
            };
        }

        #endregion
        
    }
}
