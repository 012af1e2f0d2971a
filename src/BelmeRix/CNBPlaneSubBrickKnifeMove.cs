/*
 * Swings this object on Z to angel degrees and back, half a second each way, forever. Its tweens
 * are killed when it is destroyed.
 */
namespace BelmeRix
{
	using DG.Tweening;

	public class CNBPlaneSubBrickKnifeMove : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		private int angel;

		private void Start()
		{
			this.transform.DOLocalRotate(new UnityEngine.Vector3(0, 0, this.angel), 0.5f, RotateMode.Fast).SetEase(DG.Tweening.Ease.Linear).SetLoops(-1, DG.Tweening.LoopType.Yoyo);
		}

		private void OnDestroy()
		{
			this.transform.DOKill();
		}
	}
}
