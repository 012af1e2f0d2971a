/*
 * Shows loading progress from OnLoadingProgressChange notifications: progress values set a target,
 * and network-error values toggle a no-network panel. Update grows the bar toward the target and
 * loads CNB_Main once it is full. Hiding the no-network panel reruns game setup after 1 s.
 */
using CNBRoot;
using CNBWindow;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

namespace CNBView
{
	/// <summary>
	/// Keys read from the notification data table.
	/// </summary>
	public class CNBLoadingViewNotificationConst
	{
		public const string Progress = "progress";
		public const string NetworkError = "NetworkError";
	}

	public class CNBLoadingView : MonoBehaviour
	{
		private Dictionary<string,GameObject> _allObjects;
		private RectTransform process;
		private Transform processUp;
		public float speed;
		public float pad;
		float time = 0;
		private Vector3 startPos;

		/// <summary>
		/// Starts at 0.1 so the bar is never drawn empty.
		/// </summary>
		private float currentProgress = 0.1f;
		private float targetProgress;
		public CNBWindowBase noNetworkView;
		private void Awake()
		{
			// Registered by method name and removed in OnDestroy.
			NotificationCenter.DefaultCenter.AddObserver(this,BelmeRix.CNBGameNotificationConst.OnLoadingProgressChange);
			_allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
			process = _allObjects["Process"].GetComponent<RectTransform>();
			processUp = _allObjects["ProcessUp"].transform;
			startPos = processUp.localPosition;
			noNetworkView.AfterMaskHideAnim += () =>
			{               
				noNetworkView.gameObject.SetActive(false);
				MonoSingleton<DelayInvokeUtils>.Instance.DelayInvoke(() =>
				{
					MonoSingleton<CNBGameSetUp>.Instance.DoSetup();
				}, 1f);
			};
		}

		private void OnDestroy()
		{
			NotificationCenter.DefaultCenter.RemoveObserver(this,BelmeRix.CNBGameNotificationConst.OnLoadingProgressChange);
		}

		public void OnLoadingProgressChange(NotificationCenter.Notification notification)
		{
			var data = notification.data;
			if (data != null)
			{
				if (data.ContainsKey(CNBLoadingViewNotificationConst.Progress))
				{
					// Values of 0.8 or more snap to 1, so 0.85 fills the bar to the end and
					// triggers the scene load.
					targetProgress = (float) data[CNBLoadingViewNotificationConst.Progress];
					if (targetProgress >= 0.8f)
					{
						targetProgress = 1.0f;
					}
				}
				else if (data.ContainsKey(CNBLoadingViewNotificationConst.NetworkError))
				{
					bool show = (bool)data[CNBLoadingViewNotificationConst.NetworkError];
					noNetworkView.gameObject.SetActive(show);
				}
			}
		}

		private void StartMainSence()
		{
			SceneManager.LoadScene("CNB_Main");
		}

		private void Update()
		{
			if (currentProgress < targetProgress)
			{
				// Moving 0.01 per frame, from 0.1 to a target of 1 takes about 90 frames. Width is
				// progress times 846, so 0.5 gives 423. The clamp matters because float steps
				// seldom land on exactly 1, and the load only fires once the value equals 1.
				currentProgress += 0.01f;
				if (currentProgress >= 1)
				{
					currentProgress = 1;
				}
				var width = currentProgress * 846.0f;
				process.sizeDelta = new Vector2(width, 56f);
				if (currentProgress == 1)
				{
					StartMainSence();
				}
			}
		}
	}
}
