/*
 * What the cannon and the crashes put into play: bullets, the timed-boost tools that fall from
 * crashed bricks, the picked-up coins and gems, and the hit and explosion effects.
 */
using System.Collections;
using CNBData;
using CNBView;
using DG.Tweening;
using UnityEngine;

namespace BelmeRix
{
    /// <summary>
    /// Fires bullets from the cannon while a finger is down in play, faster with the cannon's fire
    /// speed bonus and the fire speed boost.
    /// </summary>
    public class CNBBulletLauncher : MonoSingleton<CNBBulletLauncher>
    {
        private const float BaseFireInterval = 0.12f;
        /// <summary>Bullets leave the cannon this far above its centre.</summary>
        private const float MuzzleHeight = 80f;
        private Coroutine fireCoroutine;

        void Awake()
        {
            MonoSingleton<CNBBulletLauncher>.instance = this;
            gameObject.AddComponent<FingerDownDetector>().MessageTarget = gameObject;
            gameObject.AddComponent<FingerUpDetector>().MessageTarget = gameObject;
        }

        public void OnFingerDown(FingerDownEvent downEvent)
        {
            if (MonoSingleton<CNBGameController>.Instance.CurGameStatus == CNBGameStatus.Gaming)
            {
                MonoSingleton<CNBGunCarriage>.Instance.StartFire(true);
            }
        }

        public void OnFingerUp(FingerUpEvent upEvent)
        {
            MonoSingleton<CNBGunCarriage>.Instance.StopFire();
        }

        public void StartFire(bool loop)
        {
            StopFire();
            fireCoroutine = StartCoroutine(Fire(loop));
        }

        public void StopFire()
        {
            if (fireCoroutine != null)
            {
                StopCoroutine(fireCoroutine);
                fireCoroutine = null;
            }
        }

        private IEnumerator Fire(bool loop)
        {
            do
            {
                var gun = MonoSingleton<CNBGunCarriage>.Instance.transform.localPosition;
                var bullet = TrashMan.spawn(CNBGameViewConst.Bullet, new Vector3(gun.x, gun.y + MuzzleHeight));
                bullet.transform.SetParent(transform, false);
                bullet.GetComponent<CNBBullet>().Launch();
                var fireSpeed = 1f + CNBSkinManager.Instance.CannonConditionDic[CNBDataMananger.Instance.CurrentCannonIDIndex].FireSpeed * 0.01f;
                yield return new WaitForSeconds(BaseFireInterval / fireSpeed /
                    MonoSingleton<CNBTimeLimitAdditionFunctionManager>.Instance.AdditionFunctionValue(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType.FireSpeed));
            } while (loop && MonoSingleton<CNBGameController>.Instance.CurGameStatus == CNBGameStatus.Gaming);
            fireCoroutine = null;
        }
    }

    /// <summary>A bullet flies up until it hits a brick or leaves the top of the screen.</summary>
    public class CNBBullet : CNBGameBaseObject
    {
        /// <summary>World units per second.</summary>
        private const float Speed = 20f;

        void Awake()
        {
            GameObjectType = CNBGameObjectType.Bullet;
        }

        public void Launch()
        {
            GetComponent<Rigidbody2D>().gravityScale = 0;
            GetComponent<Rigidbody2D>().velocity = Vector2.up * Speed;
        }

        void Update()
        {
            if (transform.localPosition.y > CNBGameDataSetting.ScreenBorderSize.y / 2 + 100)
            {
                TrashMan.despawn(gameObject);
            }
        }

        void OnCollisionEnter2D(Collision2D other)
        {
            var baseObject = other.gameObject.GetComponent<CNBGameBaseObject>();
            if (baseObject != null && baseObject.GameObjectType == CNBGameObjectType.Brick)
            {
                TrashMan.despawn(gameObject);
            }
        }
    }

    /// <summary>
    /// Drops a timed-boost tool from every few crashed bricks, at a count drawn anew for each
    /// level and after each drop.
    /// </summary>
    public class CNBGameToolsLauncher : MonoSingleton<CNBGameToolsLauncher>
    {
        private int crashesToTool;
        private int crashes;

        void Awake()
        {
            MonoSingleton<CNBGameToolsLauncher>.instance = this;
        }

        public void InitRandomNum()
        {
            crashes = 0;
            crashesToTool = Random.Range(8, 15);
        }

        /// <summary>Counts a crash; true when it dropped a tool instead of coins.</summary>
        public bool LaunchFromNormalBrick(Vector3 position)
        {
            if (crashesToTool <= 0)
            {
                InitRandomNum();
            }
            if (++crashes < crashesToTool)
            {
                return false;
            }
            Launch(position, 0);
            InitRandomNum();
            return true;
        }

        /// <summary>Type 0 picks a random boost; 1 to 4 are the boosts in their listed order.</summary>
        public void Launch(Vector3 position, int type)
        {
            var boost = (CNBTimeLimitAdditionFunctionManager.DoubleFunctionType)(type > 0 ? type - 1 : Random.Range(0, 4));
            var tool = TrashMan.spawn(CNBGameViewConst.GameTool, position);
            tool.transform.SetParent(transform, false);
            tool.GetComponent<CNBGameTool>().Launch(boost);
        }
    }

    /// <summary>A falling boost; the cannon catching it starts the boost for BoostSeconds.</summary>
    public class CNBGameTool : CNBGameBaseObject
    {
        public const long BoostSeconds = 10;
        private CNBTimeLimitAdditionFunctionManager.DoubleFunctionType boost;

        void Awake()
        {
            GameObjectType = CNBGameObjectType.Tool;
        }

        public void Launch(CNBTimeLimitAdditionFunctionManager.DoubleFunctionType type)
        {
            boost = type;
            GetComponentInChildren<UnityEngine.UI.Image>().sprite = CNBUtil.CNBSpriteLoadHelper.LoadSprite("Game", "cnb_tool_" + type.ToString().ToLower());
            GetComponent<Rigidbody2D>().velocity = Vector2.up * 3f;
        }

        void OnCollisionEnter2D(Collision2D other)
        {
            var baseObject = other.gameObject.GetComponent<CNBGameBaseObject>();
            if (baseObject == null)
            {
                return;
            }
            if (baseObject.GameObjectType == CNBGameObjectType.GunCarriage)
            {
                MonoSingleton<CNBTimeLimitAdditionFunctionManager>.Instance.StartAdditionFunction(boost, BoostSeconds);
                TrashMan.despawn(gameObject);
            }
            else if (baseObject.GameObjectType == CNBGameObjectType.Border && ((DALTALINBorder)baseObject).BorderType == DALTALINBorderType.Bottom)
            {
                TrashMan.despawn(gameObject);
            }
        }
    }

    /// <summary>
    /// A dropped coin or gem: it pops to one side, flies to the coin icon and is added to the
    /// wallet and to the level's totals.
    /// </summary>
    public class CNBGameCoinCollection : MonoBehaviour
    {
        public void Launch(CNBGameCoinCollectionLauncher.DropType type, int value, int isLeft)
        {
            var side = isLeft == 1 ? -1f : 1f;
            var pop = transform.localPosition + new Vector3(side * Random.Range(60f, 160f), Random.Range(60f, 140f));
            DOTween.Sequence()
                .Append(transform.DOLocalMove(pop, 0.3f).SetEase(Ease.OutQuart))
                .Append(transform.DOMove(MonoSingleton<CNBGameCoinCollectionLauncher>.Instance.GetCoinIcon().transform.position, 0.6f).SetEase(Ease.InQuart))
                .OnComplete(() =>
                {
                    var controller = MonoSingleton<CNBGameController>.Instance;
                    if (type == CNBGameCoinCollectionLauncher.DropType.Coin)
                    {
                        CNBDataMananger.Instance.Coin += value;
                        controller.CurCoin += value;
                    }
                    else
                    {
                        CNBDataMananger.Instance.Diamond += value;
                        controller.CurDiamond += value;
                    }
                    TrashMan.despawn(gameObject);
                });
        }
    }

    /// <summary>The explosion of the destroyed plane.</summary>
    public class CNBEffectLauncher : MonoSingleton<CNBEffectLauncher>
    {
        public void LaunchPlaneBoomEffect(Vector3 worldPosition)
        {
            var effect = TrashMan.spawn(CNBGameViewConst.PlaneBombEffect, worldPosition);
            effect.transform.SetParent(transform, true);
            effect.GetComponent<ParticleSystem>().Play();
            TrashMan.despawnAfterDelay(effect, 2);
        }
    }

    /// <summary>Sparks where a bullet hits a brick, pointing from the bullet to the brick, in the brick's colour.</summary>
    public class CNBBulletHitBrickEffectLauncher : MonoSingleton<CNBBulletHitBrickEffectLauncher>
    {
        public void LaunchBulletHitBrickEffect(Vector2 from, Vector2 to, CNBRoot.CNBBrickBase.CNBBrickSize size, Color color)
        {
            var effect = TrashMan.spawn(CNBGameViewConst.BulletHitBrickEffect, from);
            effect.transform.SetParent(transform, false);
            var direction = to - from;
            effect.transform.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg);
            effect.transform.localScale = Vector3.one * (1f + 0.25f * (int)size);
            var particle = effect.GetComponent<ParticleSystem>();
            particle.startColor = color;
            particle.Play();
            TrashMan.despawnAfterDelay(effect, 0.5f);
        }
    }
}
