/*
 * Counts down the timed boosts picked up in play: double coins, fire speed, magnet and shield.
 * A boost doubles its value while it runs; start and finish are announced to listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CNBData
{
    public class CNBTimeLimitAdditionFunctionManager : MonoSingleton<CNBTimeLimitAdditionFunctionManager>
    {
        public enum DoubleFunctionType
        {
            Coins,
            FireSpeed,
            MagnetForce,
            Shield,
        }

        /// <summary>The boost and its length in seconds.</summary>
        public event Action<DoubleFunctionType, long> OnAdditionFunctionStart;
        public event Action<DoubleFunctionType> OnAdditionFunctionFinish;

        private readonly Dictionary<DoubleFunctionType, float> remainSeconds = new Dictionary<DoubleFunctionType, float>();

        /// <summary>2 while the boost runs, 1 otherwise.</summary>
        public float AdditionFunctionValue(DoubleFunctionType type)
        {
            return remainSeconds.ContainsKey(type) ? 2f : 1f;
        }

        /// <summary>Whole seconds left, rounded up; 0 when the boost does not run.</summary>
        public long AdditionFunctionRemainSeconds(DoubleFunctionType type)
        {
            float seconds;
            return remainSeconds.TryGetValue(type, out seconds) ? (long)Mathf.Ceil(seconds) : 0;
        }

        /// <summary>Starts the boost, or restarts its countdown when it already runs.</summary>
        public void StartAdditionFunction(DoubleFunctionType type, long seconds)
        {
            remainSeconds[type] = seconds;
            if (OnAdditionFunctionStart != null)
            {
                OnAdditionFunctionStart(type, seconds);
            }
        }

        /// <summary>Ends every running boost at once.</summary>
        public void ClearAllAdditionFunctionCountDown()
        {
            var running = remainSeconds.Keys.ToList();
            remainSeconds.Clear();
            running.ForEach(Finish);
        }

        private void Finish(DoubleFunctionType type)
        {
            if (OnAdditionFunctionFinish != null)
            {
                OnAdditionFunctionFinish(type);
            }
        }

        void Update()
        {
            foreach (var type in remainSeconds.Keys.ToList())
            {
                if (!remainSeconds.ContainsKey(type)) continue;
                remainSeconds[type] -= Time.deltaTime;
                if (remainSeconds[type] <= 0)
                {
                    remainSeconds.Remove(type);
                    Finish(type);
                }
            }
        }
    }
}
