/*
 * Small brick part on the brick layer that bullets wear down. On each enable it takes a random
 * colour from the launcher's BrickColorList and, if selfRotate is set, starts a spin that takes
 * 0.3 seconds per turn. Each bullet hit subtracts a power value from _curNumber, and the part
 * hides once the value drops below 1. The satellite brick writes _curNumber when it reactivates
 * its parts.
 */
namespace BelmeRix
{
	using CNBData;
	using CNBView;
	using DG.Tweening;

	public class CNBPlaneSubBrick : CNBGameBaseObject
	{
		[UnityEngine.SerializeField]
		private bool selfRotate;

		/// <summary>
		/// Remaining health. It starts at 10, and the satellite brick sets it to twice its own
		/// score.
		/// </summary>
		public float _curNumber = 10;

		private void Awake()
		{
			this.gameObject.layer = CNBGameController.CNBBrickLayer;
		}

		private void OnEnable()
		{
			if (this.selfRotate)
			{
				this.transform.DOLocalRotate(new UnityEngine.Vector3(0, 0, 360), 0.3f, DG.Tweening.RotateMode.FastBeyond360).SetEase(DG.Tweening.Ease.Linear).SetLoops(-1);
			}

			// The colour goes to this object's own Image if it has one; otherwise it goes to the
			// first child's Image through SetChildColor.
			UnityEngine.UI.Image img = this.gameObject.GetComponent<UnityEngine.UI.Image>();
			if (img != null)
			{
				this.gameObject.GetComponent<UnityEngine.UI.Image>().color = ColorUtil.HexToColor(MonoSingleton<CNBBrickLauncher>.Instance.BrickColorList[UnityEngine.Random.Range(0, MonoSingleton<CNBBrickLauncher>.Instance.BrickColorList.Count)]);
			}
			else
			{
				this.SetChildColor(ColorUtil.HexToColor(MonoSingleton<CNBBrickLauncher>.Instance.BrickColorList[UnityEngine.Random.Range(0, MonoSingleton<CNBBrickLauncher>.Instance.BrickColorList.Count)]));
			}
		}

		private void OnDisable()
		{
			if (this.selfRotate)
			{
				// Kills the tweens on this transform, so enabling the part again does not stack a
				// second spin on the first.
				this.transform.DOKill();
			}
		}

		/// <summary>
		/// Sets the color of the child.
		/// </summary>
		/// <param name="color">Color.</param>
		public void SetChildColor(UnityEngine.Color color)
		{
			// The object needs at least one child that carries an Image component.
			this.transform.GetChild(0).GetComponent<UnityEngine.UI.Image>().color = color;
		}

		/// <summary>
		/// 碰撞砖块则扣血
		/// </summary>
		/// <param name="other">Other.</param>
		private void OnCollisionEnter2D(UnityEngine.Collision2D other)
		{
			CNBGameBaseObject baseObj = other.gameObject.GetComponent<CNBGameBaseObject>();
			if (baseObj != null && baseObj.GameObjectType == CNBGameObjectType.Bullet)
			{
				// Power = upgrade power × (1 + the current cannon's FirePower as a percentage)
				// × base bullet power. For example, 2 × (1 + 20 × 0.01) × 5 = 12.
				float power = CNBUpgradeManager.Instance.CurPowerProperty() * (1 + (CNBSkinManager.Instance.CannonConditionDic[CNBDataMananger.Instance.CurrentCannonIDIndex].FirePower * 0.01f)) * CNBGameDataSetting.BaseBulletFirePower;
				this._curNumber -= power;
				// A part at 10 that takes a hit of power 12 drops to -2 and is hidden.
				// Collisions with anything other than a bullet change nothing.
				if (this._curNumber < 1)
				{
					this.gameObject.SetActive(false);
				}
			}
		}
	}
}
