/*
 * Runs the skin store screen. Three tabs (cannon, bullet, background) each rebuild a scrolling
 * list of item cards from the skin manager's tables, and the card at the scroll index is the
 * current item that every price, button and description refresh reads. Toggle changes rebuild the
 * list, and scroll changes refresh the price and buttons. The confirm buttons do one of four
 * things: open the subscription view, send a short-balance player to the currency shop, charge for
 * and unlock a locked skin, or equip an owned one and close the screen behind a transition. Awake
 * collects children and hooks the subscription event that OnDestroy releases, and Init must follow
 * it to wire listeners and pick the first tab.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using BelmeRix;
using CNBData;
using System;
using CNBWindow;
using CNBRoot;
using CNBUtil;
using CNBEventLgger;

namespace CNBView
{
    public class CNBStoreView : MonoBehaviour
    {
        /// <summary>
        /// Resolves to the card at the scroll list's index among the children of content, so it is
        /// only valid once a tab has filled the list and while that index is within the child
        /// count.
        /// </summary>
        private CNBStoreItem curStoreItem => content.GetChild(storeList.index).GetComponent<CNBStoreItem>();
        private const string hasBoughtImgPath = "cnb_dailyTask_claim";
        private const string buyBtnImgPath = "StoreView/cnb_store_comfir_btn";
        private Sprite buyBtnImg;
        private Sprite hasBoughtImg;
        private Sprite mapFalseBtnImg;
        /// <summary>
        /// Child objects of this view keyed by name, filled once in Awake; each lookup below throws
        /// a KeyNotFoundException if the prefab has no child of that name.
        /// </summary>
        private Dictionary<string, GameObject> _allObjects;
        private Transform content;
        private CNBScrollContent storeList;
        private GameObject itemPre;
        private GameObject boughtBtnStatu;
        private GameObject mapComfir;
        private GameObject cannonDes;

        private Text titleText;
        private Text priceCount;
        private Text cannonText;
        private Text bulletText;
        private Text mapText;
        private Button comfirBtn;
        private Button mapComfirBtn;
        private Button mapTipBtn;
        private Button backBtn;
        private Toggle cannonToggle;
        private Toggle bulletToggle;
        private Toggle mapToggle;

        private Image coinIcon;
        private Image backGround;

        public const string storeItemPrePath = "StoreView/CNBStoreItem";
        /// <summary>
        /// Set when the subscription view reports that VIP was obtained; ExitView reads it after
        /// the close transition to open the main view's queued windows.
        /// </summary>
        public bool ShowVipRewardView = false;

        private const string textBlueColor = "#6FC1FFFF";
        private const string btnOnColor = "#01D5FFFF";
        private const string btnOffColor = "#1A6FB2FF";

        /// <summary>
        /// Tab whose list is currently built; ChangeStoreType sets it, and the scroll, confirm and
        /// subscription handlers branch on it.
        /// </summary>
        private CNBStoreItem.SkinType curStoreType = CNBStoreItem.SkinType.Cannon;

        private void Awake()
        {
            _allObjects = GameUIUtils.CollectAllGameObjects(gameObject);

            content = _allObjects["Content"].transform;
            boughtBtnStatu = _allObjects["HasBought"];
            mapComfir = _allObjects["MapComfir"];
            storeList = _allObjects["StoreList"].GetComponent<CNBScrollContent>();

            comfirBtn = _allObjects["ComfirBtn"].GetComponent<Button>();
            mapComfirBtn = _allObjects["MapComfirBtn"].GetComponent<Button>();
            mapTipBtn = _allObjects["TipBtn"].GetComponent<Button>();
            backBtn = _allObjects["BackBtn"].GetComponent<Button>();

            titleText = _allObjects["TitleText"].GetComponent<Text>();
            priceCount = _allObjects["coinNum"].GetComponent<Text>();
            cannonText = _allObjects["cannonText"].GetComponent<Text>();
            bulletText = _allObjects["bulletText"].GetComponent<Text>();
            mapText = _allObjects["mapText"].GetComponent<Text>();

            cannonDes = _allObjects["CannonDes"];

            cannonToggle = _allObjects["CannonBtn"].GetComponent<Toggle>();
            bulletToggle = _allObjects["BulletBtn"].GetComponent<Toggle>();
            mapToggle = _allObjects["SkinBtn"].GetComponent<Toggle>();

            coinIcon = _allObjects["coinIcon"].GetComponent<Image>();
            backGround = _allObjects["Background"].GetComponent<Image>();

            // Card prefab instantiated once per table entry whenever a tab is built.
            itemPre = AssetUtils.GetView(storeItemPrePath, null, true);

            //预加载
            buyBtnImg = CNBSpriteLoadHelper.LoadSprite("StoreView", "cnb_store_comfir_btn");
            hasBoughtImg = CNBSpriteLoadHelper.LoadSprite("DailyTasks", hasBoughtImgPath);
            // Shown on the background select button while the selected background is still locked.
            mapFalseBtnImg = CNBSpriteLoadHelper.LoadSprite("MainView", "update_btn_not_enough");

            // Every scroll movement refreshes the price and buttons for whichever card is now at
            // the index; the position argument itself is ignored.
            storeList.GetComponent<ScrollRect>().onValueChanged.AddListener(OnScrollValueChange);

            // Lets a subscription change made while the store is open relabel the VIP cannon at
            // once; OnDestroy removes the handler so the singleton stops calling this view after
            // it is gone.
            Singleton<CNBSubscribeVIPManager>.Instance.OnSubscriptionStatuChange += OnSubscriptionStatuChange;
        }

        private void OnDestroy()
        {
            Singleton<CNBSubscribeVIPManager>.Instance.OnSubscriptionStatuChange -= OnSubscriptionStatuChange;
        }

        /// <summary>
        /// Each call adds another set of listeners, since none are removed here.
        /// </summary>
        public void Init(CNBStoreItem.SkinType type)
        {
            // When the VIP cannon may not be shown, the skin manager is asked to remove it before
            // the cannon list is built from its tables.
            if (!Singleton<CNBSubscribeVIPManager>.Instance.CanShowVipCannonInStore())
            {
                Singleton<CNBSkinManager>.Instance.RemoveVipCannonWhenVipSwitchFalse();
            }

            backBtn.onClick.AddListener(ExitView);
            // The shared confirm button acts on the tab active at click time, not the one passed
            // to Init.
            comfirBtn.onClick.AddListener(() => { RefreshComfirBtn(curStoreType); });
            mapComfirBtn.onClick.AddListener(ChooseMap);
            // Passes the current card itself, so OnItemClick compares the card with itself and
            // takes its tip branch.
            mapTipBtn.onClick.AddListener(() => { OnItemClick(curStoreItem); });

            // Each toggle's handler restyles its own tab and, when it turns on, rebuilds the list
            // for that skin type.
            cannonToggle.onValueChanged.AddListener((isOn) => { RefreshTopUI(isOn, "Choose Cannon", CNBStoreItem.SkinType.Cannon, cannonText, cannonToggle.GetComponent<Image>()); });
            bulletToggle.onValueChanged.AddListener((isOn) => { RefreshTopUI(isOn, "Choose Bullet", CNBStoreItem.SkinType.Bullet, bulletText, bulletToggle.GetComponent<Image>()); });
            mapToggle.onValueChanged.AddListener((isOn) => { RefreshTopUI(isOn, "Choose Skin", CNBStoreItem.SkinType.Map, mapText, mapToggle.GetComponent<Image>()); });

            // Setting isOn runs the toggle's listener, which builds the list; a Unity toggle only
            // fires when its value actually changes, and an unknown type builds nothing.
            switch (type)
            {
                case CNBStoreItem.SkinType.Cannon:
                    cannonToggle.isOn = true;
                    break;
                case CNBStoreItem.SkinType.Bullet:
                    bulletToggle.isOn = true;
                    break;
                case CNBStoreItem.SkinType.Map:
                    mapToggle.isOn = true;
                    break;
                default:
                    break;
            }
            // Needs a built list because it reads the current card; ChangeStoreType hides the
            // description object on the bullet and background tabs, so the text only shows for
            // cannons.
            CannonDesRefreshText(curStoreItem.CurItemSkinBean);

            // Plane mode relabels the cannon tab as fighters and hides the bullet and background
            // tabs, leaving only the cannon list reachable.
            if (MonoSingleton<CNBGameController>.Instance.CurGameMode == CNBGameModeConfig.CNBGameModeType.Plane)
            {
                backGround.sprite = CNBSpriteLoadHelper.LoadSprite("StoreView", "cnb_store_bg_plane");
                titleText.text = "Choose Fighters";
                cannonText.text = "FIGHTERS";
                bulletToggle.gameObject.SetActive(false);
                mapToggle.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Rebuilds the list for one skin type: it clears the old cards, creates one card per table
        /// entry in dictionary order, re-inits the scroll list, and refreshes the buttons for the
        /// card at the index.
        /// </summary>
        private void ChangeStoreType(CNBStoreItem.SkinType type)
        {
            curStoreType = type;
            // Runs childCount times but always destroys child 0. DestroyImmediate detaches it at
            // once, so the next child moves into index 0 and the new cards below start at index 0
            // within this same frame, which curStoreItem relies on. A deferred Destroy would leave
            // the old children in place until the frame ends.
            for (int i = content.childCount - 1; i >= 0; i--)
            {
                DestroyImmediate(content.GetChild(0).gameObject);
            }

            cannonDes.SetActive(curStoreType == CNBStoreItem.SkinType.Cannon);

            switch (type)
            {
                case CNBStoreItem.SkinType.Map:
                    var mapConditionDic = Singleton<CNBSkinManager>.Instance.MapConditionDic;
                    // The background tab uses its own select button instead of the buy button.
                    SetBtnStatu(false);

                    foreach (var item in mapConditionDic)
                    {
                        var storeItem = Instantiate(itemPre, content);
                        storeItem.GetComponent<CNBStoreItem>().CurItemSkinBean = new CNBStoreItem.StoreSkinBean()
                        {
                            SkinType = type,
                            ID = item.Value.ID,
                            Name = item.Value.Name,
                            Type = item.Value.Type,
                            UnlockNumber = item.Value.UnlockNumber,
                            Description = item.Value.Description,
                            HasUnlock = Singleton<CNBSkinManager>.Instance.UnlockedSkinIdList.Contains(item.Value.ID),
                            OnClick = (tItem) =>
                            {
                                // Tapping a card makes it the selection by its position among the
                                // siblings and scrolls the list to it.
                                storeList.index = tItem.gameObject.transform.GetSiblingIndex();
                                storeList.MoveScroll();
                            }
                        };
                    }
                    break;
                case CNBStoreItem.SkinType.Cannon:
                    // Cannon cards carry the price, the currency type and the three stat bonuses
                    // that feed the description text.
                    var cannonConditionDic = Singleton<CNBSkinManager>.Instance.CannonShowInStoreDic;
                    SetBtnStatu(true);
                    foreach (var item in cannonConditionDic)
                    {
                        var storeItem = Instantiate(itemPre, content);
                        storeItem.GetComponent<CNBStoreItem>().CurItemSkinBean = new CNBStoreItem.StoreSkinBean()
                        {
                            SkinType = type,
                            ID = item.Value.ID,
                            Name = item.Value.Name,
                            Type = item.Value.Type,
                            UnlockNumber = item.Value.UnlockNumber,
                            FireSpeedProperty = item.Value.FireSpeed,
                            FirePowerProperty = item.Value.FirePower,
                            CoinsProperty = item.Value.Coins,
                            HasUnlock = Singleton<CNBSkinManager>.Instance.UnlockedSkinIdList.Contains(item.Value.ID),
                            OnClick = (tItem) =>
                            {
                                storeList.index = tItem.gameObject.transform.GetSiblingIndex();
                                storeList.MoveScroll();
                            }
                        };
                    }
                    break;
                case CNBStoreItem.SkinType.Bullet:
                    // Bullet cards carry no price; the price shown and charged is the single
                    // shared bullet price from the data manager.
                    var bulletConditionDic = Singleton<CNBSkinManager>.Instance.BulletConditionDic;
                    SetBtnStatu(true);
                    foreach (var item in bulletConditionDic)
                    {
                        var storeItem = Instantiate(itemPre, content);
                        storeItem.GetComponent<CNBStoreItem>().CurItemSkinBean = new CNBStoreItem.StoreSkinBean()
                        {
                            SkinType = type,
                            ID = item.Value.ID,
                            Name = item.Value.Name,
                            HasUnlock = Singleton<CNBSkinManager>.Instance.UnlockedSkinIdList.Contains(item.Value.ID),
                            OnClick = (tItem) =>
                            {
                                storeList.index = tItem.gameObject.transform.GetSiblingIndex();
                                storeList.MoveScroll();
                            }
                        };
                    }
                    break;
            }

            // The scroll list learns the tab and re-initialises over the new children before any
            // refresh reads its index.
            storeList.curStore = type;
            storeList.Init();

            // Rebuilding does not scroll, so the refresh is called directly to set the price and
            // buttons for the new list.
            OnScrollValueChange(Vector2.zero);
        }

        /// <summary>
        /// When on, the tab rebuilds the list, turns its text white and its button the highlight
        /// colour, and sets the screen title. When off, it only dims to the blue text and the
        /// darker button colour.
        /// </summary>
        private void RefreshTopUI(bool isOn, string title, CNBStoreItem.SkinType type, Text targetText, Image targetBtn)
        {
            if (isOn)
            {
                ChangeStoreType(type);
                targetText.color = Color.white;
                targetBtn.color = ColorUtil.HexToColor(btnOnColor);
                titleText.text = title;
            }
            else
            {
                targetText.color = ColorUtil.HexToColor(textBlueColor);
                targetBtn.color = ColorUtil.HexToColor(btnOffColor);
            }
        }

        private void OnScrollValueChange(Vector2 pos)
        {
            switch (curStoreType)
            {
                case CNBStoreItem.SkinType.Cannon:
                    RefreshStorePrice(curStoreItem.CurItemSkinBean.UnlockNumber);
                    CannonDesRefreshText(curStoreItem.CurItemSkinBean);
                    break;
                // Every bullet card shows the same shared price, whichever card is selected.
                case CNBStoreItem.SkinType.Bullet:
                    RefreshStorePrice(Singleton<CNBDataMananger>.Instance.CurrentBulletPrice);
                    break;
                // The background select button is only clickable for an unlocked background; a
                // locked one shows the not-enough sprite.
                case CNBStoreItem.SkinType.Map:
                    if (!curStoreItem.CurItemSkinBean.HasUnlock)
                    {
                        mapComfirBtn.interactable = false;
                        mapComfirBtn.GetComponent<Image>().sprite = mapFalseBtnImg;
                    }
                    else
                    {
                        mapComfirBtn.interactable = true;
                        mapComfirBtn.GetComponent<Image>().sprite = hasBoughtImg;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// The price argument is shown only for a locked card that is not the VIP cannon; the owned
        /// and VIP states hide the price and show a label instead.
        /// </summary>
        private void RefreshStorePrice(int price)
        {
            var curBean = curStoreItem.CurItemSkinBean;
            // The VIP cannon is never priced in currency. Without a subscription it shows SUPER
            // with the buy sprite; with one it is marked owned on the spot.
            if (curBean.ID == Singleton<CNBSubscribeVIPManager>.Instance.VipCannonID)
            {
                if (!Singleton<CNBSubscribeVIPManager>.Instance.IsSubscribing)
                {
                    boughtBtnStatu.GetComponent<Text>().text = "SUPER";
                    boughtBtnStatu.SetActive(true);
                    priceCount.gameObject.SetActive(false);
                    comfirBtn.GetComponent<Image>().sprite = buyBtnImg;
                }
                else
                {
                    // Marks the card's bean owned, so a later confirm click equips the cannon
                    // instead of treating it as a purchase.
                    curBean.HasUnlock = true;
                    boughtBtnStatu.GetComponent<Text>().text = "OK";
                    boughtBtnStatu.SetActive(true);
                    priceCount.gameObject.SetActive(false);
                    comfirBtn.GetComponent<Image>().sprite = hasBoughtImg;
                }
            }
            else
            {
                if (curBean.HasUnlock)
                {
                    boughtBtnStatu.GetComponent<Text>().text = "OK";
                    boughtBtnStatu.SetActive(true);
                    priceCount.gameObject.SetActive(false);
                    comfirBtn.GetComponent<Image>().sprite = hasBoughtImg;
                }
                else
                {
                    boughtBtnStatu.SetActive(false);
                    priceCount.gameObject.SetActive(true);
                    priceCount.text = Singleton<CNBDataMananger>.Instance.NumberFormat(price, false);
                    comfirBtn.GetComponent<Image>().sprite = buyBtnImg;
                    // Type 2 shows the diamond icon and any other value the coin icon, matching
                    // the currency that RefreshComfirBtn charges.
                    coinIcon.sprite = CNBSpriteLoadHelper.LoadSprite("MainView", curBean.Type == 2 ? "cnb_diamonds_main_icon" : "coins_main_icon");
                }
            }
        }

        /// <summary>
        /// Only cannon and bullet are handled here; backgrounds go through ChooseMap. The price is
        /// passed by reference so UnlockNewSkin can raise it. The cannon's copy is a local and is
        /// dropped, while the bullet price is written back to the data manager, so the next bullet
        /// costs more.
        /// </summary>
        private void RefreshComfirBtn(CNBStoreItem.SkinType type)
        {
            switch (type)
            {
                case CNBStoreItem.SkinType.Cannon:
                    int curCannonPrice = curStoreItem.CurItemSkinBean.UnlockNumber;
                    OnClickComfirBtn(ref curCannonPrice, "action", "cannon_", CNBEventLgger.CNBPropItemType.cannon, curStoreItem.CurItemSkinBean.Type == 2 ? UnlockItemType.Diamond : UnlockItemType.Coin);
                    break;
                case CNBStoreItem.SkinType.Bullet:
                    int curBulletPrice = Singleton<CNBDataMananger>.Instance.CurrentBulletPrice;
                    OnClickComfirBtn(ref curBulletPrice, "bullet", "bullet", CNBEventLgger.CNBPropItemType.bullet, curStoreItem.CurItemSkinBean.Type == 2 ? UnlockItemType.Diamond : UnlockItemType.Coin);
                    Singleton<CNBDataMananger>.Instance.CurrentBulletPrice = curBulletPrice;
                    break;
            }
        }

        /// <summary>
        /// Checks in this order: the subscription offer for an unsubscribed VIP cannon, the
        /// currency shop when the balance is short, purchase of a locked skin, and otherwise
        /// equipping the owned skin and leaving.
        /// </summary>
        private void OnClickComfirBtn(ref int curPrice, string eventAction, string eventGameBuy, CNBEventLgger.CNBPropItemType propItemType, UnlockItemType type)
        {
            if (CheckIsVipCannonAndNoSubscribe())
            {
                var subView = Singleton<CNBTopWindow>.Instance.ShowView("VIP/CNBSubscribeVIPView");
                subView.GetComponent<CNBSubscribeVIPView>().ClickWidgetUI();

                // Only records the grant; the reward flow opens from ExitView once this screen
                // closes.
                subView.GetComponent<CNBSubscribeVIPView>().AfterGetVIP = () =>
                {
                    ShowVipRewardView = true;
                };
                return;
            }

            if (!curStoreItem.CurItemSkinBean.HasUnlock)
            {
                int balance = 0;

                if (type == UnlockItemType.Diamond)
                {
                    balance = Singleton<CNBDataMananger>.Instance.Diamond;
                }
                else
                {
                    balance = Singleton<CNBDataMananger>.Instance.Coin;
                }

                // A balance equal to the price is enough. For example, a price of 800 with 800
                // coins buys, while a price of 801 sends the player to the shop.
                if (curPrice > balance)
                {
                    // Opens the currency shop behind the transition; a coin shortfall moves it
                    // straight to the coin page, and a diamond shortfall opens it without moving.
                    var onCovered = new Action(() =>
                    {
                        var storeView = Singleton<CNBTopWindow>.Instance.ShowView("StoreView/CNBDiamondStoreView").GetComponent<CNBDiamondStoreView>();
                        storeView.ShowUserPackageAdd = false;

                        if (type == UnlockItemType.Coin)
                        {
                            storeView.MoveToCoinView();
                        }
                    });

                    MonoSingleton<CNBTransitionMask>.Instance.PlayOnce(onCovered, null);
                    return;
                }

                UnlockNewSkin(eventAction, eventGameBuy, propItemType, ref curPrice, type);
                // The bean is now unlocked, so this shows the owned label; a raised price only
                // appears later on a locked card that reads it, such as another bullet.
                RefreshStorePrice(curPrice);
                return;
            }

            // Bullets log under the cannon_page category too; only the action string differs.
            Singleton<EventLogger>.Instance.LogEvent("cannon_page", eventAction, "select_" + curStoreItem.CurItemSkinBean.ID, null);
            Singleton<EventLogger>.Instance.LogEvent("cannon_page", eventAction, "click_ok", null);

            if (curStoreType == CNBStoreItem.SkinType.Cannon)
            {
                Singleton<CNBDataMananger>.Instance.CurrentCannonSkinID = curStoreItem.CurItemSkinBean.ID;
                NotificationCenter.DefaultCenter.PostNotification(this, CNBGameNotificationConst.OnCannonSkinChange);
            }
            else if (curStoreType == CNBStoreItem.SkinType.Bullet)
            {
                Singleton<CNBDataMananger>.Instance.CurrentBulletSkinID = curStoreItem.CurItemSkinBean.ID;
            }

            // The screen closes only after the card's selection effect calls back.
            curStoreItem.SelectCurItemEffect(() => { ExitView(); });
        }

        /// <summary>
        /// Charges and logs the current price before raising it, so the deduction and both buy
        /// events use the old value. The balance check is done by OnClickComfirBtn before this
        /// runs.
        /// </summary>
        private void UnlockNewSkin(string eventAction, string eventGameBuy, CNBEventLgger.CNBPropItemType propItemType, ref int price, UnlockItemType type)
        {
            var curBean = curStoreItem.CurItemSkinBean;

            Singleton<EventLogger>.Instance.LogEvent("cannon_page", eventAction, "unlock_" + curBean.ID, null);
            Singleton<EventLogger>.Instance.OnGameBuy(eventGameBuy + curBean.ID, 1, price);
            Singleton<CNBEventLgger.CNBXiCustionTrackHelper>.Instance.TrackGainItem(CNBEventLgger.CNBGameType.normal, new CNBEventLgger.CNBPropItemModel() { item_type = propItemType, item_name = curBean.ID.ToString() });

            if (type == UnlockItemType.Diamond)
            {
                Singleton<CNBDataMananger>.Instance.Diamond -= price;
            }
            else
            {
                Singleton<CNBDataMananger>.Instance.Coin -= price;
            }

            Singleton<CNBSkinManager>.Instance.AddUnlockedSkinName(curBean.ID);
            curBean.HasUnlock = true;
            curStoreItem.RefreshUI();

            // Below 6400 the price doubles, and from 6400 up it becomes 10000. For example, 1600
            // becomes 3200, then 6400, then 10000, then stays 10000. Likewise 5000 doubles to
            // 10000, and 6000 doubles to 12000 because it is under 6400.
            if (price >= 6400)
            {
                price = 10000;
            }
            else
            {
                price += price;
            }

            // Only a cannon unlock posts the unlock notification.
            if (curStoreType == CNBStoreItem.SkinType.Cannon)
            {
                NotificationCenter.DefaultCenter.PostNotification(this, CNBGameNotificationConst.OnUnlockNewCannon);
            }
        }

        /// <summary>
        /// The select button is interactable only for an unlocked background, so no price or
        /// ownership check is made here.
        /// </summary>
        private void ChooseMap()
        {
            Singleton<EventLogger>.Instance.LogEvent("background_page", "action", "select_" + curStoreItem.CurItemSkinBean.ID, null);
            Singleton<CNBDataMananger>.Instance.CurrentMapSkinID = curStoreItem.CurItemSkinBean.ID;
            NotificationCenter.DefaultCenter.PostNotification(this, CNBGameNotificationConst.OnMapSkinChange);

            curStoreItem.SelectCurItemEffect(() =>
            {
                ExitView();
            });
        }

        /// <summary>
        /// The confirm path checks this before any price check, so the VIP cannon is never bought
        /// with currency.
        /// </summary>
        private bool CheckIsVipCannonAndNoSubscribe()
        {
            return curStoreItem.CurItemSkinBean.ID == Singleton<CNBSubscribeVIPManager>.Instance.VipCannonID && !Singleton<CNBSubscribeVIPManager>.Instance.IsSubscribing;
        }

        /// <summary>
        /// Reads the subscription state from the manager and sets ownership on the first card's
        /// bean. It then refreshes the labels for the current card, even when another tab is open.
        /// </summary>
        private void OnSubscriptionStatuChange(bool isSubscribe)
        {
            var curBean = curStoreItem.CurItemSkinBean;
            if (CheckIsVipCannonAndNoSubscribe())
            {
                content.GetChild(0).GetComponent<CNBStoreItem>().CurItemSkinBean.HasUnlock = false;
            }
            else if (curBean.ID == Singleton<CNBSubscribeVIPManager>.Instance.VipCannonID && Singleton<CNBSubscribeVIPManager>.Instance.IsSubscribing)
            {
                content.GetChild(0).GetComponent<CNBStoreItem>().CurItemSkinBean.HasUnlock = true;
            }
            RefreshStorePrice(curStoreType == CNBStoreItem.SkinType.Bullet ? Singleton<CNBDataMananger>.Instance.CurrentBulletPrice : curBean.UnlockNumber);
        }

        /// <summary>
        /// True shows the buy or equip button for cannons and bullets; false shows the background
        /// select button instead.
        /// </summary>
        private void SetBtnStatu(bool isBuy)
        {
            comfirBtn.gameObject.SetActive(isBuy);
            mapComfir.gameObject.SetActive(!isBuy);
        }

        /// <summary>
        /// Each bonus is inserted at the front, so the lines appear in the reverse order of the
        /// checks. With speed 10, power 0 and coins 5 the text is a newline, "Fire Speed + 10 %", a
        /// newline, then "Coins + 5 %". Values of zero or less are skipped, leaving empty text when
        /// a cannon has no bonus.
        /// </summary>
        private void CannonDesRefreshText(CNBStoreItem.StoreSkinBean curBean)
        {
            var showStr = string.Empty;
            if (curBean.CoinsProperty > 0)
            {
                showStr = showStr.Insert(0, string.Format("\nCoins + {0} %", curBean.CoinsProperty));
            }
            if (curBean.FirePowerProperty > 0)
            {
                showStr = showStr.Insert(0, string.Format("\nFire Power + {0} %", curBean.FirePowerProperty));
            }
            if (curBean.FireSpeedProperty > 0)
            {
                showStr = showStr.Insert(0, string.Format("\nFire Speed + {0} %", curBean.FireSpeedProperty));
            }
            cannonDes.GetComponent<Text>().text = showStr;
        }

        /// <summary>
        /// Tapping a different card scrolls to it; tapping the current card opens the unlock tip
        /// view at layer 10 with that card's bean.
        /// </summary>
        private void OnItemClick(CNBStoreItem storeItem)
        {
            if (curStoreItem.CurItemSkinBean.ID != storeItem.CurItemSkinBean.ID)
            {
                storeList.index = storeItem.gameObject.transform.GetSiblingIndex();
                storeList.MoveScroll();
            }
            else
            {
                var tipView = WindowManager.ShowView("CNBUnlockTipView", 10);
                tipView.GetComponent<CNBUnlockTipView>().initData(storeItem.CurItemSkinBean);
            }
        }

        /// <summary>
        /// Closes behind a transition. Mid-transition it posts the currency panel state with the
        /// three flags set and closes the store window; once the transition ends, a pending VIP
        /// grant opens the main view's queued windows.
        /// </summary>
        private void ExitView()
        {
            var onCovered = new Action(() =>
            {
                Hashtable h = new Hashtable();
                h.Add("HideCoinsAdd", true);
                h.Add("DiamondAddStatu", true);
                h.Add("WithAnim", true);
                NotificationCenter.DefaultCenter.PostNotification(this, CNBGameNotificationConst.OnUserPackageShowStateChange, h);
                Singleton<CNBNormalWindow>.Instance.CloseView("StoreView/CNBStoreView");
            });

            var onFinished = new Action(() =>
            {
                if (ShowVipRewardView)
                {
                    MonoSingleton<CNBMainViewWindowQueue>.Instance.OpenViewInQueue();
                }
            });


            MonoSingleton<CNBTransitionMask>.Instance.PlayOnce(onCovered, onFinished);
        }
    }
}
