/*
 * Turns FingerGestures touches into a target position for the cannon and glides the object there
 * every frame with SmoothDamp. Awake adds the drag, finger-down and finger-up recognizers and
 * works out the screen size in design units. The gesture handlers, or callers such as
 * CNBGunCarriage, call MoveGunCarriage to clamp and store the target. Update moves toward that
 * target while canMove is set and the game is in Gaming (or UpGrade outside plane mode) or
 * ignoreGameStatus is set, and passes each frame's x change to the main cannon's DragMove.
 */
using BelmeRix;
using UnityEngine;

/// <summary>
/// 描述 CNBGunCarriage类 处理炮台的移动逻辑
/// </summary>
public class CNBGunCarriageMoveController: CNBGameBaseObject
{
    /// <summary>
    /// Cleared by CNBGunCarriage.Show(false), which stops Update from moving the object.
    /// </summary>
    public bool canMove = true;
    // 屏幕宽高 - 设计宽高
    private float _width;
    // 屏幕宽高 - 设计宽高
    private float _height;

    // Smooth由速度改变 - 将由SetTargetPosition时创建赋0值 - SmoothDamp方法中改变它的值
    private Vector2 _curVelocity;

    // 屏幕宽-设计宽 与 屏幕宽 的比例 - 屏幕触摸坐标的干扰参数
    private float _adjustParamX;
    // 屏幕高-设计高 与 屏幕高 的比例 - 屏幕触摸坐标的干扰参数
    private float _adjustParamY;

    // 炮移动的极限的X坐标(本地坐标)
    private float _borderLimitX;
    // 炮移动的极限的Y坐标(本地坐标)
    private float _borderLimitY;

    // 上一次的移动坐标
    private Vector2 _oldPosition;
    // 目标移动坐标
    private Vector2 _targetPosition;
    // 平滑移动时间
    private float _smoothTime;

    // 缓存transform
    private Transform _transform;
    // 开炮位置
    private Vector3 gunPos;


    /// <summary>
    /// Both flags are overwritten on every MoveGunCarriage call, so a drag after a scripted move
    /// sets them back to false.
    /// </summary>
    private bool _ignoreGameStatus;
    private bool _ignoreTimeScale;

    void Awake ()
    {
        // The message targets point the recognizers at this object, where OnDrag, OnFingerDown and
        // OnFingerUp receive their events.
        DragRecognizer dragGesture = gameObject.AddComponent<DragRecognizer>();
        dragGesture.EventMessageTarget = this.gameObject;

        FingerDownDetector fingerDownGesture = gameObject.AddComponent<FingerDownDetector>();
        fingerDownGesture.MessageTarget = this.gameObject;

        FingerUpDetector fingerUpGesture = gameObject.AddComponent<FingerUpDetector>();
        fingerUpGesture.MessageTarget = this.gameObject;

	    _transform = transform;

        // Screen size in design units, using the design height as the reference. Example: a
        // 1080x1920 screen with design height 1334 gives scale 1.439, _width 750.4, _adjustParamX
        // 0.695 and an x border of ±375.2; _height then equals the design height.
        float scale = Screen.height/ WindowManager.GetDesignResolution().y;
        _width = Screen.width / scale;
        _adjustParamX = _width / Screen.width;
        _borderLimitX = _width / 2;

        _height = Screen.height / scale;
        _adjustParamY = _height / Screen.height;
        _borderLimitY = _height / 2;

        _targetPosition = new Vector2();
        _oldPosition = new Vector2();

    }

    public void OnDrag( DragGesture gesture)
    {
        // Drags move the cannon while Gaming, and also in UpGrade status except in plane mode.
        if ((MonoSingleton<CNBGameController>.Instance.CurGameStatus == CNBGameStatus.UpGrade &&
             MonoSingleton<CNBGameController>.Instance.CurGameMode != CNBGameModeConfig.CNBGameModeType.Plane)
            || MonoSingleton < CNBGameController>.Instance.CurGameStatus == CNBGameStatus.Gaming)
        {
            Vector2 fingerPos = gesture.Position;

            // A drag uses the short 0.012 smooth time, so the cannon tracks the finger closely.
            MoveGunCarriage(fingerPos.x, fingerPos.y, true);
        }
        
       
    }

    public void OnFingerDown( FingerDownEvent downEvent)
    {
        if (MonoSingleton<CNBGameController>.Instance.CurGameStatus == CNBGameStatus.Gaming)
        {
            // Finger y is measured from the bottom, so touches in the top tenth of the screen are
            // ignored.
            if (downEvent.Finger.Position.y > Screen.height*0.9f)
            {
                return;
            }

            Vector2 fingerPos = downEvent.Finger.Position;
            // A tap glides with the longer 0.12 smooth time instead of jumping.
            MoveGunCarriage(fingerPos.x, fingerPos.y, false);
        }
        
    }

    public void OnFingerUp(FingerUpEvent upEvent)
    {
        if (MonoSingleton<CNBGameController>.Instance.CurGameStatus == CNBGameStatus.Gaming)
        {
            var curGunCarriagePositionX = _transform.localPosition.x;
            var offsetPosition = 5;
            // Cuts the remaining glide to 5 units past the current x, in the direction the cannon
            // was heading. Example: at x 100 with target 180, the new target is 105.
            _targetPosition.x = curGunCarriagePositionX > _targetPosition.x
                ? curGunCarriagePositionX - offsetPosition
                : curGunCarriagePositionX + offsetPosition;
            switch (MonoSingleton<CNBGameController>.Instance.CurGameMode)
            {
                case CNBGameModeConfig.CNBGameModeType.Plane:
                    // In plane mode, vertical motion stops where the finger lifted.
                    _targetPosition.y = _transform.localPosition.y;
                    break;

            }
        }
        
    }

	/// <summary>
	/// 移动炮台
	/// </summary>
	/// <param name="positionX"> X坐标 本地或者全局 </param>
	/// <param name="moveImmediately"> 立刻移动炮台 </param>
    public void MoveGunCarriage(float positionX, float positionY, bool moveImmediately = true, bool ignoreGameStatus = false, bool isLocalPosition = false, bool ignoreTimeScale = false)
    {
        if (!isLocalPosition)
        {
            // Converts screen pixels to local coordinates centred on zero. Example with the
            // numbers above: touch x 540 gives 540 × 0.695 − 375.2 ≈ 0.
            positionX = positionX*_adjustParamX - _width / 2;
            positionY = positionY*_adjustParamY - _height / 2;
            
        }
        _ignoreTimeScale = ignoreTimeScale;
        _ignoreGameStatus = ignoreGameStatus;
        // Clamps to half the design-unit width and height either side of zero, keeping the target
        // on screen.
        if (positionX <= -_borderLimitX)
        {
            positionX = -_borderLimitX;
        }
        else if (positionX >= _borderLimitX)
        {
            positionX = _borderLimitX;
        }

        if (positionY <= -_borderLimitY)
        {
            positionY = -_borderLimitY;
        }
        else if (positionY >= _borderLimitY)
        {
            positionY = _borderLimitY;
        }

        if (moveImmediately)
        {
            _smoothTime = 0.012f;
        }
        else
        {
            _smoothTime = 0.12f;
        }

        _targetPosition.x = positionX;
        // Only plane mode moves vertically; other modes keep y at the main cannon's resting
        // oPosition.y.
        switch (MonoSingleton<CNBGameController>.Instance.CurGameMode)
        {
            case CNBGameModeConfig.CNBGameModeType.Plane:
                _targetPosition.y = positionY;
                break;

            default:
                _targetPosition.y = MonoSingleton<CNBGunCarriage>.Instance.oPosition.y;
                break;
        }


        
    }

    void Update()
    {
        if (canMove)
        {
            if (MonoSingleton<CNBGameController>.Instance.CurGameStatus == CNBGameStatus.Gaming || _ignoreGameStatus
                || (MonoSingleton<CNBGameController>.Instance.CurGameStatus == CNBGameStatus.UpGrade &&
                    MonoSingleton<CNBGameController>.Instance.CurGameMode != CNBGameModeConfig.CNBGameModeType.Plane))
            {
                // With ignoreTimeScale set, a fixed 0.015 s step is used, so the glide still
                // advances when a zero time scale makes Time.deltaTime zero.
                float deltaTime = _ignoreTimeScale ? 0.015f : Time.deltaTime;
                _oldPosition.x = _transform.localPosition.x;
                _oldPosition.y = _transform.localPosition.y;

                // Starts from the transform's actual position each frame, so moves made elsewhere
                // are taken into account; the maximum speed is unlimited.
                Vector2 currentPosition = Vector2.SmoothDamp(_oldPosition, _targetPosition, ref _curVelocity, _smoothTime,
                    float.PositiveInfinity, deltaTime);
                _transform.localPosition = currentPosition;

                // Always reports to the CNBGunCarriage singleton, even when this controller sits
                // on another object.
                MonoSingleton<CNBGunCarriage>.Instance.DragMove(currentPosition.x - _oldPosition.x, false);
            }
        }
        
    }
    
}
