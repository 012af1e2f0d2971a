/*
 * Particle burst for a destroyed ball. Awake gives the Line child and each of its children a
 * random spin about Z, then caches the main modules and the first emission burst. Launch sets the
 * start-speed multipliers of the Dust child and the root system by ball size, then plays the root.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using DG.Tweening;
using CNBRoot;

namespace BelmeRix
{
    public class CNBBrickSplitBlackWhiteEffect : MonoBehaviour
    {
        private Dictionary<string, GameObject> _allobjects;
        /// <summary>
        /// Z axis, so every rotation stays in the 2D plane.
        /// </summary>
        Vector3 baseDirection = new Vector3(0,0,1);

        ParticleSystem.MainModule dustModule;
        ParticleSystem.MainModule circleModule;
        ParticleSystem.Burst circleBurst;

        void Awake()
        {
            _allobjects = GameUIUtils.CollectAllGameObjects(this.gameObject);
            Dictionary<string, GameObject> allLines = GameUIUtils.CollectAllGameObjects(_allobjects["Line"]);
            // The float overload gives any angle from 0 to 360, while the int Random.Range below
            // gives whole degrees from 0 to 359.
            _allobjects["Line"].transform.Rotate(baseDirection * UnityEngine.Random.RandomRange(0, 360));
            foreach (KeyValuePair<string, GameObject> item in allLines)
            {
                int ran = Random.Range(0, 360);
                item.Value.transform.Rotate(baseDirection * ran);
            }

            // MainModule is a struct handle to the live system, so writing to these cached values
            // in Launch still changes the particle systems; the burst is a copy that Launch sets back.
            dustModule = _allobjects["Dust"].GetComponent<ParticleSystem>().main;
            circleModule = GetComponent<ParticleSystem>().main;
            circleBurst = GetComponent<ParticleSystem>().emission.GetBurst(0);
        }

        public void Launch(CNBRoot.CNBBrickBase.CNBBrickSize size, bool randomColor = false)
        {
            // Bigger sizes get faster dust and circle speeds; a size outside these cases plays
            // with the last values set.
            switch (size)
            {
                case CNBRoot.CNBBrickBase.CNBBrickSize.S:
                    dustModule.startSpeedMultiplier = 6;
                    circleModule.startSpeedMultiplier = 3;
                    circleBurst.cycleCount = 120;
                    break;
                case CNBRoot.CNBBrickBase.CNBBrickSize.M:
                    dustModule.startSpeedMultiplier = 13;
                    circleModule.startSpeedMultiplier = 8;
                    circleBurst.cycleCount = 240;
                    break;
                case CNBRoot.CNBBrickBase.CNBBrickSize.L:
                    dustModule.startSpeedMultiplier = 19;
                    circleModule.startSpeedMultiplier = 13;
                    circleBurst.cycleCount = 300;
                    break;
                case CNBRoot.CNBBrickBase.CNBBrickSize.XL:
                    dustModule.startSpeedMultiplier = 26;
                    circleModule.startSpeedMultiplier = 19;
                    circleBurst.cycleCount = 300;
                    break;
            }
            GetComponent<ParticleSystem>().emission.SetBurst(0, circleBurst);

            GetComponent<ParticleSystem>().Play();

        }

        // buleffect pick up fun: color use
        private Color HexToColor(string hex)
        {
            // Parses an eight-digit RRGGBBAA string without a leading #, each pair scaled to 0 to
            // 1, so FF becomes 1 and 80 about 0.502. A shorter string makes Substring throw.
            byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            byte a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);

            float af = a / 255.0f;
            float rf = r / 255.0f;
            float gf = g / 255.0f;
            float bf = b / 255.0f;
            return new Color(rf, gf, bf, af);
        }
    }
}
