/*
 * Parts of the store screens: the item card, the scrolling list that picks the current card, the
 * currency shop, the unlock tip and the VIP subscription offer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeRix;
using CNBData;
using CNBRoot;
using CNBUtil;
using CNBWindow;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CNBView
{
    /// <summary>
    /// One card of the store list. Its children "Icon", "Name" and "Lock" show the skin, its name
    /// and whether it is still locked; a tap on the card calls the bean's OnClick.
    /// </summary>
    public class CNBStoreItem : MonoBehaviour
    {
        public enum SkinType
        {
            Cannon,
            Bullet,
            Map,
        }

        public class StoreSkinBean
        {
            public SkinType SkinType;
            public int ID;
            public string Name;
            /// <summary>1 is paid in coins, 2 in diamonds.</summary>
            public int Type;
            public int UnlockNumber;
            public string Description;
            public int FireSpeedProperty;
            public int FirePowerProperty;
            public int CoinsProperty;
            public bool HasUnlock;
            public Action<CNBStoreItem> OnClick;
        }

        private StoreSkinBean curItemSkinBean;
        private Dictionary<string, GameObject> _allObjects;

        public StoreSkinBean CurItemSkinBean
        {
            get { return curItemSkinBean; }
            set
            {
                curItemSkinBean = value;
                RefreshUI();
            }
        }

        void Awake()
        {
            _allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
            GetComponent<Button>().onClick.AddListener(() =>
            {
                if (curItemSkinBean != null && curItemSkinBean.OnClick != null)
                {
                    curItemSkinBean.OnClick(this);
                }
            });
        }

        public void RefreshUI()
        {
            _allObjects["Name"].GetComponent<Text>().text = curItemSkinBean.Name;
            _allObjects["Icon"].GetComponent<Image>().sprite = CNBSpriteLoadHelper.LoadSprite("StoreView", "cnb_store_" + curItemSkinBean.SkinType.ToString().ToLower() + "_" + curItemSkinBean.ID);
            _allObjects["Lock"].SetActive(!curItemSkinBean.HasUnlock);
        }

        /// <summary>Bounces the card on unscaled time, then calls done.</summary>
        public void SelectCurItemEffect(Action done)
        {
            DOTween.Sequence()
                .Append(transform.DOScale(CNBGameDataSetting.BigScale, 0.11f))
                .Append(transform.DOScale(CNBGameDataSetting.SmallScale, 0.11f))
                .Append(transform.DOScale(1f, 0.05f))
                .SetUpdate(true)
                .OnComplete(() => done());
        }
    }

    /// <summary>
    /// The store list: index is the current card among the children of the ScrollRect's content,
    /// and moving the scroll to it tells the store through the scroll event.
    /// </summary>
    public class CNBScrollContent : MonoBehaviour
    {
        public int index;
        public CNBStoreItem.SkinType curStore;

        /// <summary>Starts on the equipped skin of the current tab, or on the first card.</summary>
        public void Init()
        {
            int equipped;
            switch (curStore)
            {
                case CNBStoreItem.SkinType.Bullet:
                    equipped = CNBDataMananger.Instance.CurrentBulletSkinID;
                    break;
                case CNBStoreItem.SkinType.Map:
                    equipped = CNBDataMananger.Instance.CurrentMapSkinID;
                    break;
                default:
                    equipped = CNBDataMananger.Instance.CurrentCannonSkinID;
                    break;
            }
            var content = GetComponent<ScrollRect>().content;
            index = 0;
            for (var i = 0; i < content.childCount; i++)
            {
                if (content.GetChild(i).GetComponent<CNBStoreItem>().CurItemSkinBean.ID == equipped)
                {
                    index = i;
                }
            }
            MoveScroll();
        }

        public void MoveScroll()
        {
            var scroll = GetComponent<ScrollRect>();
            var count = scroll.content.childCount;
            scroll.horizontalNormalizedPosition = count > 1 ? (float)index / (count - 1) : 0f;
        }
    }

    /// <summary>
    /// The currency shop. Its "PageList" scrolls between the diamond page and the coin page; leaving it
    /// gives the wallet's add buttons back when ShowUserPackageAdd is set.
    /// </summary>
    public class CNBDiamondStoreView : MonoBehaviour
    {
        public const string Path = "StoreView/CNBDiamondStoreView";
        public bool ShowUserPackageAdd = true;
        private Dictionary<string, GameObject> _allObjects;

        void Awake()
        {
            _allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
            _allObjects["ShopBackBtn"].GetComponent<Button>().onClick.AddListener(() =>
            {
                var data = new Hashtable();
                data["HideCoinsAdd"] = !ShowUserPackageAdd;
                data["DiamondAddStatu"] = ShowUserPackageAdd;
                data["WithAnim"] = true;
                NotificationCenter.DefaultCenter.PostNotification(this, CNBGameNotificationConst.OnUserPackageShowStateChange, data);
                Singleton<CNBTopWindow>.Instance.CloseView(Path);
            });
        }

        public void MoveToCoinView()
        {
            _allObjects["PageList"].GetComponent<ScrollRect>().horizontalNormalizedPosition = 1f;
        }
    }

    /// <summary>Tells how a store skin is unlocked.</summary>
    public class CNBUnlockTipView : MonoBehaviour
    {
        private Dictionary<string, GameObject> _allObjects;

        void Awake()
        {
            _allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
            _allObjects["CloseBtn"].GetComponent<Button>().onClick.AddListener(() => WindowManager.CloseView("CNBUnlockTipView"));
        }

        public void initData(CNBStoreItem.StoreSkinBean bean)
        {
            string tip;
            if (bean.HasUnlock)
            {
                tip = bean.Name + " is yours";
            }
            else if (bean.SkinType == CNBStoreItem.SkinType.Cannon && bean.ID == CNBSubscribeVIPManager.Instance.VipCannonID)
            {
                tip = "Subscribe to VIP to unlock " + bean.Name;
            }
            else
            {
                var price = bean.SkinType == CNBStoreItem.SkinType.Bullet ? CNBDataMananger.Instance.CurrentBulletPrice : bean.UnlockNumber;
                tip = string.Format("Unlock {0} with {1} {2}", bean.Name, CNBDataMananger.Instance.NumberFormat(price, false), bean.Type == 2 ? "diamonds" : "coins");
            }
            _allObjects["TipText"].GetComponent<Text>().text = tip;
        }
    }

    /// <summary>
    /// The VIP offer. Subscribing goes through the billing store; once it is paid, AfterGetVIP
    /// runs and the VIP cannon's tip waits in the main view's queue.
    /// </summary>
    public class CNBSubscribeVIPView : MonoBehaviour
    {
        public const string Path = "VIP/CNBSubscribeVIPView";
        public Action AfterGetVIP;
        private Dictionary<string, GameObject> _allObjects;

        void Awake()
        {
            _allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
            _allObjects["CloseBtn"].GetComponent<Button>().onClick.AddListener(() => Singleton<CNBTopWindow>.Instance.CloseView(Path));
            _allObjects["SubscribeBtn"].GetComponent<Button>().onClick.AddListener(() =>
            {
                Singleton<EventLogger>.Instance.LogEvent("vip", "action", "subscribe");
                CNBSubscribeVIPManager.Instance.Subscribe(paid =>
                {
                    if (!paid)
                    {
                        return;
                    }
                    if (AfterGetVIP != null)
                    {
                        AfterGetVIP();
                    }
                    var vipCannon = CNBSkinManager.Instance.CannonConditionDic[CNBSubscribeVIPManager.Instance.VipCannonID];
                    MonoSingleton<CNBMainViewWindowQueue>.Instance.Enqueue(() =>
                        WindowManager.ShowView("CNBUnlockTipView", 10).GetComponent<CNBUnlockTipView>().initData(new CNBStoreItem.StoreSkinBean
                        {
                            SkinType = CNBStoreItem.SkinType.Cannon, ID = vipCannon.ID, Name = vipCannon.Name, HasUnlock = true,
                        }));
                    Singleton<CNBTopWindow>.Instance.CloseView(Path);
                });
            });
        }

        /// <summary>Marks the offer as opened from a store widget.</summary>
        public void ClickWidgetUI()
        {
            Singleton<EventLogger>.Instance.LogEvent("vip", "show", "store_widget");
        }
    }
}
