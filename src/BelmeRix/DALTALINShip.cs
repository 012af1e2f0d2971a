/*
 * Sends the ship across the screen again and again, using unscaled time so it keeps moving while
 * timeScale is zero. Launch places it and starts LoopAni by name, so OnDestroy can stop it by the
 * same name. Each cycle picks a height and a side, then waits 0 to 10 seconds. It mirrors the
 * ship, jumps it to x = ±850 and tweens it to the opposite x over 50 to 60 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace BelmeRix
{
    public class DALTALINShip : MonoBehaviour
    {
        private Transform _transform;
     
        private Vector2 nativePos = new Vector2(850, -100);
        private bool isLeft;
        private float posX = 850f;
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
                nativePos.y = Random.Range(10, -210);
                isLeft = Random.Range(0, 2) == 0;
                // When isLeft is true the ship starts at +850 and travels to -850. The other case
                // runs the opposite way.
                nativePos.x = isLeft ? posX : -posX;
                yield return new UnityEngine.WaitForSecondsRealtime(Random.Range(0f, 10f));
                // A zero-duration rotation turns the ship 180° about Y when it heads right, which
                // mirrors the sprite.
                _transform.DOLocalRotate(isLeft?Vector3.zero:Vector3.up*180,0);
                _transform.localPosition = nativePos;
                var time = Random.Range(50f, 60f);
                _transform.DOLocalMoveX(-nativePos.x,time).SetUpdate(true); 
                // Waiting out the full tween time keeps the next cycle from starting mid-crossing.
                yield return new UnityEngine.WaitForSecondsRealtime(time);
             
            }
            
        }
        private void OnDestroy()
        {
            StopCoroutine("LoopAni");
        }
    }
}
