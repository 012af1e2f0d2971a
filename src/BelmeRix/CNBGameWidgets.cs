/*
 * Widgets of the play screen: the pause button and the countdown icons of running boosts.
 */
using System.Collections.Generic;
using CNBData;
using UnityEngine;
using UnityEngine.UI;

namespace BelmeRix
{
    /// <summary>The "PauseBtn" child pauses play and resumes it; it shows only while playing.</summary>
    public class CNBGamePauseWidget : MonoBehaviour
    {
        private GameObject pauseBtn;

        void Awake()
        {
            pauseBtn = GameUIUtils.CollectAllGameObjects(gameObject)["PauseBtn"];
            pauseBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                var controller = MonoSingleton<CNBGameController>.Instance;
                if (controller.CurGameStatus == CNBGameStatus.Pause)
                {
                    controller.ResumeGame();
                }
                else
                {
                    controller.PauseGame();
                }
            });
        }

        public void GameStatuIsGaming()
        {
            pauseBtn.SetActive(true);
        }

        /// <summary>A paused game keeps the button, so play can be resumed.</summary>
        public void GameStatuIsOther()
        {
            pauseBtn.SetActive(MonoSingleton<CNBGameController>.Instance.CurGameStatus == CNBGameStatus.Pause);
        }
    }

    /// <summary>
    /// Icon and seconds left of one running boost ("Icon" and "Time" children). When the boost
    /// ends, the widget leaves the status list and is destroyed.
    /// </summary>
    public class CNBStatusWidget : MonoBehaviour
    {
        protected CNBTimeLimitAdditionFunctionManager.DoubleFunctionType type;
        protected long totalSeconds;
        protected Dictionary<string, GameObject> _allObjects;

        public void Init(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType boost, long seconds)
        {
            type = boost;
            totalSeconds = seconds;
            _allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
            _allObjects["Icon"].GetComponent<Image>().sprite = CNBUtil.CNBSpriteLoadHelper.LoadSprite("Game", "cnb_tool_" + boost.ToString().ToLower());
            MonoSingleton<CNBTimeLimitAdditionFunctionManager>.Instance.OnAdditionFunctionFinish += OnAdditionFunctionFinish;
            Refresh(seconds);
        }

        void OnDestroy()
        {
            MonoSingleton<CNBTimeLimitAdditionFunctionManager>.Instance.OnAdditionFunctionFinish -= OnAdditionFunctionFinish;
        }

        void Update()
        {
            if (_allObjects != null)
            {
                Refresh(MonoSingleton<CNBTimeLimitAdditionFunctionManager>.Instance.AdditionFunctionRemainSeconds(type));
            }
        }

        protected virtual void Refresh(long remainSeconds)
        {
            _allObjects["Time"].GetComponent<Text>().text = remainSeconds + "s";
        }

        private void OnAdditionFunctionFinish(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType finished)
        {
            if (finished == type)
            {
                MonoSingleton<CNBGameData>.Instance.doubleFunctionTypeList.Remove(type);
                Destroy(gameObject);
            }
        }
    }

    /// <summary>The plane mode's boost widget, which also drains a "Fill" bar.</summary>
    public class CNBStatusPlaneWidget : CNBStatusWidget
    {
        protected override void Refresh(long remainSeconds)
        {
            base.Refresh(remainSeconds);
            _allObjects["Fill"].GetComponent<Image>().fillAmount = totalSeconds > 0 ? (float)remainSeconds / totalSeconds : 0f;
        }
    }
}
