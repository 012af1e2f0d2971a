/*
 * Satellite brick: each UI refresh makes it a 130-unit square, reactivates every child of SubBrick
 * with twice the brick's score, and spins SubBrick once per second when sateliteRotate is set.
 * Start adds an endless side-to-side sway of 200 units from the spawn position.
 */
namespace BelmeRix
{
	using DG.Tweening;

	/// <summary>
	/// 卫星砖块
	/// </summary>
	public class CNBPlaneSateliteBrick : CNBPlaneBrick
	{
		[UnityEngine.SerializeField]
		private bool randomSubColor;

		[UnityEngine.SerializeField]
		private bool sateliteRotate = true;

		private void Awake()
		{
			base.Awake();
			this.doRefreshBrickUI = () =>
			{
				this.ChangeNumberColor(CNBGameDataSetting.AfterBrickHitGunCarriageNormalColor);
				((UnityEngine.RectTransform)this.transform).sizeDelta = UnityEngine.Vector2.one * 130;
				((UnityEngine.RectTransform)this.SubBrick.transform).sizeDelta = UnityEngine.Vector2.one * 130;
				this.CurBrickInfo.BrickSizeNum = 130;
				this.RefreshBrickColor();
				// A radius of 65 is half of the 130-unit size set above, so the collider spans the
				// resized square.
				this._collider.radius = 65;
				this._curAngularVelocity = 0;
				this.ShowBrickScore();
				for (int i = 0; i < this.SubBrick.transform.childCount; i++)
				{
					this.SubBrick.transform.GetChild(i).gameObject.SetActive(true);
					// A brick score of 20 gives each satellite 40 points, which bullets must wear
					// below 1 before the satellite hides.
					this.SubBrick.transform.GetChild(i).gameObject.GetComponent<CNBPlaneSubBrick>()._curNumber = this._curNumber * 2;
				}

				if (this.sateliteRotate)
				{
					this.SubBrick.transform.DOLocalRotate(new UnityEngine.Vector3(0, 0, 360), 1, DG.Tweening.RotateMode.FastBeyond360).SetEase(DG.Tweening.Ease.Linear).SetLoops(-1);
				}
			};
		}

		private void Start()
		{
			// Moves from the current x to x + 200 and back, one second each way, and repeats
			// forever.
			this.transform.DOLocalMoveX(this.transform.localPosition.x + 200, 1).SetEase(DG.Tweening.Ease.Linear).SetLoops(-1, DG.Tweening.LoopType.Yoyo);
		}
	}
}
