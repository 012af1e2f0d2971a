/*
 * Runs the level-complete screen. Awake colors the side shades from the current map skin, records
 * the score, wires an optional rate-us panel from remote config, and plays an entry tween that
 * enables the buttons when it ends. Each continue tap moves one stage on: first the rate-us panel
 * if it is enabled, then the result bonus view if the controller allows it, then closing that view
 * or going to the upgrade-ad check. The ad check's callback plays a transition mask that calls
 * ContinueGame, which resets the scene for the current mode. A later finger-down while the status
 * is UpGrade closes this view and resumes play.
 */
using BelmeRix;
using CNBRoot;
using CNBUtil;
using CNBWindow;
using DG.Tweening;
using GiftClient;
using fastJSON;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using FyberPlugin;
using CNBEventLgger;
using CNBData;

namespace CNBView
{
	public class CNBLevelUpView : MonoBehaviour
	{
		[SerializeField]
		private Text tip;

		[SerializeField]
		private Text title;

		[SerializeField]
		private Text curScore;

		[SerializeField]
		private Text bestScore;

		[SerializeField]
		private Image mask;

		[SerializeField]
		private GameObject RateUs;

		[SerializeField]
		private GameObject Tip;

		[SerializeField]
		private GameObject container;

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
		private CNBHomeEnterGameHolder _enterGameHolder;

		[SerializeField]
		private Button continueBtn;
		
		[SerializeField]
		private ParticleSystem levelUpParticle;

		[Header("Rate Us")]
		[SerializeField]
		private Text RateUsReward;

		[SerializeField]
		private GameObject RateUsActionBtn;

		/// <summary>
		/// Endless wobble on the tip text, built in Start and killed in OnDestroy.
		/// </summary>
		private Sequence tipAnimation;
		/// <summary>
		/// Home bottom and top containers opened together with the bonus view; they are dismissed
		/// in ContinueGame or after a collect, and OnDestroy closes them by path.
		/// </summary>
		private GameObject BottomObj;
		private GameObject TopObj;

		/// <summary>
		/// Coins (x) and diamonds (y) that the bonus view reports on quit, read later by
		/// TrackXiCustomLevelUpEvent.
		/// </summary>
		private Vector2 _afterGameCollections = Vector2.zero;
		/// <summary>
		/// Set by the rate button; a later focus gain pays the reward, and a later continue tap
		/// logs a rate-us cancel.
		/// </summary>
		private bool _startRating;
		/// <summary>
		/// Keeps the rate-us reward to one payment per view.
		/// </summary>
		private bool _hasRateUs;
		private int _rateUsRewardValue;
		private bool _hasLogRateUsCancel;
		[Header("CoinAnim")]
		[SerializeField]
		private Transform coinContainer;
		
		/// <summary>
		/// Set 5 s after ContinueGame; while set, a tap first slides the enter hint away before
		/// resuming.
		/// </summary>
		private bool _showEnterGameHolder;
		/// <summary>
		/// Set by ContinueGame; taps resume play only once it is true.
		/// </summary>
		private bool _startGame;
		/// <summary>
		/// Lets the bonus view open at most once, whether the rate-us dismiss or the continue
		/// handler opened it.
		/// </summary>
		private bool _hasShowBonus;
		/// <summary>
		/// Checked at the top of the continue handler, which ignores taps while it is set.
		/// </summary>
		private bool _isQuiting;
		private bool _stopPlayAudio;
		private CNBGameResultBonusView gameResultView;

		private bool canShowRateUs;
		
		private void Awake()
		{
			// Both shades take the same shadow color from the current map skin's entry.
			shadeL.GetComponent<Image>().color = ColorUtil.HexToColor(CNBSkinManager.Instance.MapConditionDic[CNBDataMananger.Instance.CurrentMapSkinID].ShadowColor);
			shadeR.GetComponent<Image>().color = ColorUtil.HexToColor(CNBSkinManager.Instance.MapConditionDic[CNBDataMananger.Instance.CurrentMapSkinID].ShadowColor);
			// Kept hidden until a continue tap opens it.
			RateUs.SetActive(false);
			var remoteConfig = GiftConfigCache.Instance.RemoteConfig;
			if (remoteConfig != null)
			{
				var rateUs = remoteConfig.bonus_config.like_bonus;
				// Offered only when remote config enables it and the game level equals the
				// configured level; a requirement of 5 matches only while GameLevel is 5.
				if (rateUs != null && rateUs.enable && MonoSingleton<CNBGameData>.Instance.GameLevel == rateUs.effect_requirement.level)
				{
					canShowRateUs = true;
					_rateUsRewardValue = rateUs.reward;
					RateUsReward.text = _rateUsRewardValue.ToString();
					// The click disables the button so the store opens once; the reward waits for
					// OnApplicationFocus.
					RateUsActionBtn.GetComponent<Button>().onClick.AddListener(() =>
					{
						_startRating = true;
						Singleton<EventLogger>.Instance.LogEvent("dialog_rate_us", "action", "rate");
						var appID = Application.identifier;
						OpenAppStore(appID);
						RateUsActionBtn.GetComponent<Button>().interactable = false;
					});
					// Once the rate-us panel finishes dismissing, the same bonus flow as the
					// continue handler starts, if the controller allows it.
					RateUs.GetComponent<CNBWindowBase>().AfterDismissAnim = () =>
					{
						if (MonoSingleton<CNBGameController>.Instance.CanShowGameResultBonus())
						{   
							_isQuiting = true;
							_hasShowBonus = true;
							var gameResult = WindowManager.ShowView("CNBGameResultBonusView");
							gameResultView = gameResult.GetComponent<CNBGameResultBonusView>();
							BottomObj = WindowManager.ShowView("HomeView/CNBMainBottomContainer");
							TopObj = WindowManager.ShowView("HomeView/TopContainer");
							gameResultView.SetBonusFrom(CNBGameResultBonusView.BonusFromType.LevelUp);
							gameResultView.AfterEnter = () =>
							{
								_isQuiting = false;
							};
							// Not collecting leads to the ad check and ContinueGame. Collecting
							// hides the home containers, clears the mask at once and shows Tip
							// again, so the next continue tap carries the flow on.
							gameResultView.AfterQuit = (hasCollect, afterGameCollections) =>
							{
								_afterGameCollections = afterGameCollections;
								if (!hasCollect)
								{
									Singleton<CNBADShowManager>.Instance.CheckUpgradeAd(() =>
									{
										MonoSingleton<CNBTransitionMask>.Instance.PlayOnce(ContinueGame);
									}
									);
								}
								else
								{
									BottomObj.GetComponent<CNBAnimation.CNBInOutAnim>().Dismiss();
									TopObj.GetComponent<CNBMainTopContainer>().Dismiss();
									mask.DOFade(0.0f, 0.0f).SetUpdate(true);
									Tip.gameObject.SetActive(true);
								}
							};
						}
					};
					
				}
			}
			// Both buttons stay disabled until the entry tween's final callback.
			continueBtn.interactable = false;
			RateUsActionBtn.GetComponent<Button>().interactable = false;
			RefreshScoreUI();
			// The progress prefab is placed under levelBG; OnLevelUp runs now, and
			// MoveProcessWhenLevelUp runs once the entry animation ends.
			var process = Instantiate(AssetUtils.GetView("ResultProcess/CNBResultProcess")
				, levelBG.transform);
			process.GetComponent<CNBResultProcess>().OnLevelUp();

			// Plane mode hides the shades and only scales the container up from zero. Other modes
			// drop the container in from 1920 above, bounce and tilt the title and level panels,
			// and play the level-up sound at 0.5 s.
			if (MonoSingleton<CNBGameController>.Instance.CurGameMode == CNBGameModeConfig.CNBGameModeType.Plane)
			{
				shadeL.SetActive(false);
				shadeR.SetActive(false);
				Sequence sequence = DOTween.Sequence();
				sequence.AppendInterval(0.1f)
					.Append(container.transform.DOScale(0.0f, 0.4f).From().SetEase(Ease.InQuart))
					.SetUpdate(true)
					.AppendCallback(() =>
					{
						continueBtn.interactable = true;
						RateUsActionBtn.GetComponent<Button>().interactable = true;
						process.GetComponent<CNBResultProcess>().MoveProcessWhenLevelUp();
						
					});
			}
			else
			{
				DOTween.Sequence()
					.Append(shadeL.transform.DOScale(0.0f,0.6f).From())
					.Insert(0f,shadeR.transform.DOScale(0.0f,0.5f).From())
					.SetUpdate(true);
				DOTween.Sequence()
					.AppendInterval(0.1f)
					.Append((container.transform.DOLocalMoveY(1920f,0.5f)).From().SetEase(Ease.InQuart))
					.Append(titleBG.transform.DOLocalMoveY(titleBG.transform.localPosition.y + 25,0.15f).SetEase(Ease.OutQuart))
					.Append(titleBG.transform.DOLocalMoveY(titleBG.transform.localPosition.y, 0.15f).SetEase(Ease.InQuart))
					.Insert(0.6f,titleBG.transform.DOLocalRotate(new Vector3(0, 0, 1), 0.15f).SetEase(Ease.OutQuart))
					.Insert(0.75f,titleBG.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.15f).SetEase(Ease.InQuart))
					.Insert(0.5f,levelBG.transform.DOLocalMoveY(levelBG.transform.localPosition.y + 25, 0.15f).SetEase(Ease.OutQuart))
					.Insert(0.65f,levelBG.transform.DOLocalMoveY(levelBG.transform.localPosition.y, 0.15f).SetEase(Ease.InQuart))
					.Insert(0.5f,levelBG.transform.DOLocalRotate(new Vector3(0, 0, 1), 0.15f).SetEase(Ease.OutQuart))
					.Insert(0.65f,levelBG.transform.DOLocalRotate(new Vector3(0, 0, 0), 0.15f).SetEase(Ease.InQuart))
					.Insert(0.55f,bottomBG.transform.DOLocalMoveY(bottomBG.transform.localPosition.y -70 , 0.05f))
					.InsertCallback(0.5f, () =>
					{
						HQSound.PlaySound("CNBLevelUpAudio");
					})
					.SetUpdate(true)
					.AppendCallback(() =>
					{
						levelUpParticle.Play();
						continueBtn.interactable = true;
						RateUsActionBtn.GetComponent<Button>().interactable = true;
						process.GetComponent<CNBResultProcess>().MoveProcessWhenLevelUp();
						
					});
			}

			// Tells listeners the user package is shown; OnDestroy posts false.
			Hashtable data = new Hashtable();
			data["isShow"] = true;
			NotificationCenter.DefaultCenter.PostNotification(this, CNBGameNotificationConst.OnUserPackageShowStateChange,
				data);
		}

		public static void OpenAppStore(string appID)
		{
			Application.OpenURL("market://details?id=" + appID);
		}

		private void OnApplicationFocus(bool hasFocus)
		{
			// Returning from the store pays once. The 0.5 s Invoke uses the method name as a
			// string, so a rename of CollectRateUsReward breaks it silently.
			if (_startRating && hasFocus && !_hasRateUs)
			{
				_hasRateUs = true;
				Invoke("CollectRateUsReward", 0.5f);
			}
		}

		/// <summary>
		/// Flies coin particles to the coin icon, then after 0.5 s dismisses the rate panel and
		/// adds the reward. The dismissal fires AfterDismissAnim, which may open the bonus view.
		/// </summary>
		private void CollectRateUsReward()
		{
			CNBCoinAnimationUtil.BlastParticleEffect(coinContainer, MonoSingleton<CNBUserPackage>.Instance.GetIcon(CNBUserPackage.PackageType.Coin).transform, () =>
			{
				StartCoroutine(CNBCoroutineUtil.DelayAction(0.5f, () =>
				{
					MonoSingleton<CNBUserPackage>.Instance.CoinScaleAnimation();
					RateUs.GetComponent<CNBWindowBase>().Dismiss();
					MonoSingleton<CNBUserPackage>.Instance.CoinScaleAnimation();
					CNBDataMananger.Instance.Coin += _rateUsRewardValue;
				}));
			}, AnimationType.coin);
		}

		private void Start()
		{
			Singleton<EventLogger>.Instance.LogEvent("dialog_level_up", "action", "show");
			// Finger-down events from the detector target this object and are handled in
			// OnFingerDown.
			gameObject.AddComponent<FingerDownDetector>().MessageTarget = this.gameObject;
			continueBtn.onClick.AddListener(AfterClickContinueBtn);
			// GameLevel 6 shows "LEVEL 5 CLEARED!".
			title.text = string.Format("LEVEL {0} CLEARED!", CNBGameData.Instance.GameLevel - 1);
			tipAnimation = DOTween.Sequence();
			// Each loop waits 1.5 s, then swings the tip between -6 and +6 degrees about z for
			// 0.74 s and returns it to zero, so one loop lasts 2.24 s; SetLoops(-1) repeats it
			// without end.
			tipAnimation.AppendInterval(1.5f)
					.Append(tip.transform.DORotate(Vector3.forward * -6, 0.1f))
					.Append(tip.transform.DORotate(Vector3.forward * 6, 0.18f))
					.Append(tip.transform.DORotate(Vector3.forward * -6, 0.18f))
					.Append(tip.transform.DORotate(Vector3.forward * 6, 0.18f))
					.Append(tip.transform.DORotate(Vector3.zero, 0.1f))
				.SetEase(Ease.Linear)
				.SetLoops(-1);
		}


		private void RefreshScoreUI()
		{
			// A score of 120 against a best of 100 stores 120 and shows "New Record!". A score of
			// 100 against a best of 100 shows "Best Score: 100", since only a strictly higher
			// score replaces it.
			var curScoreValue = Convert.ToInt32(MonoSingleton<CNBGameController>.Instance.CurScore);
			curScore.text = curScoreValue.ToString();
			if (curScoreValue > MonoSingleton<CNBGameData>.Instance.BestScore)
			{
				MonoSingleton<CNBGameData>.Instance.BestScore = curScoreValue;
				bestScore.text = "New Record!";
			}
			else
			{
				bestScore.text = "Best Score: " + MonoSingleton<CNBGameData>.Instance.BestScore;
			}
			// The daily score is raised on its own rule, apart from the best score.
			if (curScoreValue > MonoSingleton<CNBDailyFunctionDataManager>.Instance.DailyScore)
			{
				MonoSingleton<CNBDailyFunctionDataManager>.Instance.DailyScore = curScoreValue;
			}

		}

		/// <summary>
		/// Each tap advances one stage: the rate-us panel, then opening the bonus view, then
		/// closing it or going to the ad check.
		/// </summary>
		private void AfterClickContinueBtn()
		{
			if (_isQuiting)
			{
				return;
			}
			HQSound.StopAudio("CNBLevelUpAudio");
			Singleton<EventLogger>.Instance.LogEvent("dialog_level_up", "action", "continue");
			// Logs the rate-us cancel at most once, on the first continue after rating began.
			if (_startRating && !_hasLogRateUsCancel)
			{
				_hasLogRateUsCancel = true;
				Singleton<EventLogger>.Instance.LogEvent("dialog_rate_us", "action", "cancel");
			}

			// With rate-us available, the first tap opens the panel instead of advancing; the
			// activeSelf check keeps it from reopening while it is shown.
			if (canShowRateUs && !RateUs.activeSelf)
			{
				tip.gameObject.SetActive(false);
				mask.DOFade(0.8f, 0.34f).SetUpdate(true);
				RateUs.SetActive(true);
				return;
			}
			// Opens the bonus view only if it is not open, was never shown, and the controller
			// allows it.
			if (!WindowManager.GetView("CNBGameResultBonusView") && !_hasShowBonus
			                                                               && (MonoSingleton<CNBGameController>.Instance.CanShowGameResultBonus()))
			{   
				tip.gameObject.SetActive(false);
				_isQuiting = true;
				_hasShowBonus = true;
				mask.DOFade(0.8f, 0.34f).SetUpdate(true);
				var gameResult = WindowManager.ShowView("CNBGameResultBonusView");
				gameResultView = gameResult.GetComponent<CNBGameResultBonusView>();
				BottomObj = WindowManager.ShowView("HomeView/CNBMainBottomContainer");
				TopObj = WindowManager.ShowView("HomeView/TopContainer");
				gameResultView.SetBonusFrom(CNBGameResultBonusView.BonusFromType.LevelUp);
				gameResultView.AfterEnter = () =>
				{
					_isQuiting = false;
				};
				gameResultView.AfterQuit = (hasCollect, afterGameCollections) =>
				{
					_afterGameCollections = afterGameCollections;
					if (!hasCollect)
					{
						Singleton<CNBADShowManager>.Instance.CheckUpgradeAd(() =>
						{
							MonoSingleton<CNBTransitionMask>.Instance.PlayOnce(ContinueGame);
						}
						);
					}
					else
					{
						BottomObj.GetComponent<CNBAnimation.CNBInOutAnim>().Dismiss();
						TopObj.GetComponent<CNBMainTopContainer>().Dismiss();
						mask.DOFade(0.0f, 0.0f).SetUpdate(true);
						Tip.gameObject.SetActive(true);
					}
				};
				return;
			}
			// With the bonus view open, the tap tracks the level end and closes the view, and its
			// AfterQuit takes over. Without it, the tap goes straight to the ad check.
			if (_hasShowBonus && WindowManager.GetView("CNBGameResultBonusView"))
			{   
				_isQuiting = true;
				TrackXiCustomLevelUpEvent();
				gameResultView.Close();
			}
			else
			{
				_isQuiting = true;
				Singleton<CNBADShowManager>.Instance.CheckUpgradeAd(() =>
				{
					MonoSingleton<CNBTransitionMask>.Instance.PlayOnce(ContinueGame);
				}
				);
			}
		}

		/// <summary>
		/// The (int) casts truncate the reported amounts, which stay zero if the bonus view never
		/// reported any; progress is fixed at 100.
		/// </summary>
		private void TrackXiCustomLevelUpEvent()
		{
			int inGameCoinAmount = MonoSingleton<CNBGameController>.Instance.CurCoin;
			int inGameDiamondAmount = MonoSingleton<CNBGameController>.Instance.CurDiamond;
			var model = new CNBGainCollectionModel()
			{
				in_game_coins = inGameCoinAmount.ToString(),
				in_game_diamonds = inGameDiamondAmount.ToString(),
				after_game_coins = ((int)_afterGameCollections.x).ToString(),
				after_game_diamonds = ((int) _afterGameCollections.y).ToString(),
				progress = 100.ToString()
			};
			Singleton<CNBXiCustionTrackHelper>.Instance.TrackEndLevel(CNBGameType.normal, model);
		}

		/// <summary>
		/// Hides the level-up UI, posts OnCompleteLevel, resets mode objects and schedules the
		/// enter hint; _startGame lets the next tap resume play.
		/// </summary>
		private void ContinueGame()
		{
			_isQuiting = false;
			shadeL.SetActive(false);
			shadeR.SetActive(false);
			container.SetActive(false);
			mask.DOFade(0.0f,0.34f).SetUpdate(true);
			// TopObj is assigned together with BottomObj, so one null check covers both.
			if (BottomObj != null)
			{
				TopObj.GetComponent<CNBMainTopContainer>().Dismiss();
				BottomObj.GetComponent<CNBAnimation.CNBInOutAnim>().Dismiss();
			}
			Destroy(levelUpParticle.gameObject);
			tip.gameObject.SetActive(false);
			_startGame = true;
			NotificationCenter.DefaultCenter.PostNotification(this, CNBGameNotificationConst.OnCompleteLevel);
			// Popodino re-inits the brick launcher. Plane clears the bricks, re-inits the gun
			// carriage and moves it to x 0 at its original y. Cannon and any other mode change
			// nothing here.
			switch (MonoSingleton<CNBGameController>.Instance.CurGameMode)
			{
				case CNBGameModeConfig.CNBGameModeType.Popodino:
					MonoSingleton<CNBBrickLauncher>.Instance.Init();
					break;
				case CNBGameModeConfig.CNBGameModeType.Plane:
					MonoSingleton<CNBBrickLauncher>.Instance.ClearScene();
					MonoSingleton<CNBGunCarriage>.Instance.Init();
					MonoSingleton<CNBGunCarriage>.Instance.MoveGunCarriage(0, MonoSingleton<CNBGunCarriage>.Instance.oPosition.y, true, true);
					break;
				case CNBGameModeConfig.CNBGameModeType.Cannon:
				default:
					break;
			}
			Invoke("ShowEnterGameHolder",5f);
		}

		private void OnDestroy()
		{
			// Kill(false) stops the wobble without jumping it to its end state.
			tipAnimation.Kill(false);
			WindowManager.CloseView("HomeView/CNBMainBottomContainer");
			WindowManager.CloseView("HomeView/TopContainer");
			Hashtable data = new Hashtable();
			data["isShow"] = false;
			NotificationCenter.DefaultCenter.PostNotification(this, CNBGameNotificationConst.OnUserPackageShowStateChange,
				data);
		}

		/// <summary>
		/// Slides the enter hint to x 50 and back to 0; called by name through Invoke.
		/// </summary>
		private void ShowEnterGameHolder()
		{
			_showEnterGameHolder = true;
			_enterGameHolder.StartAinm();
			DOTween.Sequence()
				.Append(_enterGameHolder.gameObject.transform.DOLocalMoveX(50, 0.15f))
				.Append(_enterGameHolder.transform.DOLocalMoveX(0, 0.05f))
				.SetEase(Ease.OutCirc)
				.SetUpdate(true);
		}

		private void RealGame()
		{
			// Closes this view by name before the controller resumes the game.
			WindowManager.CloseView("CNBLevelUpView");
			MonoSingleton<CNBGameController>.Instance.GameContinueAfterLevelUpGrade();
		}

		public void OnFingerDown(FingerDownEvent downEvent)
		{
			// With the hint showing, the tap first slides it off to x 1080; play resumes in
			// OnComplete with the same finger position.
			if (_showEnterGameHolder)
			{
				DOTween.Sequence().Append(_enterGameHolder.gameObject.transform.DOLocalMoveX(-50, 0.15f))
					.Append(_enterGameHolder.transform.DOLocalMoveX(1080, 0.05f))
					.SetEase(Ease.OutCirc)
					.SetUpdate(true)
					.OnComplete(() =>
					{
						_enterGameHolder.gameObject.SetActive(false);
						if (MonoSingleton<CNBGameController>.Instance.CurGameStatus == CNBGameStatus.UpGrade && _startGame)
						{
							// Moves the gun to the tap point and resumes, then forwards the same
							// tap to the bullet launcher.
							var pos = downEvent.Finger.Position;
							MonoSingleton<CNBGunCarriage>.Instance.MoveGunCarriage(pos.x, pos.y, true, false);
							RealGame();
							MonoSingleton<CNBBulletLauncher>.Instance.OnFingerDown(downEvent);
						}
					});
			}
			else if (MonoSingleton<CNBGameController>.Instance.CurGameStatus == CNBGameStatus.UpGrade && _startGame)
			{
				var pos = downEvent.Finger.Position;
				MonoSingleton<CNBGunCarriage>.Instance.MoveGunCarriage(pos.x, pos.y, true, false);
				RealGame();
				MonoSingleton<CNBBulletLauncher>.Instance.OnFingerDown(downEvent);
			}
		}
	}
}
