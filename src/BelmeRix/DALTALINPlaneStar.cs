/*
 * Spawns bursts of falling star images on a loop. Launch reads the border size and restarts the
 * one spawner coroutine. Each burst waits 1.33 to 2 seconds and picks one random column. It then
 * drops stars around that column one at a time with short gaps. Each star falls for animTime
 * seconds, and a tween callback returns it to the TrashMan pool.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BelmeRix;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace BelmeRix
{
    public class DALTALINPlaneStar : CNBBGAnimationBase
    {
        [SerializeField] private Sprite[] starImgs;
        private float _time;
        private UnityEngine.Coroutine coroutine;
        private Vector2 screenSize;
        /// <summary>
        /// Fall time in seconds for each star; a larger value makes the stars fall more slowly.
        /// </summary>
        public float animTime = 10f;
        private void Start()
        {
            Launch();
        }

        public override void Launch()
        {
            _time = 2f;
            screenSize = CNBGameDataSetting.ScreenBorderSize;
            
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                coroutine = null;
            }
            coroutine = StartCoroutine( LaunchFromTop());
        }

        IEnumerator LaunchFromTop() 
        {
            while (true)
            {
                yield return new UnityEngine.WaitForSeconds(Random.Range(_time * 2 / 3, _time));
                float x = Random.Range(-screenSize.x / 2, screenSize.x / 2);
                // The bound is drawn again on every check. The first five passes always continue,
                // so a burst holds 5 to 9 stars.
                for (int i = 0; i < Random.Range(5,10); i++)
                {
                    // The integer range puts each star between 150 units left and 149 units right
                    // of the burst column, 10 units above the top edge.
                    var star = TrashMan.spawn(CNBGameViewConst.PlaneStar, new Vector2(x+Random.Range(-150,150),screenSize.y / 2 + 10f));
                    star.transform.SetParent(transform,false);
                    var image=star.GetComponent<Image>();
                    image.sprite = starImgs[Random.Range(0, 3)];
                    image.SetNativeSize();
                    star.GetComponent<RectTransform>().DOLocalMoveY(-screenSize.y / 2 - 200f, animTime).SetEase(Ease.Linear).OnComplete(() => { TrashMan.despawn(star); });
                    // With _time at 2, stars in one burst are spaced about 0.067 to 0.1 seconds
                    // apart.
                    yield return new UnityEngine.WaitForSeconds(Random.Range(_time / 30, _time / 20));
                }
            }
        }

        private void OnDestroy()
        {
            if (coroutine != null)
            {
                StopCoroutine(coroutine);
                coroutine = null;
            }
        }
    }
}
