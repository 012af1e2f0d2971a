/*
 * Flaps this object endlessly: it rotates on Z to angel degrees over one second, then back to zero
 * over one second.
 */
namespace BelmeRix
{
	using DG.Tweening;

	public class CNBPlaneSubBrickWingMove : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		private int angel;

		private void Start()
		{
			DG.Tweening.DOTween.Sequence().Append(this.transform.DOLocalRotate(new UnityEngine.Vector3(0, 0, this.angel), 1).SetEase(DG.Tweening.Ease.Linear)).Append(this.transform.DOLocalRotate(new UnityEngine.Vector3(0, 0, 0), 1).SetEase(DG.Tweening.Ease.Linear)).SetLoops(-1);
		}
	}
}
