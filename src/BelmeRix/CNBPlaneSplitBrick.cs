/*
 * Split brick: each refresh shows the score and loads base and shadow sprites named after its
 * lower-cased BrickType. It then sets the brick and number colours.
 */
namespace BelmeRix
{
	using CNBRoot;

	public class CNBPlaneSplitBrick : CNBPlaneBrick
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
			};
		}
	}
}
