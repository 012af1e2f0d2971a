/*
 * Puts the smoke object at the given local position when Launch is called.
 */
using DG.Tweening;
using BelmeRix;
using UnityEngine;
using UnityEngine.UI;
using Sequence = DG.Tweening.Sequence;

namespace BelmeRix
{
    public class DALTALINSmoke : MonoBehaviour
    {
        public void Launch(Vector2 pos)
        {
          
            transform.localPosition = pos;
        }
    }
}
