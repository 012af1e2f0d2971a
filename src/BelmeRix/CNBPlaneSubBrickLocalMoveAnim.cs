/*
 * Repeatedly shifts this object by xDistance and yDistance. The sequence waits 0.5 seconds, moves
 * for 0.3 seconds and waits 0.5 seconds again, then plays in reverse, forever.
 */
namespace BelmeRix
{
	using DG.Tweening;

	public class CNBPlaneSubBrickLocalMoveAnim : CNBGameBaseObject
	{
		[UnityEngine.SerializeField]
		private float xDistance;

		[UnityEngine.SerializeField]
		private float yDistance;

		private void Start()
		{
			DG.Tweening.DOTween.Sequence().AppendInterval(0.5f).Append(this.transform.DOLocalMove(new UnityEngine.Vector3(this.transform.localPosition.x + this.xDistance, this.transform.localPosition.y + this.yDistance, this.transform.localPosition.z), 0.3f).SetEase(DG.Tweening.Ease.Linear)).AppendInterval(0.5f).SetLoops(-1, DG.Tweening.LoopType.Yoyo);
		}

		private void OnDestroy()
		{
			this.transform.DOKill();
		}
	}
}
