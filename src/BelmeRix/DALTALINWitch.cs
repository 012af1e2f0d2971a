/*
 * Bobs the witch up and down around its start height in unscaled time. Launch places it and starts
 * LoopAni by name for OnDestroy. Every 3 seconds it eases toward nativePos.y − diffY, then flips
 * diffY's sign. Starting from 396, the targets alternate between 366 and 426.
 */
using System.Collections;
using DG.Tweening;
using BelmeRix;
using UnityEngine;
using UnityEngine.UI;

namespace BelmeRix
{
    public class DALTALINWitch : MonoBehaviour
    {
        private Transform _transform;
     
        private Vector2 nativePos = new Vector2(-156,396);
        private int diffY = 30;
        public void Launch()
        {
            _transform = transform;
            _transform.localPosition = nativePos;
            StartCoroutine("LoopAni");
        }

        IEnumerator LoopAni()
        {
            while (true)
            {
                _transform.DOLocalMoveY(nativePos.y - diffY, 3f).SetUpdate(true).SetEase(Ease.InOutCubic).SetAutoKill(); 
                yield return new UnityEngine.WaitForSecondsRealtime(3f);
                diffY = -diffY;
            }
            
        }
        private void OnDestroy()
        {
            StopCoroutine("LoopAni");
        }
    }
}
