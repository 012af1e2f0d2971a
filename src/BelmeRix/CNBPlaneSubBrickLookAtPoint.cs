/*
 * Each frame, turns this object to look at the target's x and y at z = 1. If no target is set, the
 * object uses itself as the target.
 */
namespace BelmeRix
{
	using CNBView;
	using DG.Tweening;

	public class CNBPlaneSubBrickLookAtPoint : UnityEngine.MonoBehaviour
	{
		[UnityEngine.SerializeField]
		private UnityEngine.Transform targetTransform;

		private void Awake()
		{
			if (this.targetTransform == null)
			{
				this.targetTransform = this.transform;
			}
		}

		private void Update()
		{
			this.transform.LookAt(new UnityEngine.Vector3(this.targetTransform.position.x, this.targetTransform.position.y, 1));
		}
	}
}
