/*
 * Coloured burst for a destroyed ball. Awake spins the Line child and its children randomly about
 * Z, then tints the root and every collected child system with one colour drawn from
 * colorContainer. Launch scales speeds and the background size by ball size and plays the root.
 */
using UnityEngine;
using System.Collections.Generic;
using CNBView;
using CNBData;
using CNBUtil;
using CNBRoot;
using System.Globalization;

namespace BelmeRix
{
	public class CNBBrickSplitEffect : MonoBehaviour
	{
        private Dictionary<string, GameObject> _allobjects;
        Vector3 baseDirection =new Vector3(0,0,1);
		Vector3 rotateDirection = new Vector3 (0, 1, 0);

		/// <summary>
		/// Colours are RRGGBBAA hex strings without #, the format HexToColor parses.
		/// </summary>
		private List<string> colorContainer =new List<string>{
			"46f6b2FF","b049ffFF","f953d5FF","ff6d0fFF","4671f3FF"
		};
        void Awake()
        {
            _allobjects = GameUIUtils.CollectAllGameObjects(this.gameObject);
			Dictionary<string, GameObject> allLines  = GameUIUtils.CollectAllGameObjects(_allobjects["Line"]);
			_allobjects["Line"].transform.Rotate(baseDirection*UnityEngine.Random.RandomRange(0,360));
			foreach(KeyValuePair<string, GameObject> item in allLines){
				int ran = Random.Range (0, 360);
				item.Value.transform.Rotate(baseDirection*ran);
			}

			// Random.Range with int bounds excludes the upper one, so every index from 0 to Count
			// - 1 can be picked. The colour is drawn once per instance in Awake, so a pooled
			// effect keeps its colour when reused.
			string colorstr = colorContainer [Random.Range (0, colorContainer.Count)];
			this.gameObject.GetComponent<ParticleSystem>().startColor = HexToColor(colorstr);
			// Every collected child must carry a ParticleSystem or this loop throws.
			foreach(KeyValuePair<string, GameObject> item in this._allobjects){
				item.Value.GetComponent<ParticleSystem>().startColor= HexToColor(colorstr);
			}
        }

        public void Launch(CNBRoot.CNBBrickBase.CNBBrickSize size)
        {
            // The arguments are the root circle, the first and second circles, the stars and the
            // background size; a size outside these cases keeps the previous values.
            switch (size)
            {
                case CNBRoot.CNBBrickBase.CNBBrickSize.S:
                    ChangeSize(70,45,15,5,5);
                    break;
                case CNBRoot.CNBBrickBase.CNBBrickSize.M:
                    ChangeSize(77,53,23,8,5.7f);
                    break;
                case CNBRoot.CNBBrickBase.CNBBrickSize.L:
                    ChangeSize(83,61,31,12,6.4f);
                    break;
                case CNBRoot.CNBBrickBase.CNBBrickSize.XL:
                    ChangeSize(90, 70, 40, 15, 7);
                    break;
            }


            GetComponent<ParticleSystem>().Play();
			
        }


		//buleffect pick up fun	:color use
		private Color HexToColor(string hex)
		{
			// Each pair of the eight hex digits becomes one channel from 0 to 1 in the order red,
			// green, blue, alpha.
			byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
			byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
			byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
			byte a = byte.Parse(hex.Substring(6,2), System.Globalization.NumberStyles.HexNumber);

			float af = a/255.0f;
			float rf = r/255.0f;
			float gf = g/255.0f;
			float bf = b/255.0f;
			return new Color(rf,gf,bf,af);
		}
		/// <summary>
		/// Each speed value sets both the start-speed multiplier and the velocity-limit multiplier
		/// of the same system, so start speed and limit scale together; bgSize sets only the
		/// background's start size. Children named bgLight, circle (1), circle (2) and Star must
		/// exist.
		/// </summary>
		private void ChangeSize(float cir0Size, float cir1Size, float cir2Size, float starSize ,float bgSize)
		{
			var bgLightMain = _allobjects["bgLight"].GetComponent<ParticleSystem>().main;
			var circle0Main = GetComponent<ParticleSystem>().main;
			var circle1Main = _allobjects["circle (1)"].GetComponent<ParticleSystem>().main;
			var circle2Main = _allobjects["circle (2)"].GetComponent<ParticleSystem>().main;
			var starMain = _allobjects["Star"].GetComponent<ParticleSystem>().main;

			var circle0Limit = GetComponent<ParticleSystem>().limitVelocityOverLifetime;
			var circle1Limit = _allobjects["circle (1)"].GetComponent<ParticleSystem>().limitVelocityOverLifetime;
			var circle2Limit = _allobjects["circle (2)"].GetComponent<ParticleSystem>().limitVelocityOverLifetime;
			var starLimit = _allobjects["Star"].GetComponent<ParticleSystem>().limitVelocityOverLifetime;

			circle0Main.startSpeedMultiplier = cir0Size;
			circle1Main.startSpeedMultiplier = cir1Size;
			circle2Main.startSpeedMultiplier = cir2Size;
			starMain.startSpeedMultiplier = starSize;
			bgLightMain.startSize = bgSize;

			circle0Limit.limitMultiplier = cir0Size;
			circle1Limit.limitMultiplier = cir1Size;
			circle2Limit.limitMultiplier = cir2Size;
			starLimit.limitMultiplier = starSize;
		}
	}
}
