/*
 * Drives one numbered ball through its life. Launch resets a pooled ball's number, split count,
 * size, gravity, sprites and colours from the CNBGameDataSetting and CNBBrickLauncher tables, then
 * gives it a velocity. Update forces a fixed spin each frame and records whether the ball is
 * falling, and LateUpdate keeps the shadow image upright and fades in a ground shadow as the ball
 * nears the bottom. A bullet collision lowers the number, refreshes text and colour, fires a hit
 * effect and despawns the ball once the number drops below 1. A bottom-border collision bounces
 * the ball with a per-size speed and spawns a landing effect. LeftSplitCount indexes every
 * per-size table, so it must stay within their ranges.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using DG.Tweening.Core;
using CNBRoot;
using CNBData;
using CNBView;
using CNBUtil;
using DG;

namespace BelmeRix
{
    public class CNBBrick : CNBBrickBase
    {
        public class CNBBrickInfo : CNBBrickBaseInfo
        {

        }
        /// <summary>
        /// Maps child names to objects, filled once in Awake; the keys read there must exist in the
        /// prefab or the dictionary indexer throws.
        /// </summary>
        private Dictionary<string,GameObject> _allObjects;

        //physics
        private Rigidbody2D _rb;
        private CircleCollider2D _collider;

        [HideInInspector]
        public bool HasCheckGuide;

        //image
        private Image _baseImg;
        private Image _shadowImg;
        private Image bottomShadow;

        private Text _numberText;
        /// <summary>
        /// Font sizes for the number: row 0 is used below 100 and row 1 otherwise, and the column
        /// is LeftSplitCount, so only split counts 0 to 3 are valid; a ball with split count 2
        /// showing 150 gets size 116.
        /// </summary>
        private int[][] _brickScoreSizeList = new int[][]
        {
            new int[]{ 72, 100, 146, 176},//<100
            new int[]{ 54, 80, 116, 146}// >=100
        };
        /// <summary>
        /// True when local Y dropped since the previous Update, so it lags one frame and is false
        /// on a frame with no vertical movement.
        /// </summary>
        [HideInInspector]
        public bool IsFallingDown;

        private float _lastPositionY;
        /// <summary>
        /// World Y of the object named Bottom, read on every Launch; LateUpdate projects the ground
        /// shadow onto it.
        /// </summary>
        private float bottomCollisionY;
        /// <summary>
        /// Height above bottomCollisionY within which the ground shadow shows; shadowYSize is that
        /// shadow's fixed height.
        /// </summary>
        private float shadowUpDis = 20f;
        private float shadowYSize = 18f;

        /// <summary>
        /// Copy of the ground shadow's authored colour; only its alpha is rewritten and assigned
        /// back, so the RGB stays as authored.
        /// </summary>
        private Color shadowColor;
        /// <summary>
        /// Spin that Update writes into the rigidbody every frame; it is zero while
        /// OverLookGravityInTime holds the ball.
        /// </summary>
        private float _curAngularVelocity;
        // Use this for initialization
        void Awake()
        {
            GameObjectType = CNBGameObjectType.Brick;
            gameObject.layer = CNBGameController.CNBBrickLayer;

            // Children are looked up by name once here; every later method relies on these cached
            // references.
            _allObjects = GameUIUtils.CollectAllGameObjects(this.gameObject);

            _baseImg = _allObjects["BaseImage"].GetComponent<Image>();
            _shadowImg = _allObjects["ShadowImage"].GetComponent<Image>();
            _numberText = _allObjects["Number"].GetComponent<Text>();

            bottomShadow = _allObjects["bottomShadow"].GetComponent<Image>();

            _rb = GetComponent<Rigidbody2D>();
            _collider = GetComponent<CircleCollider2D>();

            shadowColor = bottomShadow.color;
        }

        /// <summary>
        /// Despawns the ball through the TrashMan pool and returns true as soon as its number falls
        /// below 1; numbers at or above 1 leave it in play. A light haptic impact follows only when
        /// vibration is on in the data manager.
        /// </summary>
        protected override bool CheckSplit()
        {
            if (_curNumber < 1)
            {

                TrashMan.despawn(this.gameObject);

                // Play Sound and vibration
                if (Singleton<CNBDataMananger>.Instance.VibrateStatu)
                {
                    TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Light);
                }
                return true;//if split ,return true
            }
            return false;
        }

        /// <summary>
        /// Every per-ball value is reset here because balls are reused, so any new ball state must
        /// also be reset in this method. The split count sets LeftSplitCount and is cast to
        /// CNBBrickSize, so the enum order must follow split count.
        /// </summary>
        public override void Launch(CNBBrickBaseInfo info, Vector2 initialSpeed, bool outLaunch = false)
        {

            // Random.Range(0, 2) yields 0 or 1, giving an even choice between the positive and the
            // negative configured angular velocity.
            _curAngularVelocity = UnityEngine.Random.Range(0, 2) == 0 ? CNBGameDataSetting.BrickAllLifeAngleVelocity : -CNBGameDataSetting.BrickAllLifeAngleVelocity;
            _curNumber = info.InitialNumber;
            LeftSplitCount = info.SplitCount;

            // The cast throws if info is a CNBBrickBaseInfo that is not a CNBBrickInfo.
            CurBrickInfo = (CNBBrick.CNBBrickInfo)info;
            CurBrickInfo.BrickSize = (CNBBrickSize)info.SplitCount;
            HasCheckGuide = false;
            // Both refreshes read LeftSplitCount and CurBrickInfo, so they must follow the
            // assignments above.
            RefreshBrickPhysicsInfo();
            RefreshBrickUI();

            // A ball launched from outside the field is weightless, unspun and on the initial
            // layer for a per-size time, so it drifts in on its launch velocity before falling.
            if (outLaunch)
            {
                StartCoroutine(OverLookGravityInTime(CNBGameDataSetting.BrickInitialTranslationTime[LeftSplitCount]));
            }

            // The coroutine has already run to its first yield and zeroed gravity, so this
            // velocity carries the ball in a straight line during that time.
            _rb.velocity = initialSpeed;

            // If no object named Bottom exists, Find returns null and this line throws.
            bottomCollisionY = GameObject.Find("Bottom").transform.position.y;
            // The ground shadow is as wide as the ball's diameter and shadowYSize tall.
            bottomShadow.GetComponent<RectTransform>().sizeDelta = Vector2.right * CNBGameDataSetting.BrickSizeList[LeftSplitCount] + Vector2.up * shadowYSize;
            _shadowImg.transform.localRotation = Quaternion.identity;

        }

        private void LateUpdate() {
            if (CurBrickInfo != null && CurBrickInfo.BrickType == CNBBrickType.Ball) {
                // Ball-type bricks spin, so their shadow image is reset to world rotation each
                // frame and does not turn with the body.
                _shadowImg.transform.rotation = Quaternion.identity;
            }
           
            // Within shadowUpDis of the ground the shadow alpha rises linearly to 0.15 at contact:
            // 10 units above the bottom with shadowUpDis 20 gives (1 - 10/20) * 0.15 = 0.075. The
            // shadow is then placed at the ball's X on the ground line.
            if (transform.position.y - bottomCollisionY < shadowUpDis)
            {
                shadowColor.a = (1 - (transform.position.y - bottomCollisionY) / shadowUpDis) * 0.15f;
                bottomShadow.color = shadowColor;
                bottomShadow.transform.position = Vector3.right * transform.position.x + Vector3.up * bottomCollisionY + Vector3.forward * transform.position.z;
                bottomShadow.transform.rotation = Quaternion.identity;
            }
            else {
                shadowColor.a = 0;
                bottomShadow.color = shadowColor;
            }
        }


        /// <summary>
        /// The collider radius is half the visual size so the circle matches the image; a size of
        /// 200 gives radius 100. The layer is reset so a reused ball starts on the normal brick
        /// layer.
        /// </summary>
        private void RefreshBrickPhysicsInfo()
        {
          
            ((RectTransform)transform).sizeDelta = Vector2.one * CNBGameDataSetting.BrickSizeList[LeftSplitCount];
            _collider.radius = CNBGameDataSetting.BrickSizeList[LeftSplitCount] / 2f;

            _rb.gravityScale = CNBGameDataSetting.BrickFallDownGravityScale[LeftSplitCount];

            gameObject.layer = CNBGameController.CNBBrickLayer;
        }

        /// <summary>
        /// Does nothing for this type; removal happens in CheckSplit once the number is used up.
        /// </summary>
        public override void Split()
        {
        }

        /// <summary>
        /// An immediate change kills any running tween on the text first, so an earlier twinkle
        /// cannot overwrite the new colour. A gradual change runs the controller's twinkle
        /// coroutine on this object and is skipped while the object is inactive, where
        /// StartCoroutine cannot run.
        /// </summary>
        public override void ChangeNumberColor(Color changeColor, bool needChangeImmediately = true)
        {
            if (needChangeImmediately)
            {
                _numberText.DOKill();
                _numberText.color = changeColor;
            }
            else if (gameObject.activeSelf)
            {
                StartCoroutine(MonoSingleton<CNBGameController>.Instance.TargetColorTwinkle(_numberText, changeColor));
            }

        }

        /// <summary>
        /// Clears the launcher's BrickLaunchOutsideTrigger while the ball is held, then restores
        /// the trigger, the layer, the gravity and a fresh random spin. WaitForSecondsRealtime
        /// ignores Time.timeScale, so the delay elapses even while play is slowed or paused.
        /// </summary>
        IEnumerator OverLookGravityInTime(float time)
        {
            MonoSingleton<CNBBrickLauncher>.Instance.BrickLaunchOutsideTrigger = false;
            _curAngularVelocity = 0;
            this.gameObject.layer = CNBGameController.CNBBrickInitialLayer;

            _rb.gravityScale = 0;


            yield return new WaitForSecondsRealtime(time);
            MonoSingleton<CNBBrickLauncher>.Instance.BrickLaunchOutsideTrigger = true;
            this.gameObject.layer = CNBGameController.CNBBrickLayer;
            _rb.gravityScale = CNBGameDataSetting.BrickFallDownGravityScale[LeftSplitCount];
            _curAngularVelocity = UnityEngine.Random.Range(0, 2) == 0 ? CNBGameDataSetting.BrickAllLifeAngleVelocity : -CNBGameDataSetting.BrickAllLifeAngleVelocity;
        }

        private void Update()
        {
            //解决 刚体模拟物体无速度旋转问题
            _rb.angularVelocity = _curAngularVelocity;
            // Local Y is compared, and an unchanged height counts as not falling.
            float curPositionY = transform.localPosition.y;
            IsFallingDown = curPositionY < _lastPositionY;
            _lastPositionY = curPositionY;
        }

        /// <summary>
        /// Sprite names are built from the lower-cased brick type, so each type needs matching base
        /// and shadow sprites in the Game set. Colour is set instantly here, whereas hits fade it.
        /// </summary>
        private void RefreshBrickUI()
        {
            ShowBrickScore();

            _baseImg.sprite = CNBSpriteLoadHelper.LoadSprite("Game", "cnb_brick_" + CurBrickInfo.BrickType.ToString().ToLower() + "_base");
            _shadowImg.sprite = CNBSpriteLoadHelper.LoadSprite("Game", "cnb_brick_" + CurBrickInfo.BrickType.ToString().ToLower() + "_shadow");

            RefreshBrickColor(false);

            ChangeNumberColor(CNBGameDataSetting.AfterBrickHitGunCarriageNormalColor); 

        }

        private void ShowBrickScore()
        {
            // Values of 1000 or more show in thousands with one decimal, so 1480 becomes 1.5k.
            // Smaller values are truncated to an int and clamped to at least 1, so a ball at 0.4
            // still reads 1.
            _numberText.text = (_curNumber >= 1000) ? (_curNumber/1000f).ToString("F1") + "k" :  Mathf.Max((int)_curNumber,1) + "";
        }

        private void ChangeNumber(CNBGameBaseObject cnbGameBaseObject)
        {
            // Damage is the upgrade power times (1 + cannon FirePower percent) times the base
            // bullet power; power 2, FirePower 50 and base 1 remove 2 * 1.5 * 1 = 3 per hit.
            float bulletHurt = Singleton<CNBUpgradeManager>.Instance.CurPowerProperty() * (1 + CNBSkinManager.Instance.CannonConditionDic[CNBDataMananger.Instance.CurrentCannonIDIndex].FirePower * 0.01f) * CNBGameDataSetting.BaseBulletFirePower;

            _curNumber -= bulletHurt;

            ShowBrickScore();
            // RefreshBrickColor runs inside this call, so the colour fade starts and its colour is
            // handed to the hit effect together with both anchored positions and the size.
            MonoSingleton<CNBBulletHitBrickEffectLauncher>.Instance.LaunchBulletHitBrickEffect(((RectTransform)cnbGameBaseObject.transform).anchoredPosition, ((RectTransform)transform).anchoredPosition, CurBrickInfo.BrickSize, RefreshBrickColor());
        }

        private void RefreshBrickTextSize()
        {
            _numberText.fontSize = (_curNumber < 100) ? _brickScoreSizeList[0][LeftSplitCount] : _brickScoreSizeList[1][LeftSplitCount];
        }

        /// <summary>
        /// Thresholds in BricksColorChangeLimit are checked in order, and the first one above the
        /// number picks the colour at the same index in BrickColorList, so the limits must rise and
        /// the colour list must be at least as long. With limits 10, 50 and 200, a number of 30
        /// gets colour 1. A number at or above every limit leaves the image colour unchanged and
        /// returns colour 0.
        /// </summary>
        private Color RefreshBrickColor(bool needChangeGradually = true)
        {
            //update number text size
            RefreshBrickTextSize();

            //顺序化颜色规则
            for (var i = 0; i < MonoSingleton<CNBBrickLauncher>.Instance.BricksColorChangeLimit.Length; i++)
            {
                if (_curNumber < MonoSingleton<CNBBrickLauncher>.Instance.BricksColorChangeLimit[i])
                {
                    if (needChangeGradually)
                    {
                        _baseImg.DOKill();
                        _shadowImg.DOKill();
                        _baseImg.DOColor(MonoSingleton<CNBBrickLauncher>.Instance.BrickColorList[i].HexToColor(), 0.5f).SetUpdate(true);
                    }
                    else
                    {
                        _baseImg.DOKill();
                        _shadowImg.DOKill();
                        _baseImg.color = MonoSingleton<CNBBrickLauncher>.Instance.BrickColorList[i].HexToColor();
                    }
                    return MonoSingleton<CNBBrickLauncher>.Instance.BrickColorList[i].HexToColor();
                }
            }

            return MonoSingleton<CNBBrickLauncher>.Instance.BrickColorList[0].HexToColor();
        }

        private void HitBrickAni()
        {
            // Scales to HitBrickChangeSize, then to its mirror 2 minus that value over twice the
            // time, then back to 1; a factor of 0.8 gives 0.8, 1.2 and then 1.
            DOTween.Sequence()
                     .Append(transform.DOScale(Vector3.one * CNBGameDataSetting.HitBrickChangeSize, CNBGameDataSetting.HitBrickChangeSizeTime))
                     .Append(transform.DOScale(Vector3.one * (2 - CNBGameDataSetting.HitBrickChangeSize), CNBGameDataSetting.HitBrickChangeSizeTime *2f))
                     .Append(transform.DOScale(Vector3.one, CNBGameDataSetting.HitBrickChangeSizeTime));
        }

        void OnCollisionEnter2D(Collision2D other)
        {
            lock (this)
            {
                CNBGameBaseObject cnbGameBaseObject = other.gameObject.GetComponent<CNBGameBaseObject>();
                // ChangeNumber must come first because CheckSplit reads the lowered number.
                if (cnbGameBaseObject != null
                    && cnbGameBaseObject.GameObjectType == CNBGameObjectType.Bullet)
                {
                   
                    ChangeNumber(cnbGameBaseObject);
                    CheckSplit();
                    AddScore();
                    HitBrickAni();
                    
                }
                // Landing replaces the velocity. The horizontal speed keeps its sign with the
                // per-size magnitude, and zero counts as negative. The vertical speed is the
                // per-size bounce times the square root of the gravity scale, which keeps the
                // bounce height the same for any scale: a bounce y of 10 with gravity scale 4
                // gives 20.
                if (cnbGameBaseObject is DALTALINBorder 
                    && ((DALTALINBorder)cnbGameBaseObject).BorderType == DALTALINBorderType.Bottom)
                {
                    _rb.velocity = new Vector2(_rb.velocity.x > 0 ? CNBGameDataSetting.BrickBouncingSpeed[LeftSplitCount].x : -CNBGameDataSetting.BrickBouncingSpeed[LeftSplitCount].x, CNBGameDataSetting.BrickBouncingSpeed[LeftSplitCount].y * Mathf.Pow(CNBGameDataSetting.BrickFallDownGravityScale[LeftSplitCount], 0.5f));
                    // Half a diameter below the centre puts the landing effect at the ball's
                    // bottom edge.
                    MonoSingleton<CNBBrickFallToTheGroundEffectLauncher>.Instance.LaunchBrickFallToTheGroundEffect(((RectTransform)this.transform).anchoredPosition - new Vector2(0, CNBGameDataSetting.BrickSizeList[LeftSplitCount]/2f), CurBrickInfo.BrickSize);

                    // Landing Shake
                    if (LeftSplitCount >= 1) { 
                        Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake.Instance.Shake(CurBrickInfo.BrickSize + "Shake");
                    }
                }
            }
        }

    }
}
