/*
 * Stone brick: each refresh blanks its text, turns off colour and text changes, and clears
 * canAttack.
 */
namespace BelmeRix
{
	public class CNBPlaneStoneBrick : CNBPlaneBrick
	{
		private void Awake()
		{
			base.Awake();
			this.doRefreshBrickUI = () =>
			{
				this._numberText.text = string.Empty;
				this.canChangeBrickColor = false;
				this.canAttack = false;
				this.canShowBrickText = false;
			};
		}
	}
}
