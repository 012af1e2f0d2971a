/*
 * Window helpers: the base of a panel that plays its hide animation, the two window layers the
 * views open on, and the queue of windows the main view opens once it is back in front.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CNBWindow
{
    /// <summary>
    /// A panel with an optional "Mask" child behind its content. Dismiss scales the panel away,
    /// calls AfterDismissAnim, then fades the mask and calls AfterMaskHideAnim.
    /// </summary>
    public class CNBWindowBase : MonoBehaviour
    {
        private const float AnimTime = 0.2f;

        public Action AfterDismissAnim;
        public event Action AfterMaskHideAnim;

        public void Dismiss()
        {
            var masks = GameUIUtils.CollectAllGameObjects(gameObject);
            var mask = masks.ContainsKey("Mask") ? masks["Mask"].GetComponent<Image>() : null;
            var sequence = DOTween.Sequence()
                .Append(transform.DOScale(0f, AnimTime).SetEase(Ease.InBack))
                .AppendCallback(() =>
                {
                    if (AfterDismissAnim != null)
                    {
                        AfterDismissAnim();
                    }
                })
                .AppendInterval(AnimTime);
            if (mask != null)
            {
                sequence.Join(mask.DOFade(0f, AnimTime));
            }
            sequence.AppendCallback(() =>
            {
                if (AfterMaskHideAnim != null)
                {
                    AfterMaskHideAnim();
                }
            }).SetUpdate(true);
        }
    }

    /// <summary>Views that open above the game's normal views.</summary>
    public class CNBTopWindow : Singleton<CNBTopWindow>
    {
        public const int Layer = 5;

        public GameObject ShowView(string path)
        {
            return WindowManager.ShowView(path, Layer);
        }

        public void CloseView(string path)
        {
            WindowManager.CloseView(path);
        }
    }

    public class CNBNormalWindow : Singleton<CNBNormalWindow>
    {
        public GameObject ShowView(string path)
        {
            return WindowManager.ShowView(path);
        }

        public void CloseView(string path)
        {
            WindowManager.CloseView(path);
        }
    }

    /// <summary>Windows waiting for the main view, opened in the order they were queued.</summary>
    public class CNBMainViewWindowQueue : MonoSingleton<CNBMainViewWindowQueue>
    {
        private readonly Queue<Action> openers = new Queue<Action>();

        public void Enqueue(Action open)
        {
            openers.Enqueue(open);
        }

        public void OpenViewInQueue()
        {
            while (openers.Count > 0)
            {
                openers.Dequeue()();
            }
        }
    }
}
