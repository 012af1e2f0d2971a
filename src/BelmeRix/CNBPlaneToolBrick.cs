/*
 * Tool brick: each refresh shows the score and activates both the OutSide object and SubBrick. It
 * then spins SubBrick once per second forever, loads sprites named after its BrickType, and
 * recolours the brick and number.
 */
namespace BelmeRix
{
	using CNBRoot;
	using DG.Tweening;
	using UnityEngine.UI;

	public class CNBPlaneToolBrick : CNBPlaneBrick
	{
		private void Awake()
		{
			base.Awake();
			this.doRefreshBrickUI = () =>
			{
				this.ShowBrickScore();
				this._allObjects["OutSide"].SetActive(true);
				this.SubBrick.SetActive(true);
				this.SubBrick.transform.DOLocalRotate(new UnityEngine.Vector3(0, 0, 360), 1, DG.Tweening.RotateMode.FastBeyond360).SetEase(DG.Tweening.Ease.Linear).SetLoops(-1);
				this._baseImg.sprite = CNBUtil.CNBSpriteLoadHelper.LoadSprite("Game", "cnb_brick_" + this.CurBrickInfo.BrickType.ToString().ToLower() + "_base");
				// For BrickType Ball, the shadow name becomes cnb_brick_ball_shadow_old.
				this._shadowImg.sprite = CNBUtil.CNBSpriteLoadHelper.LoadSprite("Game", "cnb_brick_" + this.CurBrickInfo.BrickType.ToString().ToLower() + "_shadow" + (this.CurBrickInfo.BrickType == CNBBrickBase.CNBBrickType.Ball ? "_old" : string.Empty));
				this.RefreshBrickColor();
				this.ChangeNumberColor(CNBGameDataSetting.AfterBrickHitGunCarriageNormalColor);
			};
		}
	}
}
