/*
 * Starts the particle system on this object; the split launcher calls it for the Popodino mode.
 */
using UnityEngine;
using CNBRoot;

namespace BelmeRix
{
	public class CNBBrickSplitBlasstEffect : MonoBehaviour
	{
		public void Launch()
		{
			GetComponent<ParticleSystem>().Play();
		}
	}
}
