/*
 * Shows a colour splash for a hit brick, then sinks it, fades it and returns it to the pool. Awake
 * indexes child objects by name. Launch picks a sprite variant for the current map skin, random
 * rotations and one colour shared by BG and Point. It then builds one DOTween sequence. The
 * sequence scales the splash in by brick size, lets it drift, fades it, and finally despawns and
 * resets it for reuse.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using BelmeRix;
using UnityEngine;
using UnityEngine.UI;
using Sequence = DG.Tweening.Sequence;

namespace BelmeRix
{
  public  class DALTALINWaterColor:MonoBehaviour
    {
        private Dictionary<string, GameObject> _allobjects;
        private Vector3 baseDirection=new Vector3(0,0,1);
        /// <summary>
        /// Four colours, each at 0.8 alpha; BG and Point always get the same one.
        /// </summary>
        private Color[] colors=new Color[]{new Color(233/255f,67/255f,137/255f,0.8f),new Color(73/255f,137/255f,236/255f,0.8f),new Color(1f,210/255f,79/255f,0.8f),new Color(1f,143/255f,81/255f,0.8f)};
      void Awake()
        {
            _allobjects = GameUIUtils.CollectAllGameObjects(gameObject);
            
        }
      public void Launch(CNBRoot.CNBBrickBase.CNBBrickSize size)
        {
            // The integer range gives 1 to 3. The value becomes the sprite suffix, for example
            // "<map name>_2".
            var idx=UnityEngine.Random.Range(1,4);
       
            _allobjects["BG"].GetComponent<Image>().sprite = AssetUtils.GetSprite("GameBG/Level17Sprites/" + Singleton<CNBView.CNBSkinManager>.Instance.MapConditionDic[Singleton<CNBData.CNBDataMananger>.Instance.CurrentMapSkinID].Name + "_" + idx);
            // Rotate adds to the current rotation, so a pooled instance turns on from wherever its
            // last launch left it.
            _allobjects["BG"].transform.Rotate(baseDirection*UnityEngine.Random.RandomRange(0,360));
            _allobjects["Point"].transform.Rotate(baseDirection * UnityEngine.Random.RandomRange(0, 360));
            idx = UnityEngine.Random.Range(0, 4);
            _allobjects["BG"].GetComponent<Image>().color = colors[idx];
            _allobjects["Point"].GetComponent<Image>().color = colors[idx];
          Sequence sequence=  DOTween.Sequence();
          // From() makes each scale tween start at the given value and grow to the localScale set
          // just before. For S it grows 0.25 → 0.5 over 0.5 s, and for L 0.5 → 1.
          switch (size)
          {
              case CNBRoot.CNBBrickBase.CNBBrickSize.S:
                  transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                  sequence.Append(transform.DOScale(0.25f, 0.5f ).From().SetEase(Ease.OutCirc));
                  break;
              case CNBRoot.CNBBrickBase.CNBBrickSize.M:
                  transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
                  sequence.Append(transform.DOScale(0.4f, 0.5f).From().SetEase(Ease.OutCirc));
                  break;
              case CNBRoot.CNBBrickBase.CNBBrickSize.L:
                  transform.localScale = new Vector3(1f, 1f, 1f);
                  sequence.Append(transform.DOScale(0.5f, 0.5f ).From().SetEase(Ease.OutCirc));
                  break;
              case CNBRoot.CNBBrickBase.CNBBrickSize.XL:
                  transform.localScale = new Vector3(1.25f, 1.25f, 1.25f);
                  sequence.Append(transform.DOScale(0.6f, 0.5f ).From().SetEase(Ease.OutCirc));
                  break;
          }
          // From 0.5 s to 4.5 s the whole splash sinks 5 world units while Point slides to local y
          // -20.
          sequence.Insert(0.5f, transform.DOMoveY(transform.position.y - 5, 4));
          sequence.Insert(0.5f, _allobjects["Point"].transform.DOLocalMoveY(-20, 4));
          // The fades run from 3.5 s to 4.5 s, so both images reach zero alpha as the drift ends.
          sequence.Insert(3.5f,_allobjects["BG"].GetComponent<Image>().DOFade(0, 1f));
          sequence.Insert(3.5f,_allobjects["Point"].GetComponent<Image>().DOFade(0, 1f));
          // The callback runs after the longest tween, at 4.5 s. Zero-duration tweens restore full
          // alpha and Point's local y of 20, so the pooled object looks right on its next Launch.
          sequence.AppendCallback((() =>
          {
              TrashMan.despawn(gameObject);
              _allobjects["BG"].GetComponent<Image>().DOFade(1, 0);
              _allobjects["Point"].GetComponent<Image>().DOFade(1, 0);
              _allobjects["Point"].transform.DOLocalMoveY(20, 0);
          }));
        } 
    }
}
