/*
 * Parts of the level-up and game-over screens: the bonus popup that doubles the level's coins
 * and diamonds for a rewarded ad, the level progress bar, the tap-to-play hint and the home
 * containers that slide in and out.
 */
using System;
using System.Collections.Generic;
using BelmeRix;
using CNBData;
using DG.Tweening;
using FyberPlugin;
using UnityEngine;
using UnityEngine.UI;

namespace CNBAnimation
{
    /// <summary>Scales in when it starts and out on Dismiss, on unscaled time.</summary>
    public class CNBInOutAnim : MonoBehaviour
    {
        void Start()
        {
            transform.DOScale(0f, 0.2f).From().SetUpdate(true);
        }

        public void Dismiss()
        {
            transform.DOScale(0f, 0.2f).SetUpdate(true).OnComplete(() => gameObject.SetActive(false));
        }
    }
}

namespace CNBView
{
    public class CNBMainTopContainer : CNBAnimation.CNBInOutAnim
    {
    }

    /// <summary>
    /// Offers the coins and diamonds won in this level once more for a rewarded ad; its close
    /// button declines. AfterQuit gets whether the bonus was collected and the bonus coins (x) and
    /// diamonds (y).
    /// </summary>
    public class CNBGameResultBonusView : MonoBehaviour
    {
        public const string Path = "CNBGameResultBonusView";

        public enum BonusFromType
        {
            LevelUp,
            GameOver,
        }

        public Action AfterEnter;
        public Action<bool, Vector2> AfterQuit;

        private BonusFromType bonusFrom;
        private bool hasCollect;
        private Vector2 collections = Vector2.zero;
        private bool closing;
        private Dictionary<string, GameObject> _allObjects;

        void Awake()
        {
            _allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
            _allObjects["AdBtn"].GetComponent<Button>().onClick.AddListener(WatchAdForBonus);
            _allObjects["CloseBtn"].GetComponent<Button>().onClick.AddListener(Close);
        }

        void Start()
        {
            var controller = MonoSingleton<CNBGameController>.Instance;
            _allObjects["CoinNum"].GetComponent<Text>().text = controller.CurCoin.ToString();
            _allObjects["DiamondNum"].GetComponent<Text>().text = controller.CurDiamond.ToString();
            Singleton<EventLogger>.Instance.LogEvent("result_bonus", "show", bonusFrom.ToString());
            transform.DOScale(0f, 0.3f).From().SetUpdate(true).OnComplete(() =>
            {
                if (AfterEnter != null)
                {
                    AfterEnter();
                }
            });
        }

        public void SetBonusFrom(BonusFromType from)
        {
            bonusFrom = from;
        }

        private void WatchAdForBonus()
        {
            if (hasCollect || !AdPlayer.IsRewardedVideoReady())
            {
                return;
            }
            AdPlayer.ShowRewardedVideo(rewarded =>
            {
                if (!rewarded)
                {
                    return;
                }
                var controller = MonoSingleton<CNBGameController>.Instance;
                CNBDataMananger.Instance.Coin += controller.CurCoin;
                CNBDataMananger.Instance.Diamond += controller.CurDiamond;
                hasCollect = true;
                collections = new Vector2(controller.CurCoin, controller.CurDiamond);
                Close();
            });
        }

        /// <summary>Scales the popup away, reports to AfterQuit and closes the view.</summary>
        public void Close()
        {
            if (closing)
            {
                return;
            }
            closing = true;
            transform.DOScale(0f, 0.2f).SetUpdate(true).OnComplete(() =>
            {
                if (AfterQuit != null)
                {
                    AfterQuit(hasCollect, collections);
                }
                WindowManager.CloseView(Path);
            });
        }
    }

    /// <summary>
    /// The level bar: "Level" and "NextLevel" texts around a "Fill" image. After a level-up it
    /// fills up for the cleared level; after a lost game it fills to the progress reached.
    /// </summary>
    public class CNBResultProcess : MonoBehaviour
    {
        private Dictionary<string, GameObject> _allObjects;
        private float targetFill;

        void Awake()
        {
            _allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
        }

        public void OnLevelUp()
        {
            ShowLevel(MonoSingleton<CNBGameData>.Instance.GameLevel - 1, 1f);
        }

        public void GameOverResult()
        {
            ShowLevel(MonoSingleton<CNBGameData>.Instance.GameLevel, Mathf.Clamp01(MonoSingleton<CNBGameController>.Instance.CurUpGradeProcess));
        }

        private void ShowLevel(int level, float fill)
        {
            _allObjects["Level"].GetComponent<Text>().text = level.ToString();
            _allObjects["NextLevel"].GetComponent<Text>().text = (level + 1).ToString();
            _allObjects["Fill"].GetComponent<Image>().fillAmount = 0f;
            targetFill = fill;
        }

        public void MoveProcessWhenLevelUp()
        {
            _allObjects["Fill"].GetComponent<Image>().fillAmount = targetFill;
        }
    }

    /// <summary>The tap-to-play hint; it pulses without end once started.</summary>
    public class CNBHomeEnterGameHolder : MonoBehaviour
    {
        public void StartAinm()
        {
            gameObject.SetActive(true);
            transform.DOKill();
            transform.DOScale(1.1f, 0.5f).SetLoops(-1, DG.Tweening.LoopType.Yoyo).SetUpdate(true);
        }
    }
}
