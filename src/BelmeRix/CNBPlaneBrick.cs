/*
 * Drives a pooled, circular number brick in plane mode. Launch fills its data, sizes its body and
 * collider and sets its velocity. Each bullet collision lowers the number, updates the text and
 * colour, and checks whether the number is below 1, in which case the brick returns to the pool.
 * Hitting the cannon sets the number to zero, and touching the bottom border removes the brick as
 * outside. Subclasses change the behaviour by replacing the delegates after base Awake and by
 * setting canChangeBrickColor, canShowBrickText, canAttack and defenseParam.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CNBUtil;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.UI;

namespace BelmeRix
{

    /// <summary>
    /// 描述 3飞机砖头
    /// </summary>
    public class CNBPlaneBrick : CNBRoot.CNBBrickBase
    {
        public enum CNBPlaneBrickType
        {
            Normal,
            Golden,
            Tool,
            SateliteAround,
            Ice,
            Snow,
            Defense,
            Unknown,
            Split,
            Stone
        }

        public  class CNBPlaneBrickInfo: CNBBrickBaseInfo
        {
            public CNBPlaneBrickType PlaneBrickType;
        }
        
        /// <summary>
        /// Child objects looked up by name; Awake needs entries for BaseImage, ShadowImage, Number
        /// and SubBrick.
        /// </summary>
        public Dictionary<string, GameObject> _allObjects;

        protected Rigidbody2D _rb;

        protected CircleCollider2D _collider;

        protected Image _baseImg;
        protected Image _shadowImg;
        protected Text _numberText;
        protected GameObject SubBrick;

        [HideInInspector]
        public bool HasCheckGuide = false;
        /// <summary>
        /// True when local y dropped since the previous frame.
        /// </summary>
        [HideInInspector] public bool IsFallingDown = false;

        /// <summary>
        /// Spin forced onto the rigidbody every frame; it is zero while an outside launch is
        /// settling.
        /// </summary>
        protected float _curAngularVelocity;

        protected Vector2 screenSize;
        
        /// <summary>
        /// Read on hits: whether to change colour, whether to update the text, and whether bullets
        /// and the cannon can lower the number.
        /// </summary>
        protected bool canChangeBrickColor = true;
        protected bool canShowBrickText = true;
        protected bool canAttack = true;
        /// <summary>
        /// Bullet damage is divided by this value; 1 means full damage.
        /// </summary>
        protected float defenseParam = 1f;
        #region Unity回调

        protected delegate void DoRefreshBrickUI();
        protected DoRefreshBrickUI doRefreshBrickUI;
        /// <summary>
        /// 碰撞之后要做的事情
        /// </summary>
        protected delegate void DoAfterCollisionEnter();
        protected DoAfterCollisionEnter doAfterCollisionEnter;

        protected void Awake()
        {
            GameObjectType = CNBGameObjectType.Brick;
            gameObject.layer = CNBGameController.CNBBrickLayer;

            _allObjects = GameUIUtils.CollectAllGameObjects(this.gameObject);
            _baseImg = _allObjects["BaseImage"].GetComponent<Image>();
            _shadowImg = _allObjects["ShadowImage"].GetComponent<Image>();
            _numberText = _allObjects["Number"].GetComponent<Text>();
            SubBrick = _allObjects["SubBrick"];

            _rb = GetComponent<Rigidbody2D>();
            _collider = GetComponent<CircleCollider2D>();


            screenSize = CNBGameDataSetting.ScreenBorderSize;

            // Default UI refresh: sprite names come from the lowercase brick type. For example,
            // type Ball loads cnb_brick_ball_base and cnb_brick_ball_shadow_old, while other types
            // get no _old suffix.
            doRefreshBrickUI = delegate { ShowBrickScore(); _baseImg.sprite = CNBSpriteLoadHelper.LoadSprite("Game",
                   "cnb_brick_" + CurBrickInfo.BrickType.ToString().ToLower() + "_base");
                _shadowImg.sprite = CNBSpriteLoadHelper.LoadSprite("Game",
                    "cnb_brick_" + CurBrickInfo.BrickType.ToString().ToLower() + "_shadow"+ (CurBrickInfo.BrickType==CNBBrickType.Ball?"_old":string.Empty));
               RefreshBrickColor(false); ChangeNumberColor(CNBGameDataSetting.AfterBrickHitGunCarriageNormalColor); };

            // Empty defaults so the delegates can be invoked without null checks; subclasses
            // replace them.
            doAfterCollisionEnter = delegate { };
            doAfterSplit = delegate { };
        }

        void OnDestroy()
        {
        }

        void OnSnowBrickBoom()
        {
            
        }
        #endregion

        #region 功能函数

        protected override bool CheckSplit()
        {
            // Anything below 1 counts as broken, so a value of 0.4 ends the brick even though the
            // text would show 1.
            if (_curNumber < 1)
            {
                // Kills tweens that target SubBrick's transform before the object goes back to the pool.
                DOTween.Kill(this.SubBrick.transform);
                doAfterSplit();
                TrashMan.despawn(gameObject);
                if (CNBData.CNBDataMananger.Instance.VibrateStatu)
                {
                    TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Light); //震动轮训
                }
                return true;
            }
            return false;
        }

        public override void Launch(CNBBrickBaseInfo info, Vector2 initialSpeed, bool outLaunch=false)
        {
            // Random spin direction: Random.Range(0, 2) returns 0 or 1, which picks plus or minus.
            _curAngularVelocity = Random.Range(0, 2) == 0 ? CNBGameDataSetting.BrickAllLifeAngleVelocity : -CNBGameDataSetting.BrickAllLifeAngleVelocity;

            _curNumber = info.InitialNumber;
            _oldNumber = info.InitialNumber;
            LeftSplitCount = info.SplitCount;
            // info must be a CNBPlaneBrickInfo, otherwise the cast throws InvalidCastException.
            CurBrickInfo = (CNBPlaneBrickInfo) info;
            // The size enum value is the split count cast directly.
            CurBrickInfo.BrickSize = (CNBBrickSize) info.SplitCount;
            HasCheckGuide = false;

            // Resize and redraw for the new info; both steps read CurBrickInfo, so it must be set
            // first.
            RefreshBrickPhysicsInfo();
            RefreshBrickUI();

            if (outLaunch)
            {
                // Outside launches spend BrickInitialTranslationTime[LeftSplitCount] real seconds
                // on the initial layer without spin.
                StartCoroutine(OverLookGravityInTime(CNBGameDataSetting.BrickInitialTranslationTime[LeftSplitCount]));
            }

            // Velocity is set last; gravity is zero, so the brick keeps this speed until a
            // collision or a subclass changes it.
            _rb.velocity = initialSpeed;

        }

        void LateUpdate()
        {
        }
        
        private void RefreshBrickPhysicsInfo()
        {
            (transform as RectTransform).sizeDelta = Vector2.one * CurBrickInfo.BrickSizeNum;
            (SubBrick.transform as RectTransform).sizeDelta = Vector2.one * CurBrickInfo.BrickSizeNum * 1.25f;
            // Example: BrickSizeNum 100 gives a 100x100 brick, a 125x125 SubBrick, a collider
            // radius of 50 and, through RefreshBrickTextSize, font size 50.
            _collider.radius = (CurBrickInfo.BrickSizeNum / 2f);
            _rb.gravityScale = 0;
            gameObject.layer = CNBGameController.CNBBrickLayer;
        }

        public override void Split()
        {

        }

        public override void ChangeNumberColor(Color changeColor, bool needChangeImmediately = true)
        {
            if (needChangeImmediately)
            {
                // Running colour tweens are killed first, otherwise they would overwrite the
                // colour set here.
                DOTween.Kill(_numberText);
                _numberText.color = changeColor;
            }
            else
            {
                // StartCoroutine cannot run on an inactive object, so the twinkle is skipped when
                // the brick is inactive.
                if (gameObject.activeSelf)
                {
                    StartCoroutine(MonoSingleton<CNBGameController>.Instance.TargetColorTwinkle(_numberText, changeColor));
                }
            }
        }


        IEnumerator OverLookGravityInTime(float time)
        {
            // The launcher's BrickLaunchOutsideTrigger flag stays false for the whole wait and is
            // set back afterwards.
            MonoSingleton<CNBBrickLauncher>.Instance.BrickLaunchOutsideTrigger = false;

            _curAngularVelocity = 0;
            gameObject.layer = CNBGameController.CNBBrickInitialLayer;
            _rb.gravityScale = 0;

            // Waits in real time, so a paused or slowed time scale does not lengthen it.
            yield return new WaitForSecondsRealtime(time);

            MonoSingleton<CNBBrickLauncher>.Instance.BrickLaunchOutsideTrigger = true;

            gameObject.layer = CNBGameController.CNBBrickLayer;
            _curAngularVelocity = Random.Range(0, 2) == 0 ? CNBGameDataSetting.BrickAllLifeAngleVelocity : -CNBGameDataSetting.BrickAllLifeAngleVelocity;
        }

        private float _lastPositionY;
        void Update()
        {
            // Overrides any spin that physics gave the brick on collision.
            _rb.angularVelocity = _curAngularVelocity;

            var curPositionY = base.transform.localPosition.y;
            IsFallingDown = curPositionY < _lastPositionY;
            _lastPositionY = curPositionY;
        }

        protected void RefreshBrickUI()
        {
            // A reused brick drops its earlier SubBrick spin before the refresh may start another.
            DOTween.Kill(this.SubBrick.transform);
            doRefreshBrickUI();
        }
        #endregion

        protected void ShowBrickScore()
        {
            RefreshBrickTextSize();
            // Numbers of 1000 and up show in thousands with one decimal, so 2500 shows 2.5k.
            // Smaller values are truncated and shown as at least 1, so 37.8 shows 37 and 0.4 shows
            // 1.
            _numberText.text = _curNumber >= 1000 ? (_curNumber/1000).ToString("F1") + "k" : Mathf.Max((int) _curNumber, 1) + string.Empty;
        }

        void ChangeNumber(CNBGameBaseObject cnbGameBaseObject)
        {
            if (!canAttack)
            {
                return;
            }
            // Damage = power level × (1 + skin FirePower / 100) × BaseBulletFirePower /
            // defenseParam. Example: power 2, FirePower 20 and BaseBulletFirePower 1 give 2.4 per
            // bullet, or 0.6 against a brick with defenseParam 4.
            float changeNumber = Singleton<CNBData.CNBUpgradeManager>.Instance.CurPowerProperty()*(1f+Singleton<CNBView.CNBSkinManager>.Instance.CannonConditionDic[Singleton<CNBData.CNBDataMananger>.Instance.CurrentCannonIDIndex].FirePower *0.01f)* CNBGameDataSetting.BaseBulletFirePower/defenseParam;

            _curNumber -= changeNumber;
            if (canShowBrickText)
            {
                ShowBrickScore();
            }
            if (canChangeBrickColor)
            {
                // The hit effect runs from the bullet's anchored position to the brick's. With
                // colour changes on, it takes the new threshold colour, which
                // RefreshBrickColor(true) also starts fading in; otherwise it takes the current
                // base colour.
                MonoSingleton<CNBBulletHitBrickEffectLauncher>.Instance.LaunchBulletHitBrickEffect(((RectTransform)cnbGameBaseObject.transform).anchoredPosition, ((RectTransform)transform).anchoredPosition, CurBrickInfo.BrickSize, RefreshBrickColor(true));
            }
            else
            {
                MonoSingleton<CNBBulletHitBrickEffectLauncher>.Instance.LaunchBulletHitBrickEffect(((RectTransform)cnbGameBaseObject.transform).anchoredPosition, ((RectTransform)transform).anchoredPosition, CurBrickInfo.BrickSize, _baseImg.color);
            }
        }

        private void RefreshBrickTextSize()
        {
            // Font size is half the brick size.
            _numberText.fontSize = CurBrickInfo.BrickSizeNum / 2;
        }


        /// <summary>
        /// Picks the first index whose BricksColorChangeLimit is above the current number and
        /// applies that BrickColorList entry. Example: limits 10, 50, 200 and number 30 pick index
        /// 1. If no limit is above the number, the image is left unchanged and only the first
        /// colour is returned.
        /// </summary>
        protected Color RefreshBrickColor(bool needChangeGradually = false)
        {
            for (int i = 0;
                i < MonoSingleton<CNBBrickLauncher>.Instance.BricksColorChangeLimit.Length;
                i++)
            {
                if (_curNumber <
                    MonoSingleton<CNBBrickLauncher>.Instance.BricksColorChangeLimit[i])
                {
                    if (needChangeGradually)
                    {
                        // Fades over 0.5 s ignoring the time scale; any earlier fade is killed
                        // first so the two do not compete.
                        DOTween.Kill(_baseImg);
                        DOTween.Kill(_shadowImg);
                        _baseImg.DOColor(ColorUtil.HexToColor(MonoSingleton<CNBBrickLauncher>.Instance.BrickColorList[i]), 0.5f).SetUpdate(true);
                    }
                    else
                    {
                        DOTween.Kill(_baseImg);
                        DOTween.Kill(_shadowImg);
                        _baseImg.color = ColorUtil.HexToColor(MonoSingleton<CNBBrickLauncher>.Instance.BrickColorList[i]);
                    }
                    return
                        ColorUtil.HexToColor(MonoSingleton<CNBBrickLauncher>.Instance.BrickColorList[
                            i]);
                }
            }
            return ColorUtil.HexToColor(MonoSingleton<CNBBrickLauncher>.Instance.BrickColorList[0]);
        }
        protected delegate void DoAfterSplit();
        protected DoAfterSplit doAfterSplit;
        void OnCollisionEnter2D(Collision2D other)
        {
            var cnbGameBaseObject = other.gameObject.GetComponent<CNBGameBaseObject>();
            if (cnbGameBaseObject != null && cnbGameBaseObject.GameObjectType == CNBGameObjectType.Bullet)
            {
                // destroyType is set before CheckSplit, so the cause is already recorded when
                // the brick is despawned.
                destroyType = CNBRoot.CNBBrickBase.CNBBrickDestroyType.Bullet;
                // The subclass hook runs before the damage is applied.
                doAfterCollisionEnter();
                ChangeNumber(cnbGameBaseObject);
                CheckSplit();
                // Called after CheckSplit, even when that call has despawned the brick.
                AddScore();
            }
            else if (cnbGameBaseObject != null && cnbGameBaseObject.GameObjectType == CNBGameObjectType.GunCarriage)
            {
                destroyType = CNBRoot.CNBBrickBase.CNBBrickDestroyType.HitGun;
                // With canAttack off, hitting the cannon leaves the number alone, and
                // CheckSplit only breaks the brick if the number is already below 1.
                if (canAttack)
                {
                    _curNumber = 0;
                }
                CheckSplit();
            }

            var border = cnbGameBaseObject as DALTALINBorder;
            // Any other object or border side falls through; only the bottom border returns
            // the brick to the pool as outside.
            if (border && border.BorderType == DALTALINBorderType.Bottom)
            {
                destroyType = CNBRoot.CNBBrickBase.CNBBrickDestroyType.Outside;
                TrashMan.despawn(gameObject);
            }
        }




    }
}
