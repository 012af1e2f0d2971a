/*
 * Snow brick: each refresh hides its score text and colour changes. Each collision sets it falling
 * at speed 5 unless its vertical velocity is exactly 5.
 */
namespace BelmeRix
{
	using CNBView;

	/// <summary>
	/// 雪花
	/// </summary>
	public class CNBPlaneSnowBrick : CNBPlaneBrick
	{
		private void Awake()
		{
			base.Awake();
			this.doRefreshBrickUI = () =>
			{
				this._numberText.text = string.Empty;
				this.canChangeBrickColor = false;
				this.canShowBrickText = false;
			};
			this.doAfterCollisionEnter = () =>
			{
				if (this._rb.velocity.y != 5f)
				{
					this._rb.velocity = new UnityEngine.Vector2(0, -5);
				}
			};
		}
	}
}
