/*
 * Singleton hub for the balls. InitGameMode attaches the component for the controller's current
 * mode and initialises it, and the start, restart, stop, crash and clear calls forward to that
 * component. Balls are expected as direct children of this object, which is how the counting and
 * listing methods find them. Each ball reads the colour thresholds and hex colours here when it
 * recolours.
 */
using UnityEngine;
using System.Collections.Generic;
using CNBView;
using CNBData;
using CNBUtil;
using CNBRoot;
using CNBGameMode;

namespace BelmeRix
{
	public class CNBBrickLauncher : MonoSingleton<CNBBrickLauncher>
	{

		[HideInInspector]
		public int MaxSmallBrickCount;

		/// <summary>
		/// CNBBrick sets this false while an outside launch holds a ball weightless and back to
		/// true when the ball starts falling.
		/// </summary>
		[HideInInspector]
		public bool BrickLaunchOutsideTrigger = true;

		/// <summary>
		/// Rising number thresholds whose indexes match BrickColorList; a ball uses the same index
		/// in both lists.
		/// </summary>
		[HideInInspector]
		public float[] BricksColorChangeLimit;

		[HideInInspector]
		public List<string> BrickColorList = new List<string>()
		{
			"#54d300",
			"#11f5a7",
			"#22dffa",
			"#356aff",
			"#9221ff",
			"#f500e2",
			"#ff3295",
			"#fb3225",
		};

		private CNBGameModeBase gameModeBase;

		void Awake(){
			// Assigned in Awake so that lookups made by other objects before any lazy search find
			// this object.
			MonoSingleton<CNBBrickLauncher>.instance = this;
		}

		/// <summary>
		/// Each call adds another mode component. Every forwarding method below needs gameModeBase,
		/// so this must run first.
		/// </summary>
		public void InitGameMode(){
			switch (MonoSingleton<CNBGameController>.Instance.CurGameMode)
			{
			case CNBGameModeConfig.CNBGameModeType.Cannon:
				gameModeBase = this.gameObject.AddComponent<CNBGameMode.CNBNormalMode>();
				break;
			case CNBGameModeConfig.CNBGameModeType.Popodino:
				gameModeBase = this.gameObject.AddComponent<CNBGameMode.CNBPopodinoMode>();
				break;
			case CNBGameModeConfig.CNBGameModeType.Plane:
				gameModeBase = this.gameObject.AddComponent<CNBGameMode.CNBPlaneMode>();
				break;
			}
			Init();
		}
			
		public void Init()
		{
			gameModeBase.Init();
		}		

		/// <summary>
		/// Counts the smallest balls the scene holds: a ball with split count n counts as 2^n, so
		/// children with counts 0, 2 and 3 give 1 + 4 + 8 = 13. Every child needs a CNBBrickBase
		/// component.
		/// </summary>
		public int GetSceneAllSmallBricks()
		{
			int curTotalNumber = 0;
			for (int i = 0, childCount = transform.childCount; i < childCount; i++)
			{
				curTotalNumber += (int)Mathf.Pow(2, transform.GetChild(i).GetComponent<CNBBrickBase>().LeftSplitCount);
			}
			return curTotalNumber;
		}

		public float SmallBrickCrashProcess()
		{
			return MonoSingleton<CNBGameController>.Instance.CurUpGradeProcess;
		}

		public void StartLaunch()
		{
			gameModeBase.StartLaunch();
		}

        public void ReStartLaunch()
        {
            gameModeBase.ReStartLaunch();
        }

		public void StopLaunch()
		{
			gameModeBase.StopLaunch();
		}
			

		public void AfterSmallBricksCrash()
		{
			gameModeBase.AfterSmallBricksCrash();
		}

		public void AfterBigBricksCrash(CNBBrickBase cnbBrick,Vector3 position)
		{
			gameModeBase.AfterBigBricksCrash(cnbBrick,position);
		}

		public void ClearScene() {
			gameModeBase.ClearScene ();
		}

		public void ClearSceneDistance(Vector3 position){
			gameModeBase.ClearSceneInDistance (position);
		}

		public List<GameObject> GetAllBrick()
		{
			List<GameObject> allBricks = new List<GameObject>();
			int childCount = transform.childCount;
			if (childCount > 0)
			{
				for (var i = 0; i < childCount; i++)
				{
					allBricks.Add(transform.GetChild(i).gameObject);
				}
			}
			return allBricks;
		}
	}
}
