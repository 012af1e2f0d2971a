/*
 * The cannon's model for one skin: body and wheel images ("Body", "WheelL", "WheelR"), the
 * "Shield" child and the collider bricks hit. A brick that reaches it destroys the cannon unless
 * it is shielded, since the shield's layer lets bricks pass.
 */
using System;
using System.Collections.Generic;
using BelmeRix;
using CNBData;
using CNBRoot;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CNBGameGunCarriage
{
    public class CNBGunCarriageModel : CNBGameBaseObject
    {
        private const float WheelRadius = 30f;
        private const float InvincibleSeconds = 2f;
        private Dictionary<string, GameObject> _allObjects;
        private readonly List<CNBGameBaseObject> hitBricks = new List<CNBGameBaseObject>();

        void Awake()
        {
            GameObjectType = CNBGameObjectType.GunCarriage;
            _allObjects = GameUIUtils.CollectAllGameObjects(gameObject);
        }

        public void ChangeSkin()
        {
            var skin = CNBDataMananger.Instance.CurrentCannonSkinID;
            _allObjects["Body"].GetComponent<Image>().sprite = CNBUtil.CNBSpriteLoadHelper.LoadSprite("Game", "cnb_cannon_" + skin + "_body");
            foreach (var wheel in new[] { "WheelL", "WheelR" })
            {
                _allObjects[wheel].GetComponent<Image>().sprite = CNBUtil.CNBSpriteLoadHelper.LoadSprite("Game", "cnb_cannon_" + skin + "_wheel");
            }
        }

        public void ChangeGunCarriageColor(Color color, bool needChangeImmediately)
        {
            foreach (var image in new[] { "Body", "WheelL", "WheelR" })
            {
                var graphic = _allObjects[image].GetComponent<Image>();
                graphic.DOKill();
                if (needChangeImmediately)
                {
                    graphic.color = color;
                }
                else
                {
                    graphic.DOColor(color, 0.3f);
                }
            }
        }

        /// <summary>Rolls the wheels by the distance moved, as if they turned on the ground.</summary>
        public void DragMove(float distance, bool needSmooth)
        {
            var degrees = -distance / WheelRadius * Mathf.Rad2Deg;
            foreach (var wheel in new[] { "WheelL", "WheelR" })
            {
                var wheelTransform = _allObjects[wheel].transform;
                if (needSmooth)
                {
                    wheelTransform.DOLocalRotate(wheelTransform.localEulerAngles + new Vector3(0, 0, degrees), 0.1f, RotateMode.FastBeyond360);
                }
                else
                {
                    wheelTransform.Rotate(new Vector3(0, 0, degrees));
                }
            }
        }

        public void ResetWheelRotation()
        {
            _allObjects["WheelL"].transform.localRotation = Quaternion.identity;
            _allObjects["WheelR"].transform.localRotation = Quaternion.identity;
        }

        public void ShowShield(bool show)
        {
            _allObjects["Shield"].SetActive(show);
        }

        /// <summary>Blinks on the shielded layer for InvincibleSeconds, then calls done.</summary>
        public void Invincible(Action done)
        {
            MonoSingleton<CNBGunCarriage>.Instance.ChangeLayer(CNBGameController.CNBGunCarriageInvincibleLayer);
            var body = _allObjects["Body"].GetComponent<Image>();
            body.DOFade(0.3f, 0.25f).SetLoops((int)(InvincibleSeconds / 0.25f), LoopType.Yoyo).OnComplete(() => done());
        }

        public void StartFire(bool loop)
        {
            MonoSingleton<CNBBulletLauncher>.Instance.StartFire(loop);
        }

        public void StopFire()
        {
            MonoSingleton<CNBBulletLauncher>.Instance.StopFire();
        }

        void OnCollisionEnter2D(Collision2D other)
        {
            var baseObject = other.gameObject.GetComponent<CNBGameBaseObject>();
            if (baseObject != null && baseObject.GameObjectType == CNBGameObjectType.Brick)
            {
                hitBricks.Add(baseObject);
            }
        }

        /// <summary>
        /// Runs after both sides of this frame's collisions: a brick that the hit sent back to the
        /// pool counts as crashed on the cannon, and the cannon is destroyed.
        /// </summary>
        void LateUpdate()
        {
            if (hitBricks.Count == 0)
            {
                return;
            }
            foreach (var hit in hitBricks)
            {
                var brick = hit as CNBBrickBase;
                if (brick != null && brick.destroyType == CNBBrickBase.CNBBrickDestroyType.HitGun && !brick.gameObject.activeSelf)
                {
                    MonoSingleton<CNBBrickLauncher>.Instance.AfterBigBricksCrash(brick, brick.transform.localPosition);
                }
            }
            hitBricks.Clear();
            if (!MonoSingleton<CNBGunCarriage>.Instance.isDead)
            {
                MonoSingleton<CNBGunCarriage>.Instance.Show(false);
            }
        }
    }
}
