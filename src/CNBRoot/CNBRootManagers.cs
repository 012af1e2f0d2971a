/*
 * Screen-wide helpers of the game: the transition mask, the ad checks between levels, the VIP
 * subscription, the start-up setup and the wallet panel.
 */
using System;
using System.Collections;
using BelmeRix;
using CNBData;
using DG.Tweening;
using FyberPlugin;
using UnityEngine;
using UnityEngine.UI;

namespace CNBRoot
{
    /// <summary>
    /// Covers the screen, runs the switch while covered, then uncovers and calls finished; it runs
    /// on unscaled time.
    /// </summary>
    public class CNBTransitionMask : MonoSingleton<CNBTransitionMask>
    {
        private const float FadeTime = 0.3f;

        public void PlayOnce(Action covered, Action finished = null)
        {
            var image = GetComponent<Image>();
            var sequence = DOTween.Sequence().AppendInterval(FadeTime);
            if (image != null)
            {
                sequence.Join(image.DOFade(1f, FadeTime));
            }
            sequence.AppendCallback(() =>
            {
                if (covered != null)
                {
                    covered();
                }
            }).AppendInterval(FadeTime);
            if (image != null)
            {
                sequence.Join(image.DOFade(0f, FadeTime));
            }
            sequence.AppendCallback(() =>
            {
                if (finished != null)
                {
                    finished();
                }
            }).SetUpdate(true);
        }
    }

    /// <summary>
    /// Shows an interstitial ad between levels and after a lost game when one is ready and the
    /// player is not VIP; the callback runs once the ad closes, or at once without one.
    /// </summary>
    public class CNBADShowManager : Singleton<CNBADShowManager>
    {
        public void CheckUpgradeAd(Action done)
        {
            ShowInterstitial("level_up", done);
        }

        public void CheckResultAd(Action done)
        {
            ShowInterstitial("game_over", done);
        }

        private void ShowInterstitial(string place, Action done)
        {
            if (!CNBSubscribeVIPManager.Instance.IsSubscribing && AdPlayer.IsInterstitialReady())
            {
                Singleton<EventLogger>.Instance.LogEvent("interstitial", "show", place);
                AdPlayer.ShowInterstitial(done);
                return;
            }
            done();
        }
    }

    /// <summary>
    /// The VIP subscription, which owns the VIP cannon. Its state comes from the billing store; the
    /// store switch "VipSwitch" only hides the VIP cannon from the store.
    /// </summary>
    public class CNBSubscribeVIPManager : Singleton<CNBSubscribeVIPManager>
    {
        public const string ProductId = "vip_weekly";
        public readonly int VipCannonID = 4;

        /// <summary>Raised with the new state after a subscription attempt.</summary>
        public event Action<bool> OnSubscriptionStatuChange;

        public bool IsSubscribing
        {
            get { return BillingStore.HasSubscription(ProductId); }
        }

        public bool CanShowVipCannonInStore()
        {
            return PlayerPrefs.GetInt("VipSwitch", 1) == 1;
        }

        public void Subscribe(Action<bool> done)
        {
            BillingStore.Purchase(ProductId, paid =>
            {
                if (OnSubscriptionStatuChange != null)
                {
                    OnSubscriptionStatuChange(paid);
                }
                done(paid);
            });
        }
    }

    /// <summary>
    /// Prepares the game data on the loading screen and reports the progress, or a network error
    /// when there is no connection.
    /// </summary>
    public class CNBGameSetUp : MonoSingleton<CNBGameSetUp>
    {
        public void DoSetup()
        {
            StartCoroutine(Setup());
        }

        private IEnumerator Setup()
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Post(CNBView.CNBLoadingViewNotificationConst.NetworkError, true);
                yield break;
            }
            Post(CNBView.CNBLoadingViewNotificationConst.Progress, 0.3f);
            yield return null;
            Post(CNBView.CNBLoadingViewNotificationConst.Progress, 0.6f);
            yield return null;
            Post(CNBView.CNBLoadingViewNotificationConst.Progress, 1.0f);
        }

        private void Post(string key, object value)
        {
            var data = new Hashtable();
            data[key] = value;
            NotificationCenter.DefaultCenter.PostNotification(this, CNBGameNotificationConst.OnLoadingProgressChange, data);
        }
    }

    /// <summary>
    /// The wallet panel: coin count and icon, with the diamond view beside them. It follows
    /// OnUserPackageShowStateChange: "isShow" shows or hides it, "HideCoinsAdd" hides the coin
    /// add button and "DiamondAddStatu" with "WithAnim" goes to the diamond add button.
    /// </summary>
    public class CNBUserPackage : MonoSingleton<CNBUserPackage>
    {
        public enum PackageType
        {
            Coin,
            Diamond,
        }

        private System.Collections.Generic.Dictionary<string, GameObject> _allObjects;

        void Awake()
        {
            MonoSingleton<CNBUserPackage>.instance = this;
            _allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
            NotificationCenter.DefaultCenter.AddObserver(this, CNBGameNotificationConst.OnUserPackageShowStateChange);
        }

        void Start()
        {
            RefreshCoin();
        }

        void OnDestroy()
        {
            NotificationCenter.DefaultCenter.RemoveObserver(this, CNBGameNotificationConst.OnUserPackageShowStateChange);
        }

        public GameObject GetIcon(PackageType type)
        {
            return type == PackageType.Coin ? _allObjects["CoinIcon"] : GetComponentInChildren<CNBView.CNBDiamondView>().Icon.gameObject;
        }

        /// <summary>Bumps the coin icon and shows the current coin count.</summary>
        public void CoinScaleAnimation()
        {
            RefreshCoin();
            var icon = _allObjects["CoinIcon"].transform;
            icon.DOKill();
            DOTween.Sequence()
                .Append(icon.DOScale(CNBGameDataSetting.BigScale, 0.11f))
                .Append(icon.DOScale(1f, 0.11f))
                .SetUpdate(true);
        }

        private void RefreshCoin()
        {
            _allObjects["CoinNum"].GetComponent<Text>().text = CNBDataMananger.Instance.NumberFormat(CNBDataMananger.Instance.Coin);
        }

        public void OnUserPackageShowStateChange(NotificationCenter.Notification notification)
        {
            var data = notification.data;
            if (data == null)
            {
                return;
            }
            RefreshCoin();
            if (data.ContainsKey("isShow"))
            {
                _allObjects["Content"].SetActive((bool)data["isShow"]);
            }
            if (data.ContainsKey("HideCoinsAdd"))
            {
                _allObjects["CoinAdd"].SetActive(!(bool)data["HideCoinsAdd"]);
            }
            if (data.ContainsKey("DiamondAddStatu"))
            {
                GetComponentInChildren<CNBView.CNBDiamondView>().UpdateAddImg((bool)data["DiamondAddStatu"], data.ContainsKey("WithAnim") && (bool)data["WithAnim"]);
            }
        }
    }
}
