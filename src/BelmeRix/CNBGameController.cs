/*
 * Runs one game: its mode and status, the score and the coins, diamonds and level progress won
 * in it. It starts, pauses and resumes play, levels up when the progress is full, ends the game
 * and resets it for the home screen.
 */
using System;
using System.Collections;
using CNBData;
using CNBGameMode;
using UnityEngine;
using UnityEngine.UI;

namespace BelmeRix
{
    public class CNBGameController : MonoSingleton<CNBGameController>
    {
        public const int CNBBrickLayer = 8;
        /// <summary>Bricks entering from the sides, which pass through the borders.</summary>
        public const int CNBBrickInitialLayer = 9;
        public const int CNBGunCarriageLayer = 10;
        /// <summary>The shielded cannon, which bricks pass through.</summary>
        public const int CNBGunCarriageInvincibleLayer = 11;
        public const int DALTALINBorderLayer = 12;

        public CNBGameModeConfig.CNBGameModeType CurGameMode = CNBGameModeConfig.CNBGameModeType.Cannon;

        /// <summary>The old and the new status, after each change.</summary>
        public event Action<CNBGameStatus, CNBGameStatus> OnGameStatusChange;

        private CNBGameStatus curGameStatus = CNBGameStatus.Wait;
        public CNBGameStatus CurGameStatus
        {
            get { return curGameStatus; }
            set
            {
                var old = curGameStatus;
                curGameStatus = value;
                if (OnGameStatusChange != null)
                {
                    OnGameStatusChange(old, value);
                }
            }
        }

        public float CurScore;
        /// <summary>Coins and diamonds picked up in the current level.</summary>
        public int CurCoin;
        public int CurDiamond;
        /// <summary>Share of the level passed, from 0 to 1.</summary>
        public float CurUpGradeProcess;

        void Awake()
        {
            MonoSingleton<CNBGameController>.instance = this;
        }

        /// <summary>Sets up the mode for the current level and starts launching bricks.</summary>
        public void StartGame()
        {
            var launcher = MonoSingleton<CNBBrickLauncher>.Instance;
            // The launcher adds a mode component on its first set-up only.
            if (launcher.GetComponent<CNBGameModeBase>() == null)
            {
                launcher.InitGameMode();
            }
            else
            {
                launcher.Init();
            }
            // The cannon starts from its resting place, which its move controller then holds.
            var gun = MonoSingleton<CNBGunCarriage>.Instance;
            gun.MoveGunCarriage(gun.transform.localPosition.x, gun.oPosition.y, true);
            CurGameStatus = CNBGameStatus.Gaming;
            launcher.StartLaunch();
        }

        public void PauseGame()
        {
            if (CurGameStatus != CNBGameStatus.Gaming)
            {
                return;
            }
            Time.timeScale = 0;
            CurGameStatus = CNBGameStatus.Pause;
        }

        public void ResumeGame()
        {
            if (CurGameStatus != CNBGameStatus.Pause)
            {
                return;
            }
            Time.timeScale = 1;
            CurGameStatus = CNBGameStatus.Gaming;
            MonoSingleton<CNBBrickLauncher>.Instance.ReStartLaunch();
        }

        public void AddScore(float score)
        {
            CurScore += score;
        }

        public bool CanShowGameResultBonus()
        {
            return CurCoin > 0 || CurDiamond > 0;
        }

        /// <summary>
        /// Adds crashes to the level progress, out of the launcher's crash count for the level;
        /// a full bar during play levels up.
        /// </summary>
        public void ChangeUpGradeProcess(int crashes)
        {
            var total = Mathf.Max(MonoSingleton<CNBBrickLauncher>.Instance.MaxSmallBrickCount, 1);
            CurUpGradeProcess = Mathf.Min(CurUpGradeProcess + crashes / (float)total, 1f);
            if (CurUpGradeProcess >= 1f && CurGameStatus == CNBGameStatus.Gaming)
            {
                LevelUp();
            }
        }

        private void LevelUp()
        {
            CurGameStatus = CNBGameStatus.UpGrade;
            MonoSingleton<CNBGunCarriage>.Instance.StopFire();
            MonoSingleton<CNBBrickLauncher>.Instance.StopLaunch();
            MonoSingleton<CNBGameData>.Instance.GameLevel++;
            Singleton<EventLogger>.Instance.LogEvent("play_game", "action", "level_up");
            WindowManager.ShowView("CNBLevelUpView");
        }

        /// <summary>Starts the next level once the level-up view is closed.</summary>
        public void GameContinueAfterLevelUpGrade()
        {
            CurCoin = 0;
            CurDiamond = 0;
            CurUpGradeProcess = 0;
            var launcher = MonoSingleton<CNBBrickLauncher>.Instance;
            // The level-up view has already set Popodino up for the new level.
            if (CurGameMode != CNBGameModeConfig.CNBGameModeType.Popodino)
            {
                launcher.Init();
            }
            CurGameStatus = CNBGameStatus.Gaming;
            launcher.StartLaunch();
        }

        public void GameOver()
        {
            if (CurGameStatus == CNBGameStatus.GameOver)
            {
                return;
            }
            CurGameStatus = CNBGameStatus.GameOver;
            MonoSingleton<CNBBulletLauncher>.Instance.StopFire();
            MonoSingleton<CNBBrickLauncher>.Instance.StopLaunch();
            WindowManager.ShowView("CNBGameOverResultView");
        }

        /// <summary>Clears the play area and the round's totals, waiting for the next start.</summary>
        public void ResetGame()
        {
            Time.timeScale = 1;
            MonoSingleton<CNBBrickLauncher>.Instance.ClearScene();
            MonoSingleton<CNBGameCoinCollectionLauncher>.Instance.Init();
            MonoSingleton<CNBGunCarriage>.Instance.Init();
            MonoSingleton<CNBGunCarriage>.Instance.MoveGunCarriage(0, MonoSingleton<CNBGunCarriage>.Instance.oPosition.y, true);
            CurScore = 0;
            CurCoin = 0;
            CurDiamond = 0;
            CurUpGradeProcess = 0;
            CurGameStatus = CNBGameStatus.Wait;
        }

        /// <summary>Blinks the text between white and the colour three times, ending on the colour.</summary>
        public IEnumerator TargetColorTwinkle(Text text, Color color)
        {
            for (var i = 0; i < 3; i++)
            {
                text.color = Color.white;
                yield return new WaitForSecondsRealtime(0.1f);
                text.color = color;
                yield return new WaitForSecondsRealtime(0.1f);
            }
        }
    }
}
