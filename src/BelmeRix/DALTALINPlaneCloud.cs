/*
 * Spawns cloud images above the top edge on a loop and lets each one fall past the bottom edge.
 * Start calls Launch, which reads the border size and restarts the single spawner coroutine. Each
 * pass waits a random delay, takes an image object from the TrashMan pool and gives it a random
 * sprite. It then tweens the image down over 9 seconds and returns it to the pool. OnDestroy stops
 * the spawner.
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
    public class DALTALINPlaneCloud : CNBBGAnimationBase
    {
        [SerializeField] private Sprite[] cloudImgs;
        private float _time;
        private UnityEngine.Coroutine coroutine;
        private Vector2 screenSize;
        private void Start()
        {
            Launch();
        }

        public override void Launch()
        {
            _time = 1f;
            screenSize = CNBGameDataSetting.ScreenBorderSize;
            
            // Stopping the old coroutine first keeps one spawner running even if Launch is called
            // again.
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
                // With _time at 1, each wait lasts between about 0.67 and 1 second.
                yield return new UnityEngine.WaitForSeconds(Random.Range(_time * 2 / 3, _time));
                // x is anywhere across the screen width, and y is 200 units above the top edge, so
                // the cloud enters from off-screen.
                var cloud = TrashMan.spawn(CNBGameViewConst.PlaneStar, new Vector2(Random.Range(-screenSize.x/2,screenSize.x/2),screenSize.y/2+200f));
                cloud.transform.SetParent(transform,false);
                var image=cloud.GetComponent<Image>();
                // The integer Random.Range excludes its upper bound, so only indices 0 to 2 are
                // drawn and cloudImgs needs at least three sprites.
                image.sprite = cloudImgs[Random.Range(0, 3)];
                image.SetNativeSize();
                cloud.GetComponent<RectTransform>().DOLocalMoveY(-screenSize.y/2-200f, 9f).SetEase(Ease.Linear).OnComplete(()=> { TrashMan.despawn(cloud);});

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
