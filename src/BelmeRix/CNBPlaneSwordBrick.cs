/*
 * Sword brick: each refresh shows the score and loads base and shadow sprites named after its
 * BrickType. It also colours the brick and number, resizes the brick to a 100-unit square, and
 * spins SubBrick once per second forever.
 */
namespace BelmeRix
{
	using CNBRoot;
	using DG.Tweening;

	public class CNBPlaneSwordBrick : CNBPlaneBrick
	{
		private void Awake()
		{
			base.Awake();
			this.doRefreshBrickUI = () =>
			{
				this.ShowBrickScore();
				this._baseImg.sprite = CNBUtil.CNBSpriteLoadHelper.LoadSprite("Game", "cnb_brick_" + this.CurBrickInfo.BrickType.ToString().ToLower() + "_base");
				// For the Ball type, an extra _old suffix is added to the shadow sprite name.
				this._shadowImg.sprite = CNBUtil.CNBSpriteLoadHelper.LoadSprite("Game", "cnb_brick_" + this.CurBrickInfo.BrickType.ToString().ToLower() + "_shadow" + (this.CurBrickInfo.BrickType == CNBBrickBase.CNBBrickType.Ball ? "_old" : string.Empty));
				this.RefreshBrickColor();
				this.ChangeNumberColor(CNBGameDataSetting.AfterBrickHitGunCarriageNormalColor);
				((UnityEngine.RectTransform)this.transform).sizeDelta = UnityEngine.Vector2.one * 100;
				this.SubBrick.transform.DOLocalRotate(new UnityEngine.Vector3(0, 0, 360), 1, DG.Tweening.RotateMode.FastBeyond360).SetEase(DG.Tweening.Ease.Linear).SetLoops(-1);
			};
		}
	}
}
