/*
 * Displays the player's diamond count and keeps it current: Start fills the text and subscribes
 * ShowDiamonds to the data manager's OnDiamondChange, and OnDestroy removes that handler. Pressing
 * the add button logs an event and calls the transition mask's PlayOnce with two callbacks, one
 * opening the diamond store view and one posting a package-visibility notification. The add icon
 * pops in at start, UpdateAddImg lets other code enable, disable and animate it, and
 * DiamondScaleAnimation pulses the number.
 */
using System.Collections;
using DG.Tweening;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CNBView
{
    public class CNBDiamondView : MonoBehaviour
    {
        [SerializeField]
        private Text diamondNum;
        public Button addDiamond;
        [SerializeField]
        private Image addImg;
        public Image Icon;

        #region 生命周期
        // Use this for initialization
        private bool _canClick = true;
        void Start()
        {
            // The count is filled once here; after that only OnDiamondChange, subscribed below,
            // refreshes it.
            ShowDiamonds();

            this.addDiamond.onClick.AddListener(delegate
            {
                Singleton<EventLogger>.Instance.LogEvent("main_scene", "click", "add_diamonds");
                MonoSingleton<CNBRoot.CNBTransitionMask>.Instance.PlayOnce(() =>
                {
                //转场后
                Singleton<CNBWindow.CNBTopWindow>.Instance.ShowView("StoreView/CNBDiamondStoreView");
                }, () =>
                {
                    #region 购物车
                    Hashtable hash = new Hashtable();
                    hash.Add("HideCoinsAdd", false);
                    hash.Add("DiamondAddStatu", false);
                    hash.Add("WithAnim", false);
                    NotificationCenter.DefaultCenter.PostNotification(this, BelmeRix.CNBGameNotificationConst.OnUserPackageShowStateChange, hash);
                    #endregion
                });
            });

            //监听钻石数变化
            Singleton<CNBData.CNBDataMananger>.Instance.OnDiamondChange += ShowDiamonds;

            // Runs only if the icon is active at start. From() makes the first step jump the scale
            // to 0 and grow back to the current scale in 0.11 s; it then goes to BigScale,
            // SmallScale and finally 1, taking 0.44 s in all.
            if (this.addImg.gameObject.activeSelf)
            {
                DG.Tweening.Sequence seq = DOTween.Sequence();
                seq.Append(addImg.transform.DOScale(0f, 0.11f).From())
                .Append(addImg.transform.DOScale(BelmeRix.CNBGameDataSetting.BigScale, 0.11f))
                .Append(addImg.transform.DOScale(BelmeRix.CNBGameDataSetting.SmallScale, 0.183f))
                .Append(addImg.transform.DOScale(1f, 0.037f));
                seq.SetAutoKill();
            }
        }

        void OnDestroy()
        {
            // Without this the data manager would keep calling ShowDiamonds on a destroyed view.
            Singleton<CNBData.CNBDataMananger>.Instance.OnDiamondChange -= ShowDiamonds;
        }

        #endregion

        /// <summary>
        /// 显示钻石数据
        /// </summary>
        private void ShowDiamonds()
        {
            int diamond = Singleton<CNBData.CNBDataMananger>.Instance.Diamond;
            diamondNum.text = Singleton<CNBData.CNBDataMananger>.Instance.NumberFormat(diamond);
        }

        public void UpdateAddImg(bool show, bool withAnim = true)
        {
            // Asking to show while WindowManager.GetView finds no home view only disables the
            // button and returns, leaving the icon's scale as it is.
            if (show&& !WindowManager.GetView("HomeView/CNBHomeView"))
            {
                this.addDiamond.interactable = false;
                return;
            }
            this.addDiamond.interactable = show;
            if (withAnim)
            {

                if (show)
                {
                    DG.Tweening.Sequence seq = DOTween.Sequence();
                    seq.Append(addImg.transform.DOScale(0f, 0.11f).From())
                       .Append(addImg.transform.DOScale(BelmeRix.CNBGameDataSetting.BigScale, 0.11f))
                       .Append(addImg.transform.DOScale(BelmeRix.CNBGameDataSetting.SmallScale, 0.183f))
                       .Append(addImg.transform.DOScale(1f, 0.037f));
                    seq.SetAutoKill();
                }
                else
                {
                    // Skips the shrink when the icon's x scale is already 0, so hiding it twice
                    // does not flash it up to SmallScale and BigScale first; the sequence lasts
                    // 0.44 s.
                    if (this.addImg.transform.localScale.x > 0f)
                    {
                        DG.Tweening.Sequence seq = DOTween.Sequence();
                        seq.Append(addImg.transform.DOScale(BelmeRix.CNBGameDataSetting.SmallScale, 0.037f))
                           .Append(addImg.transform.DOScale(BelmeRix.CNBGameDataSetting.BigScale, 0.183f))
                           .Append(addImg.transform.DOScale(0f, 0.22f));
                        seq.SetAutoKill();
                    }
                }
            }
            else
            {
                // Without animation the icon scales to 1 when shown or 0 when hidden, in 0.11 s.
                this.addImg.transform.DOScale(show ? 1f : 0f, 0.11f);
            }
        }


        public void DiamondScaleAnimation()
        {
            // Grows the number to 1.2 and back, 0.08 s each way; SetUpdate(true) runs it on
            // unscaled time, so it still plays while Time.timeScale is 0.
            var seq = DOTween.Sequence();
            seq.Append(diamondNum.transform.DOScale(Vector3.one * 1.2f, 0.08f).SetEase(Ease.Linear))
                .Append(diamondNum.transform.DOScale(Vector3.one, 0.08f).SetEase(Ease.Linear)).SetUpdate(true).SetAutoKill();
        }
    }
}
