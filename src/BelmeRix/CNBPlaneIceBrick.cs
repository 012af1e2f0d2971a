/*
 * Ice brick: each UI refresh triples its score and fixes its number colour, and after each
 * collision it is sent straight down at speed 10 unless its vertical velocity is exactly 5.
 */
namespace BelmeRix
{
	/// <summary>
	/// 冰块
	/// </summary>
	public class CNBPlaneIceBrick : CNBPlaneBrick
	{
		private void Awake()
		{
			base.Awake();
			this.doRefreshBrickUI = () =>
			{
				// Each call triples the value, so a score of 10 becomes 30.
				this._curNumber = this._curNumber * 3;
				this.canChangeBrickColor = false;
				this.ShowBrickScore();
				this.ChangeNumberColor(CNBGameDataSetting.AfterBrickHitGunCarriageNormalColor);
			};
			this.doAfterCollisionEnter = () =>
			{
				if (this._rb.velocity.y != 5f)
				{
					this._rb.velocity = new UnityEngine.Vector2(0, -10);
				}
			};
		}
	}
}
