/*
 * Unknown brick: each refresh triples its score, shows a question mark and fixes its size at 140
 * units, and collisions set it falling at speed 5. While the brick is enabled, a coroutine gives
 * the base image a random colour from the launcher's list every 0.3 seconds. OnEnable restarts
 * that coroutine and OnDisable stops it.
 */
namespace BelmeRix
{
	using System.Collections;
	using CNBView;

	/// <summary>
	/// Unknown砖块
	/// </summary>
	public class CNBPlaneUnknownBrick : CNBPlaneBrick
	{
		/// <summary>
		/// A single 0.3-second wait, created once and reused by every step of the colour loop.
		/// </summary>
		private UnityEngine.WaitForSeconds colorChangeWait;
		private UnityEngine.Coroutine coroutine;

		private void Awake()
		{
			base.Awake();
			this.doRefreshBrickUI = () =>
			{
				this._curNumber = this._curNumber * 3;
				this._numberText.text = "?";
				this.canChangeBrickColor = false;
				this.canShowBrickText = false;
				((UnityEngine.RectTransform)this.transform).sizeDelta = UnityEngine.Vector2.one * 140;
			};
			this.colorChangeWait = new UnityEngine.WaitForSeconds(0.3f);
			this.doAfterCollisionEnter = () =>
			{
				if (this._rb.velocity.y != 5f)
				{
					this._rb.velocity = new UnityEngine.Vector2(0, -5);
				}
			};
		}

		private void OnEnable()
		{
			// Stops any leftover coroutine, so only one colour loop runs at a time.
			if (this.coroutine != null)
			{
				this.StopCoroutine(this.coroutine);
				this.coroutine = null;
			}

			this.coroutine = this.StartCoroutine(this.AutoChangeColor());
		}

		private void OnDisable()
		{
			if (this.coroutine != null)
			{
				this.StopCoroutine(this.coroutine);
				this.coroutine = null;
			}
		}

		/// <summary>
		/// 自动换色
		/// </summary>
		/// <returns>The change color.</returns>
		private IEnumerator AutoChangeColor()
		{
			// The loop ends once the object is inactive; OnDisable also stops it directly.
			while (this.gameObject.activeSelf)
			{
				yield return this.colorChangeWait;
				this._baseImg.color = ColorUtil.HexToColor(MonoSingleton<CNBBrickLauncher>.Instance.BrickColorList[UnityEngine.Random.Range(0, MonoSingleton<CNBBrickLauncher>.Instance.BrickColorList.Count)]);
			}
		}
	}
}
