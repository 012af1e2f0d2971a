/*
 * Helpers of the game's views: atlas sprites, real-time delays and the coin or diamond burst
 * that flies to a wallet icon.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CNBUtil
{
    public enum AnimationType
    {
        coin,
        diamond,
    }

    public static class CNBSpriteLoadHelper
    {
        /// <summary>The sprite name inside the atlas folder, loaded from Resources "Atlas/".</summary>
        public static Sprite LoadSprite(string atlas, string spriteName)
        {
            return Resources.Load<Sprite>("Atlas/" + atlas + "/" + spriteName);
        }
    }

    public static class CNBCoroutineUtil
    {
        /// <summary>Waits in real time, so a paused game does not hold the action back.</summary>
        public static IEnumerator DelayAction(float seconds, Action action)
        {
            yield return new WaitForSecondsRealtime(seconds);
            action();
        }
    }

    public static class CNBCoinAnimationUtil
    {
        private const int BlastCount = 8;

        /// <summary>
        /// Bursts BlastCount icons out of the container, flies them to the target on unscaled time
        /// and calls done once the last one arrives.
        /// </summary>
        public static void BlastParticleEffect(Transform container, Transform target, Action done, AnimationType type)
        {
            var sprite = CNBSpriteLoadHelper.LoadSprite("MainView", type == AnimationType.coin ? "coins_main_icon" : "cnb_diamonds_main_icon");
            var arrived = 0;
            for (var i = 0; i < BlastCount; i++)
            {
                var item = new GameObject(type.ToString(), typeof(RectTransform), typeof(Image));
                item.GetComponent<Image>().sprite = sprite;
                item.transform.SetParent(container, false);
                var angle = i * Mathf.PI * 2 / BlastCount;
                DOTween.Sequence()
                    .Append(item.transform.DOLocalMove(new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * 120f, 0.3f).SetEase(Ease.OutQuart))
                    .Append(item.transform.DOMove(target.position, 0.5f).SetEase(Ease.InQuart))
                    .SetUpdate(true)
                    .OnComplete(() =>
                    {
                        UnityEngine.Object.Destroy(item);
                        if (++arrived == BlastCount && done != null)
                        {
                            done();
                        }
                    });
            }
        }
    }
}
