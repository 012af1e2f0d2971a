/*
 * Bubble brick: each refresh triples its score and hides the text. After each collision it falls
 * at speed 5 unless its vertical velocity is exactly 5, and it grows by 1 percent.
 */
namespace BelmeRix
{
	/// <summary>
	/// 泡泡砖块
	/// </summary>
	public class CNBPlanePopoBrick : CNBPlaneBrick
	{
		private void Awake()
		{
			base.Awake();
			this.doRefreshBrickUI = () =>
			{
				this._curNumber = this._curNumber * 3;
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

				UnityEngine.RectTransform rectTransform = (UnityEngine.RectTransform)this.transform;
				// With BrickSizeNum 100, a width of 100 grows to 101, then 102.01, and so on, and
				// stops growing once the width reaches 200.
				if (rectTransform.sizeDelta.x < this.CurBrickInfo.BrickSizeNum * 2)
				{
					rectTransform.sizeDelta = rectTransform.sizeDelta * 1.01f;
				}
			};
		}
	}
}
