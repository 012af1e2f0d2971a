/*
 * Configures a landing dust particle system for a ball size and plays it. Larger sizes get a
 * higher start speed, a higher vertical speed-limit key, a wider emitter radius and faster
 * simulation, with equal or longer lifetimes. The first burst has 7 particles, or 9 for XL.
 */
using UnityEngine;
using CNBRoot;

namespace BelmeRix
{
    public class CNBBrickFallEffect : MonoBehaviour
    {
		public void Launch(CNBRoot.CNBBrickBase.CNBBrickSize size){
			// These module variables are Unity's struct handles to the live system, so setting
			// properties on them changes the particle system itself; lifeTime is not one of them.
			var velocity = this.GetComponent<ParticleSystem> ().limitVelocityOverLifetime;
			var shape = this.GetComponent<ParticleSystem> ().shape;
			var lifeTime = this.GetComponent<ParticleSystem>().main.startLifetime;
            var main = this.GetComponent<ParticleSystem>().main;
            var emission = this.GetComponent<ParticleSystem>().emission;
			// A size outside the four cases keeps the previous settings and still plays.
			switch (size) {
			case CNBRoot.CNBBrickBase.CNBBrickSize.S:
					this.GetComponent<ParticleSystem> ().startSpeed = 5f;
					velocity.limitY.curve.AddKey (0, 3f);
					shape.radius = 1f;
                    lifeTime.constantMax= 2.5f;
                    lifeTime.constantMin = 0.5f;
                    main.simulationSpeed = 2.5f;
                    emission.SetBurst(0, new ParticleSystem.Burst(0, 7));
                        break;
			case CNBRoot.CNBBrickBase.CNBBrickSize.M:
					this.GetComponent<ParticleSystem> ().startSpeed =10f;
					velocity.limitY.curve.AddKey (0, 12f);
					shape.radius = 5f;
                		lifeTime.constantMax= 2.8f;
                    lifeTime.constantMin = 0.7f;
                    main.simulationSpeed = 2.8f;
                    emission.SetBurst(0, new ParticleSystem.Burst(0, 7));
						break;
			case CNBRoot.CNBBrickBase.CNBBrickSize.L:
					this.GetComponent<ParticleSystem> ().startSpeed =15f;
					velocity.limitY.curve.AddKey (0, 21f);
					shape.radius = 10f;
                    lifeTime.constantMax= 3f;
                    lifeTime.constantMin = 0.7f;
                    main.simulationSpeed = 3f;
                    emission.SetBurst(0, new ParticleSystem.Burst(0, 7));
						break;
			case CNBRoot.CNBBrickBase.CNBBrickSize.XL:
					this.GetComponent<ParticleSystem> ().startSpeed =22f;
					velocity.limitY.curve.AddKey (0, 30f);
					shape.radius = 15f;
                    lifeTime.constantMax= 3.5f;
                    lifeTime.constantMin = 1f;
                    main.simulationSpeed = 3.2f;
                    emission.SetBurst(0, new ParticleSystem.Burst(0, 9));
                        break;
			}
			main.startLifetime = lifeTime;
			this.GetComponent<ParticleSystem> ().Play ();
		}
    }
}
