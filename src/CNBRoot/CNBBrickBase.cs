/*
 * Base of every numbered brick: its launch data, its number, why it was destroyed and the score
 * each hit gives. A hit that ends the brick hands it to the brick launcher's crash handling.
 */
using BelmeRix;
using UnityEngine;

namespace CNBRoot
{
    public abstract class CNBBrickBase : CNBGameBaseObject
    {
        public enum CNBBrickSize
        {
            S,
            M,
            L,
            XL,
        }

        public enum CNBBrickType
        {
            Ball,
            Slide,
            Diamond,
        }

        public enum CNBBrickDestroyType
        {
            None,
            Bullet,
            HitGun,
            Outside,
        }

        public class CNBBrickBaseInfo
        {
            public CNBBrickType BrickType;
            public float InitialNumber;
            /// <summary>How many times the brick still splits; also its size index.</summary>
            public int SplitCount;
            public int BrickSizeNum;
            public CNBBrickSize BrickSize;
        }

        /// <summary>Number left on the brick, and the number it was launched with.</summary>
        [HideInInspector] public float _curNumber;
        [HideInInspector] public float _oldNumber;
        [HideInInspector] public int LeftSplitCount;
        [HideInInspector] public CNBBrickBaseInfo CurBrickInfo;
        [HideInInspector] public CNBBrickDestroyType destroyType;

        protected abstract bool CheckSplit();
        public abstract void Launch(CNBBrickBaseInfo info, Vector2 initialSpeed, bool outLaunch = false);
        public abstract void Split();
        public abstract void ChangeNumberColor(Color changeColor, bool needChangeImmediately = true);

        /// <summary>
        /// One point for each bullet hit. Called after CheckSplit, so a brick that the hit sent
        /// back to the pool is passed on as crashed, at its place under the launcher.
        /// </summary>
        protected void AddScore()
        {
            MonoSingleton<CNBGameController>.Instance.AddScore(1);
            if (!gameObject.activeSelf)
            {
                MonoSingleton<CNBBrickLauncher>.Instance.AfterBigBricksCrash(this, transform.localPosition);
            }
        }
    }
}
