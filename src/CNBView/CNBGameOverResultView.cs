/*
 * Drives the game-over panel. Start colours the side shades from the current map skin, logs
 * failure analytics, counts the failed try, adds a progress bar, writes the current, best and
 * daily scores and plays an entry animation that differs in plane mode. Continue presses, gated by
 * Tip's visibility and the _isQuiting flag, can open a result bonus popup once, close it, or
 * request a result ad that leads home. The popup's AfterQuit stores after-game totals that
 * OnDestroy reports with in-game totals before posting a package-visibility notification.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CNBView
{
    public class CNBGameOverResultView : MonoBehaviour
    {
        #region UI配置
        [SerializeField]
        private Button continueBtn;
        [SerializeField]
        private Text curScore;
        [SerializeField]
        private Text bestScore;
        [SerializeField]
        private Image mask;
        [SerializeField]
        private GameObject contaner;
        [SerializeField]
        private GameObject titleBG;
        [SerializeField]
        private GameObject levelBG;
        [SerializeField]
        private GameObject bottomBG;
        [SerializeField]
        private GameObject shadeL;
        [SerializeField]
        private GameObject shadeR;
        [SerializeField]
        private Text Tip;
        [SerializeField]
        private GameObject Content;
        #endregion

        /// <summary>
        /// Set when the bonus popup opens; it stops a second opening and lets a later press close
        /// the popup instead.
        /// </summary>
        private bool _hasShowBonus = false;
        private bool _hasCloseBonus = false;
        /// <summary>
        /// While true, AfterClickContinue returns at once, so taps during a pending ad or close do
        /// not repeat it. The popup-opening branch sets and clears it in the same call, so it
        /// blocks nothing there.
        /// </summary>
        private bool _isQuiting = false;
        private bool _hasClickContinue = false;
        /// <summary>
        /// x holds the after-game coins and y the diamonds reported by the popup's AfterQuit; it
        /// stays zero if that callback never runs.
        /// </summary>
        private Vector2 _afterGameCollections = Vector2.zero;
        private CNBGameResultBonusView gameResultBonusView;

        #region 生命周期
        // Use this for initialization
        void Start()
        {
            // Both side shades take the same shadow colour from the skin entry for the current map
            // skin.
            shadeL.GetComponent<Image>().color = ColorUtil.HexToColor(Singleton<CNBSkinManager>.Instance.MapConditionDic[Singleton<CNBData.CNBDataMananger>.Instance.CurrentMapSkinID].ShadowColor);
            shadeR.GetComponent<Image>().color = ColorUtil.HexToColor(Singleton<CNBSkinManager>.Instance.MapConditionDic[Singleton<CNBData.CNBDataMananger>.Instance.CurrentMapSkinID].ShadowColor);

            Singleton<EventLogger>.Instance.LogEvent("video_double_coins", "level", MonoSingleton<CNBData.CNBGameData>.Instance.GameLevel.ToString());
            // Progress is logged as a whole percent: CurUpGradeProcess 0.376 becomes 37.6 and the
            // cast truncates it to 37.
            Singleton<EventLogger>.Instance.LogEvent("video_double_coins", "progress", ((int)(MonoSingleton<BelmeRix.CNBGameController>.Instance.CurUpGradeProcess * 100)).ToString());
            Singleton<EventLogger>.Instance.LogEvent("dialog_after_death", "action", "show");
            Singleton<EventLogger>.Instance.LogEvent("play_game", "action", "fail");
            Singleton<EventLogger>.Instance.OnFailGameLevel("cnb_level_" + MonoSingleton<CNBData.CNBGameData>.Instance.GameLevel);
            Singleton<EventLogger>.Instance.calEvent("score", "level", MonoSingleton<CNBData.CNBGameData>.Instance.GameLevel.ToString(), (int)MonoSingleton<BelmeRix.CNBGameController>.Instance.CurScore);
            // The fail counter rises once each time this view starts.
            MonoSingleton<CNBData.CNBGameData>.Instance.CurLevelPlayGameFailTimes++;

            // Tip is hidden here and shown again by CheckSpinShow, so it ends Start visible;
            // continue presses do nothing while Tip is hidden.
            this.Tip.gameObject.SetActive(false);
            //spin
            this.CheckSpinShow();
            #region 结果进度条界面
                // The process instance is captured below; only the plane-mode entry calls
                // MoveProcessWhenLevelUp, after the panel has scaled in.
                GameObject process = Instantiate(AssetUtils.GetView("ResultProcess/CNBResultProcess"), levelBG.transform);
                process.GetComponent<CNBResultProcess>().GameOverResult();
            #endregion

            continueBtn.onClick.AddListener(() => {
                AfterClickContinue();
            });

            RefreshUI();
            // Plane mode hides the shades, waits 0.1 s, scales the container up from 0 over 0.4 s
            // and then makes continueBtn interactable; the other branch never changes
            // interactable. Both branches use unscaled time, so they play even if Time.timeScale
            // is 0.
            if (MonoSingleton<BelmeRix.CNBGameController>.Instance.CurGameMode == CNBGameModeConfig.CNBGameModeType.Plane)
            {
                shadeL.SetActive(false);
                shadeR.SetActive(false);
                Sequence seq = DOTween.Sequence();
                seq.SetUpdate(true);
                seq.AppendInterval(0.1f)
                .Append(contaner.transform.DOScale(0f, 0.4f).From().SetEase(Ease.InQuart))
                .AppendCallback(() =>
                {
                    continueBtn.interactable = true;
                    process.GetComponent<CNBResultProcess>().MoveProcessWhenLevelUp();
                });
            }
            else
            {
                DG.Tweening.Sequence seq = DOTween.Sequence();
                seq.Append(shadeL.transform.DOScale(0f, 0.6f).From());
                // Insert at 0 runs shadeR's 0.6 s scale-in alongside shadeL's.
                seq.Insert(0f, shadeR.transform.DOScale(0f, 0.6f).From());
                seq.SetUpdate(true);
                DG.Tweening.Sequence seqMove = DOTween.Sequence();
                seqMove.SetUpdate(true);
                // The container drops in from local y 1920 between 0.1 s and 0.6 s; titleBG rises
                // 25 and returns over 0.6 to 0.9 s while tilting 1 degree and back; levelBG does
                // the same over 0.5 to 0.8 s; bottomBG moves down 70 at 0.55 s and stays there.
                // The +25 targets use positions read when the sequence is built.
                seqMove.AppendInterval(0.1f)
                .Append(contaner.transform.DOLocalMoveY(1920, 0.5f).SetEase(Ease.InQuart).From())
                .Append(titleBG.transform.DOLocalMoveY(titleBG.transform.localPosition.y + 25, 0.15f).SetEase(Ease.OutQuart))
                .Append(titleBG.transform.DOLocalMoveY(titleBG.transform.localPosition.y, 0.15f).SetEase(Ease.InQuart))

                .Insert(0.6f,
                titleBG.transform.DOLocalRotate(new Vector3(0, 0, 1), 0.15f).SetEase(Ease.OutQuart))
                .Insert(0.75f,
                titleBG.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.15f).SetEase(Ease.InQuart))

                .Insert(0.5f,
                levelBG.transform.DOLocalMoveY(levelBG.transform.localPosition.y + 25, 0.15f).SetEase(Ease.OutQuart))
                .Insert(0.65f,
                levelBG.transform.DOLocalMoveY(levelBG.transform.localPosition.y, 0.15f).SetEase(Ease.InQuart))

                .Insert(0.5f,
                levelBG.transform.DOLocalRotate(new Vector3(0, 0, 1), 0.15f).SetEase(Ease.OutQuart))
                .Insert(0.65f,
                levelBG.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.15f).SetEase(Ease.InQuart))

                .Insert(0.55f,
                bottomBG.transform.DOLocalMoveY(bottomBG.transform.localPosition.y - 70, 0.05f))

                .AppendCallback(() =>
                {
                    // Runs when the timeline ends: From() starts Content at x 250 and moves it to
                    // its current x, then to 25, -10 and 0, so it always settles at local x 0.
                    Sequence myseq = DOTween.Sequence();
                    myseq.SetUpdate(true);
                    myseq.Append(Content.transform.DOLocalMoveX(250, 0.11f).From().SetEase(Ease.InExpo))
                    .Append(Content.transform.DOLocalMoveX(25, 0.11f))
                    .Append(Content.transform.DOLocalMoveX(-10, 0.183f))
                    .Append(Content.transform.DOLocalMoveX(0, 0.037f));
                });
            }





        }

        /// <summary>
        /// spin在结束才可以显示 spin概率弹窗
        /// </summary>
        private void CheckSpinShow()
        {
            // Making Tip visible is what lets AfterClickContinue act on presses.
            Tip.gameObject.SetActive(true);
        }
        #endregion

        #region 控件方法
        private void RefreshUI()
        {
            // A score beats the record only if strictly higher: with best 120 and score 120 the
            // text reads "Best Score: 120" and nothing is stored.
            int curScoreValue = Convert.ToInt32(MonoSingleton<BelmeRix.CNBGameController>.Instance.CurScore);
            curScore.text = curScoreValue.ToString();

            //是否产生了新纪录
            if (curScoreValue > MonoSingleton<CNBData.CNBGameData>.Instance.BestScore)
            {
                MonoSingleton<CNBData.CNBGameData>.Instance.BestScore = curScoreValue;
                bestScore.text = "New Record!";
            }
            else
            {
                bestScore.text = "Best Score: " + MonoSingleton<CNBData.CNBGameData>.Instance.BestScore;
            }

            //保存每日分数记录
            if (curScoreValue > MonoSingleton<CNBData.CNBDailyFunctionDataManager>.Instance.DailyScore)
            {
                // The daily best follows the same strict rule, kept apart from the all-time best.
                MonoSingleton<CNBData.CNBDailyFunctionDataManager>.Instance.DailyScore = curScoreValue;
            }

        }
        /// <summary>
        /// Each accepted press takes one path: open the bonus popup if allowed and not yet shown,
        /// close it if it is open, or else log, request the result ad and go home in its callback.
        /// </summary>
        private void AfterClickContinue()
        {
            if (_isQuiting)
            {
                return;
            }
            if (Tip.gameObject.activeSelf)
            {
                //显示结算弹窗
                if (!WindowManager.GetView("CNBGameResultBonusView") && MonoSingleton<BelmeRix.CNBGameController>.Instance.CanShowGameResultBonus() && !_hasShowBonus && !_hasClickContinue)
                {
                    //统一显示线
                    Tip.gameObject.SetActive(false);
                    // Hiding Tip makes presses do nothing until AfterQuit shows it again in the
                    // collect case.
                    _hasShowBonus = true;
                    _isQuiting = true;


                    //产生和gameOver弹窗重合的模糊，并显示游戏结结算弹窗
                    mask.gameObject.SetActive(true);
                    // The mask fades to 0.8 alpha over 0.34 s on unscaled time behind the popup.
                    mask.DOFade(0.8f, 0.34f).SetUpdate(true);
                    var bonusWindow = WindowManager.ShowView("CNBGameResultBonusView");

                    // The popup is told it came from the game-over screen before its AfterQuit
                    // callback is set.
                    gameResultBonusView = bonusWindow.GetComponent<CNBGameResultBonusView>();
                    //游戏结束弹窗发起弹窗
                    gameResultBonusView.SetBonusFrom(CNBGameResultBonusView.BonusFromType.GameOver);
                    //退出游戏结果弹窗
                    gameResultBonusView.AfterQuit = (hasCollect, afterGameCollections) =>
                    {
                        // With nothing collected the result ad runs and its callback goes home;
                        // otherwise the mask is cleared at once and Tip returns, so the player
                        // presses continue again and takes the close or ad path. The null tests
                        // use Unity's overloaded check, which is also true once the objects are
                        // destroyed.
                        this._afterGameCollections = afterGameCollections;
                        //没有收集金币或者钻石
                        if (!hasCollect)
                        {
                            //请求广告，奖励弹窗完成之后，触发回调
                            Singleton<CNBRoot.CNBADShowManager>.Instance.CheckResultAd(() =>
                            {
                                _isQuiting = false;
                                //回家
                                GotoHome();
                            }
                        );
                        }
                        else
                        {
                            if (mask != null)
                            {
                                mask.DOFade(0, 0f).SetUpdate(true);
                                mask.gameObject.SetActive(false);
                            }
                            if (Tip != null)
                            {
                                Tip.gameObject.SetActive(true);
                            }
                        }
                    };
                    _isQuiting = false;
                }
                else if (_hasShowBonus && WindowManager.GetView("CNBGameResultBonusView"))
                {
                    //如果游戏结算弹窗存在， 则下次点击退出都关闭弹窗
                    _isQuiting = true;
                    // This branch sets _isQuiting and does not clear it; only the ad callbacks
                    // reset it.
                    gameResultBonusView.Close();
                    mask.DOFade(0f, 0.34f).SetUpdate(true).OnComplete(() =>
                    {
                        mask.gameObject.SetActive(false);
                    });
                }
                else
                {
                    // Reached when the popup is not allowed, or was already shown and is gone.
                    _isQuiting = true;
                    Singleton<EventLogger>.Instance.LogEvent("dialog_after_death", "action", "continue");
                    //请求广告，奖励弹窗完成之后，触发回调
                    Singleton<CNBRoot.CNBADShowManager>.Instance.CheckResultAd(() =>
                    {
                        _isQuiting = false;
                        //回家
                        GotoHome();
                    }
                );


                }
            }
        }

        #region 统计

        /// <summary>
        /// Reports the controller's in-game coins and diamonds, the after-game totals truncated to
        /// whole numbers and progress as a whole percent, as a normal fail-level event. It runs
        /// from OnDestroy, so it sends whatever _afterGameCollections holds at teardown.
        /// </summary>
        private void TrackXiCustomGameOverEvent()
        {
            var in_game_coins = MonoSingleton<BelmeRix.CNBGameController>.Instance.CurCoin;
            var in_game_diamonds = MonoSingleton<BelmeRix.CNBGameController>.Instance.CurDiamond;
            var afterGameData = new CNBEventLgger.CNBGainCollectionModel()
            {
                in_game_coins = in_game_coins.ToString(),
                in_game_diamonds = in_game_diamonds.ToString(),
                after_game_coins = ((int)_afterGameCollections.x).ToString(),
                after_game_diamonds = ((int)_afterGameCollections.y).ToString(),
                progress = ((int)(MonoSingleton<BelmeRix.CNBGameController>.Instance.CurUpGradeProcess * 100)).ToString()
            };

            Singleton<CNBEventLgger.CNBXiCustionTrackHelper>.Instance.TrackFailLevel(
                CNBEventLgger.CNBGameType.normal,
                afterGameData);
        }
        #endregion

        /// <summary>
        /// 接受Home页面退出动画
        /// </summary>
        private void FinishQuitAnim()
        {
            GotoHome();
        }

        /// <summary>
        /// 回首页
        /// </summary>
        private void GotoHome()
        {
            // PlayOnce gets the switch as its first callback and null as its second: it closes the
            // score and result views, shows home and resets the game controller.
            MonoSingleton<CNBRoot.CNBTransitionMask>.Instance.PlayOnce(() =>
            {
                //转场后
                WindowManager.CloseView("CNBScoreView");
                WindowManager.CloseView("CNBGameOverResultView");
                WindowManager.ShowView("HomeView/CNBHomeView");
                MonoSingleton<BelmeRix.CNBGameController>.Instance.ResetGame();
            }, null);
        }
        #endregion

        void OnDestroy()
        {
            // Tracking comes first, then the notification is posted with isShow set to true.
            TrackXiCustomGameOverEvent();
            #region 购物车


            Hashtable hash = new Hashtable();
            hash.Add("isShow", true);
            NotificationCenter.DefaultCenter.PostNotification(this, BelmeRix.CNBGameNotificationConst.OnUserPackageShowStateChange, hash);
            #endregion

        }
    }
}
