/*
 * Plays DOTween animations on UI objects for showing, hiding and idling, and reports when a group
 * of them has finished. Each WMUIAnimation component builds one tween in PlayAnimation from its
 * inspector fields. Most kinds are wrapped in a Sequence that carries the delay. The stored finish
 * callback fires through OnComplete, or at once for endless loops and for types with no tween.
 * Off-screen slide distances use the static canvas transform and size set by InitUIRoot, which
 * must run first when IsOutOfScreen is set. WMUIAnimationUtil finds the components under an object
 * whose PlayType matches a scene or dialog event, gives each one a shared counting callback,
 * starts them all and calls the caller's callback once every one has reported.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI动画，主要实现基础UI动画和自定义动画时间轴
/// </summary>
public class WMUIAnimation : MonoBehaviour
{
    /// <summary>
    /// Decides when an animation starts. AutoPlay starts from OnEnable, and the four scene and
    /// dialog values are picked by WMUIAnimationUtil. Custom is not selected by either, so it
    /// starts only when PlayAnimation is called directly.
    /// </summary>
    public enum AnimationPlayType
    {
        AutoPlay,
        PlayOnShow,
        PlayOnHide,
        Custom, //自定义，这个类型可以自定义时机播放

        PlayOnSceneShow,
        PlayOnSceneHide,
    }
    
    /// <summary>
    /// The In/Out, Move, Rotate and non-looping Jump kinds use AnimationDuration and the ease
    /// settings and complete. Shake, BreathScale, the Floating kinds and Flash loop forever with
    /// fixed timings. Custom has no case in PlayAnimation, so it builds no tween.
    /// </summary>
    public enum AnimationType
    {
        PopIn,      //以弹出形式显示
        FadeIn,     //渐隐显示
        LeftIn,     //从左侧进入屏幕显示
        RightIn,    //从右侧进入显示
        TopIn,      //从顶部进入显示
        DownIn,     //从底部进入显示
        PopOut,     //以弹出形式隐藏
        FadeOut,    //渐隐消失
        LeftOut,    //从当前位置移动到左侧屏幕外
        RightOut,   //从当前位置移动到右侧屏幕外
        TopOut,     //从当前位置移动到顶部屏幕外
        DownOut,    //从当前位置移动到底部屏幕外
        Shake,      //左右抖动
        Jump,       //一蹦一蹦的
        BreathScale,//呼吸式的放大缩小
        Floating,   //以悬浮式的方式上下移动
        FloatingLeftRight, //从左侧漂浮到右边
        FloatingRightLeft,
        Move,       //移动到指定位置
        Rotate,      //旋转到指定位置
        Flash,      //闪烁
        Custom,
    }

    public enum LoopType
    {
        Once,       //只播放一次
        Always,     //一直播放
    }

    public AnimationPlayType PlayType = AnimationPlayType.Custom;   //动画播放时机
    public AnimationType ChoseAnimationType = AnimationType.Custom; //选择播放的动画类型
    /// <summary>
    /// Used only when IsUseDoTweenEase is false; the default keys make a linear ramp from 0 to 1.
    /// </summary>
    public AnimationCurve Curve = new AnimationCurve(new Keyframe(0,0),new Keyframe(1,1));    //动画片段播放的曲线
    public Ease DoTweenEase = Ease.InOutQuad;      //动画片段播放的插值曲线
    public bool IsUseDoTweenEase = true;    //是否使用动画片段播放的插值曲线
    public Vector3 TargetValue = Vector3.zero;//目标值（位置，目标缩放）
    public float AnimationDuration = 0.5f;    //动画片段播放时长
    /// <summary>
    /// The pause added after each Shake cycle and after a looping jump.
    /// </summary>
    public float LoopInterval = 1;    //动画循环播放间隔时间
    /// <summary>
    /// Read only by the four slide-in animations; the slide-out ones always move in world space.
    /// </summary>
    public bool IsWordSpace = true; //是否在世界坐标下播放移动动画
    /// <summary>
    /// For Move, true makes TargetValue a point in the parent's local space and false an offset
    /// along this object's own axes. For Rotate, true makes TargetValue absolute Euler angles and
    /// false adds it to the current angles.
    /// </summary>
    public bool IsSnapping = false;  //移动目标值是否是绝对的
    public bool AutoKillOnDisable = true;   //是否隐藏时自动停止播放动画
    /// <summary>
    /// Read only by JumpAnimation.
    /// </summary>
    public bool IsLoop = true;
    public GameObject Effect;//动画播放附加的特效
    /// <summary>
    /// Applied to the wrapping Sequence by SetSequenceDelay, so the looping kinds, which are not
    /// wrapped, start without it.
    /// </summary>
    public float Delay;//动画延迟多少秒播放
    /// <summary>
    /// When false, slides move exactly one object size. When true, they also add the gap to the
    /// canvas edge, which needs InitUIRoot to have run.
    /// </summary>
    public bool IsOutOfScreen= false;
    /// <summary>
    /// Passed to SetUpdate, so true lets the tween run independent of Time.timeScale.
    /// </summary>
    public bool IgnoreTimeScale = false;

    /// <summary>
    /// The scale PopIn grows back to. It is kept between calls so a PopIn that starts at zero scale
    /// still returns to the last remembered size.
    /// </summary>
    private Vector3 myLocalScale = Vector3.one;

    /// <summary>
    /// Effect instance made once by SetEff and kept for later plays.
    /// </summary>
    private GameObject _currentEff;
    /// <summary>
    /// The single running tween. PlayAnimation kills and replaces it, and OnDisable may clear it.
    /// </summary>
    private Tween _currentTween;
    /// <summary>
    /// Attached with OnComplete when a tween is built, so it must be set before PlayAnimation;
    /// changing it later does not reach a tween already running.
    /// </summary>
    private TweenCallback _finishCallBack;

    /// <summary>
    /// Static and shared by every component; read by CalculateDisToScreenBoundry.
    /// </summary>
    private static Transform defaultPanel;  //当前ui场景的canvas节点
    /// <summary>
    /// Full width and height of the canvas; halving gives the edges relative to its centre.
    /// </summary>
    public static Vector3 defaultCanvasSize;  //当前ui场景窗口的尺寸

    //初始化一些在UI动画里需要用到的变量
    public static void InitUIRoot(Transform in_defaultPanel,Vector3 in_defaultCanvasSize)
    {
        // Must run before any slide with IsOutOfScreen set, since defaultPanel is dereferenced
        // there.
        defaultPanel = in_defaultPanel;
        defaultCanvasSize = in_defaultCanvasSize;
    }

    private void OnEnable()
    {
        // With AutoKillOnDisable the tween is cleared on disable, so re-enabling replays the
        // animation. Otherwise the old tween is still held and nothing new starts.
        if (PlayType == AnimationPlayType.AutoPlay)
        {
            if (_currentTween == null)
            {
                PlayAnimation();
            }
        }
    }

    private void OnDisable()
    {
        if (AutoKillOnDisable)
        {
            _currentTween.Kill();
            _currentTween = null;
        }
    }

    /// <summary>
    /// 播放动画的入口
    /// </summary>
    public void PlayAnimation()
    {
        // Killing the previous tween keeps two tweens from driving the same target. A killed slide
        // leaves the object where it stopped, and the next animation measures from there.
        if (_currentTween != null)
        {
            _currentTween.Kill();
        }
        _currentTween = null;
        switch (ChoseAnimationType)
        {
            case AnimationType.PopIn:
                _currentTween = PopInAnimation();
                break;
            case AnimationType.FadeIn:
                _currentTween = FadeInAnimation();
                break;
            case AnimationType.LeftIn:
                _currentTween = LeftInAnimation();
                break;
            case AnimationType.RightIn:
                _currentTween = RightInAnimation();
                break;
            case AnimationType.TopIn:
                _currentTween = TopInAnimation();
                break;
            case AnimationType.DownIn:
                _currentTween = DownInAnimation();
                break;
            case AnimationType.PopOut:
                _currentTween = PopOutAnimation();
                break;
            case AnimationType.FadeOut:
                _currentTween = FadeOutAnimation();
                break;
            case AnimationType.LeftOut:
                _currentTween = LeftOutAnimation();
                break;
            case AnimationType.RightOut:
                _currentTween = RightOutAnimation();
                break;
            case AnimationType.TopOut:
                _currentTween = TopOutAnimation();
                break;
            case AnimationType.DownOut:
                _currentTween = DownOutAnimation();
                break;
            case AnimationType.BreathScale:
                _currentTween = BreathScaleAnimation();
                break;
            case AnimationType.Floating:
                _currentTween = FloatingAnimation();
                break;
            case AnimationType.FloatingLeftRight:
                _currentTween = FloatingLeftRightAnimation();
                break;
            case AnimationType.FloatingRightLeft:
                _currentTween = FloatingRightLeftAnimation();
                break;
            case AnimationType.Shake:
                _currentTween = ShakeAnimation();
                break;
            case AnimationType.Jump:
                _currentTween = JumpAnimation();
                break;
            case AnimationType.Move:
                _currentTween = MoveAnimation();
                break;
            case AnimationType.Rotate:
                _currentTween = RotateAnimation();
                break;
            case AnimationType.Flash:
                _currentTween = FlashAnimation();
                break;
        }
        
        if (_currentTween != null)
        {
            // Applied after the switch so every kind gets the same time-scale setting.
            _currentTween.SetUpdate(IgnoreTimeScale);
        }

        // Custom and endlessly looping animations never complete, so they finish once started.
        if ((_currentTween == null || _currentTween.Loops() < 0) && _finishCallBack != null)
        {
            _finishCallBack();
        }
    }

    //弹出动画
    private Tween PopInAnimation()
    {
        // Zero and one are not remembered, so myLocalScale keeps its earlier value, which starts
        // at one. Example: at scale 2 it caches 2 and tweens 0→2. After a PopOut leaves the scale
        // at 0, the next PopIn still tweens 0→2.
        if (transform.localScale != Vector3.zero && transform.localScale != Vector3.one)
        {
            myLocalScale = transform.localScale;
        }
        transform.localScale = Vector3.zero;
        var tweener = transform.DOScale(myLocalScale, AnimationDuration).OnComplete(_finishCallBack);

        Tween tween = SetEaseOrCurve(tweener);
        Sequence sq = DOTween.Sequence();
        sq = SetSequenceDelay(sq, tween);
        return sq;
    }

    // 渐隐
    Tween FadeInAnimation()
    {
        CanvasGroup cg = WMUtils.RequireComponent<CanvasGroup>(gameObject);
        // Alpha is forced to 0 so the fade always starts from invisible, whatever the CanvasGroup
        // held.
        cg.alpha = 0;
        var tweener = cg.DOFade(1, AnimationDuration).OnComplete(_finishCallBack);
        
        Tween tween = SetEaseOrCurve(tweener);
        Sequence sq = DOTween.Sequence();
        sq = SetSequenceDelay(sq, tween);
        return sq;
    }

    //左移动画
    Tween LeftInAnimation()
    {
        // Bounds are measured in the object's own rect space, so size is in its local units.
        Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform);

        // Example: canvas 1080 wide, object at panel x=100 and 200 wide, unit scale, IsOutOfScreen
        // true. The canvas left edge is -540 and the object's left edge is 0, so dis=540 and the
        // offset is 740. The object starts at x=-640 with its right edge on -540, then slides back
        // to 100.
        float dis = GetLeftBoundryDis(bounds.size);
        Vector3 needMove = Vector3.zero;

        if (IsWordSpace)
        {
            // TransformVector turns the local offset into world space, including the object's
            // rotation and scale.
            needMove = transform.TransformVector(new Vector3(bounds.size.x + dis, 0, 0));
            return MoveInByWorldSpace(needMove);
        }
        else
        {
            needMove = new Vector3(bounds.size.x + dis, 0, 0);
            return MoveInByLocalSpace(needMove);
        }
    }

    //右移动画
    Tween RightInAnimation()
    {
        Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform);

        float dis = GetRightBoundryDis(bounds.size);
        Vector3 needMove = Vector3.zero;

        if (IsWordSpace)
        {
            // Negated so that MoveInByWorldSpace shifts the object to the right before it slides
            // back left.
            Vector3 dir = new Vector3(bounds.size.x + dis, 0, 0) * -1;
            needMove = transform.TransformVector(dir);
            return MoveInByWorldSpace(needMove);
        }
        else
        {
            needMove = new Vector3(bounds.size.x + dis, 0, 0)*-1;
            return MoveInByLocalSpace(needMove);
        }
    }

    //上移动画
    Tween TopInAnimation()
    {
        Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform);

        float dis = GetTopBoundryDis(bounds.size);
        Vector3 needMove = Vector3.zero;

        if (IsWordSpace)
        {
            // Negative y, so the object starts above its place and moves down into it.
            Vector3 dir = new Vector3(0, bounds.size.y + dis, 0) * -1;
            needMove = transform.TransformVector(dir);
            return MoveInByWorldSpace(needMove);
        }
        else
        {
            needMove = new Vector3(0, bounds.size.y + dis, 0)*-1;
            return MoveInByLocalSpace(needMove);
        }
    }

    //下移动画
    Tween DownInAnimation()
    {
        //屏幕底边界的位置
        Vector3 screenBoundry = new Vector3(0, defaultCanvasSize.y * -0.5f, 0);
        Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform);
        //ui底边界的位置
        Vector3 currentBoundry = new Vector3(0, bounds.size.y * -0.5f,0);

        // Same result as GetDownBoundryDis, written out inline.
        float dis = CalculateDisToScreenBoundry(screenBoundry, currentBoundry);
        Vector3 needMove = Vector3.zero;

        if (IsWordSpace)
        {
            // Positive y, so the subtraction in the MoveIn helpers starts the object below its
            // place.
            needMove = transform.TransformVector(new Vector3(0, bounds.size.y + dis, 0));
            return MoveInByWorldSpace(needMove);
        }
        else
        {
            needMove = new Vector3(0, bounds.size.y + dis, 0);
            return MoveInByLocalSpace(needMove);
        }
    }

    private Tween MoveInByWorldSpace(Vector3 needMove)
    {
        // The object is first pushed back by the offset. The end point is then read from the
        // shifted position, so the tween ends exactly where the object began.
        transform.position -= needMove;

        var tweener = transform.DOMove(transform.position + needMove, AnimationDuration, false).OnComplete(_finishCallBack);
        
        Tween tween = SetEaseOrCurve(tweener);
        Sequence sq = DOTween.Sequence();
        sq = SetSequenceDelay(sq, tween);
        return sq;
    }

    private Tween MoveInByLocalSpace(Vector3 needMove)
    {
        // Same scheme as MoveInByWorldSpace, but in localPosition units.
        transform.localPosition -= needMove;

        var tweener = transform.DOLocalMove(transform.localPosition + needMove, AnimationDuration, false).OnComplete(_finishCallBack);
        
        Tween tween = SetEaseOrCurve(tweener);
        Sequence sq = DOTween.Sequence();
        sq = SetSequenceDelay(sq, tween);
        return sq;
    }

    //Pop出动画
    private Tween PopOutAnimation()
    {
        // Scales from the current scale to zero and leaves it there, which is why PopIn does not
        // cache a zero scale.
        var tweener = transform.DOScale(Vector3.zero, AnimationDuration).OnComplete(_finishCallBack);
        
        return SetNormalSequence(tweener);
    }

    //淡出动画
    Tween FadeOutAnimation()
    {
        CanvasGroup cg = WMUtils.RequireComponent<CanvasGroup>(gameObject);
        // Alpha is forced to 1 so the fade starts fully visible.
        cg.alpha = 1;
        var tweener = cg.DOFade(0, AnimationDuration).OnComplete(_finishCallBack);
        
        return SetNormalSequence(tweener);
    }

    //向左移出去动画
    Tween LeftOutAnimation()
    {
        Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform);
        float dis = GetLeftBoundryDis(bounds.size);
        // Slide-outs ignore IsWordSpace and move from the current position by size plus edge gap.
        Vector3 needMove = transform.TransformVector(new Vector3((bounds.size.x + dis) * -1, 0, 0));
        
        return MoveOut(needMove);
    }
    //向右移出去动画
    Tween RightOutAnimation()
    {
        Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform);
        float dis = GetRightBoundryDis(bounds.size);
        Vector3 needMove = transform.TransformVector(new Vector3(bounds.size.x + dis, 0, 0));

        return MoveOut(needMove);
    }
    //向上移出去动画
    Tween TopOutAnimation()
    {
        Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform);
        float dis = GetTopBoundryDis(bounds.size);
        Vector3 needMove = transform.TransformVector(new Vector3(0, bounds.size.y + dis, 0));

        return MoveOut(needMove);
    }
    //向下移出去动画
    Tween DownOutAnimation()
    {
        Bounds bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(transform);
        float dis = GetDownBoundryDis(bounds.size);
        Vector3 needMove = transform.TransformVector(new Vector3(0, (bounds.size.y + dis) * -1, 0));

        return MoveOut(needMove);
    }
    Tween MoveOut(Vector3 needMove)
    {
        // The target is fixed from the position at build time, not at the end of any delay.
        var tweener = transform.DOMove(transform.position + needMove, AnimationDuration, false).OnComplete(_finishCallBack);
        
        return SetNormalSequence(tweener);
    }

    //悬浮动画
    Tween FloatingAnimation()
    {
        SetEff();
        
        // Example: local y=100 is lowered to 80, then the object swings 80→120→80, 2 seconds each
        // way, centred on the original 100.
        transform.localPosition -= new Vector3(0, 20, 0);
        float originY = transform.localPosition.y;
        Sequence sq = DOTween.Sequence();

        var t1 = transform.DOLocalMoveY(originY + 40, 2).SetEase(Ease.InOutQuad);
        sq.Append(t1);
        var t2 = transform.DOLocalMoveY(originY, 2).SetEase(Ease.InOutQuad);
        sq.Append(t2);
        sq.SetLoops(-1);
        
        return sq;
    }
    //左右漂浮动画
    Tween FloatingLeftRightAnimation()
    {
        SetEff();

        // Example: x=0 is shifted to -20, then the object swings -20→20→-20, 2 seconds each way.
        transform.localPosition -= new Vector3(20, 0, 0);
        float origin = transform.localPosition.x;
        Sequence sq = DOTween.Sequence();

        var t1 = transform.DOLocalMoveX(origin + 40, 2).SetEase(Ease.InOutQuad);
        sq.Append(t1);
        var t2 = transform.DOLocalMoveX(origin, 2).SetEase(Ease.InOutQuad);
        sq.Append(t2);
        sq.SetLoops(-1);

        return sq;
    }
    //右左漂浮动画
    Tween FloatingRightLeftAnimation()
    {
        SetEff();

        // Mirror of FloatingLeftRight: the object shifts right 20 and then swings 40 to the left
        // and back.
        transform.localPosition += new Vector3(20, 0, 0);
        float origin = transform.localPosition.x;
        Sequence sq = DOTween.Sequence();

        var t1 = transform.DOLocalMoveX(origin - 40, 2).SetEase(Ease.InOutQuad);
        sq.Append(t1);
        var t2 = transform.DOLocalMoveX(origin, 2).SetEase(Ease.InOutQuad);
        sq.Append(t2);
        sq.SetLoops(-1);

        return sq;
    }
    //呼吸动画
    Tween BreathScaleAnimation()
    {
        SetEff();

        Sequence sq = DOTween.Sequence();

        // Uniform scale goes →1.2 in 1s, →0.8 in 2s, →1 in 1s, a 4-second cycle. The first step
        // starts from whatever the scale is.
        var t1 = transform.DOScale(1.2f, 1).SetEase(Ease.Linear);
        sq.Append(t1);
        var t2 = transform.DOScale(0.8f, 2).SetEase(Ease.Linear);
        sq.Append(t2);
        var t3 = transform.DOScale(1f, 1).SetEase(Ease.Linear);
        sq.Append(t3);
        sq.SetLoops(-1);

        return sq;
    }
    //闪烁
    Tween FlashAnimation()
    {
        // Unlike the other looping kinds, no effect is spawned here. Alpha cycles 0→1→0 at one
        // second per half.
        CanvasGroup cg = WMUtils.RequireComponent<CanvasGroup>(gameObject);
        cg.alpha = 0;

        Sequence sq = DOTween.Sequence();

        var t1 = cg.DOFade(1, 1).SetEase(Ease.InOutQuad);
        sq.Append(t1);
        var t2 = cg.DOFade(0, 1).SetEase(Ease.InOutQuad);
        sq.Append(t2);
        sq.SetLoops(-1);

        return sq;

    }
    //抖动动画
    Tween ShakeAnimation()
    {
        SetEff();

        Sequence sq = DOTween.Sequence();

        // Shakes the rotation around z only for one second; LoopInterval then passes before the
        // cycle repeats.
        var t1 = transform.DOShakeRotation(1, new Vector3(0, 0, 30), 10, 90, false).SetEase(Ease.Linear);
        sq.Append(t1);
        sq.AppendInterval(LoopInterval);

        sq.SetLoops(-1);

        return sq;
    }
    //蹦蹦跳动画
    Tween JumpAnimation()
    {
        SetEff();
        
        Sequence sq = null;

        // The jump returns to the current local position with a height of 20. In loop mode no
        // OnComplete is attached; PlayAnimation fires the finish callback at once because Loops()
        // is negative.
        if (IsLoop)
        {
            sq = transform.DOLocalJump(transform.localPosition, 20, 1, AnimationDuration, false).SetLoops(-1);
            sq.AppendInterval(LoopInterval);
        }
        else
        {
            sq = transform.DOLocalJump(transform.localPosition, 20, 1, AnimationDuration, false).OnComplete(_finishCallBack);
        }

        // The ease or curve is applied to the whole jump sequence.
        return SetEaseOrCurve(sq);
    }

    Tween MoveAnimation()
    {
        Tweener tweener = null;

        if (IsSnapping)
        {
            // Needs a parent; TargetValue is converted from parent space to a world point.
            Vector3 worldV3 = transform.parent.TransformPoint(TargetValue);
            tweener = transform.DOMove(worldV3, AnimationDuration, false).OnComplete(_finishCallBack);
        }
        else
        {
            // Converted with this object's rotation and scale, so equal TargetValues move scaled
            // objects by different world distances.
            Vector3 needMove = transform.TransformVector(TargetValue);
            tweener = transform.DOMove(transform.position + needMove, AnimationDuration, false).OnComplete(_finishCallBack);
        }

        Tween tween = SetEaseOrCurve(tweener);
        Sequence sq = DOTween.Sequence();
        sq = SetSequenceDelay(sq, tween);
        return sq;
    }

    Tween RotateAnimation()
    {
        Tweener tweener = null;

        if (IsSnapping)
        {
            tweener = transform.DORotate(TargetValue, AnimationDuration).OnComplete(_finishCallBack);
        }
        else
        {
            // Adds to eulerAngles as read now, so a rotation killed midway makes the next one
            // start from a different base.
            tweener = transform.DORotate(transform.eulerAngles + TargetValue, AnimationDuration).OnComplete(_finishCallBack);
        }

        Tween tween = SetEaseOrCurve(tweener);
        Sequence sq = DOTween.Sequence();
        sq = SetSequenceDelay(sq, tween);
        return sq;
    }

    //计算物体本身的尺寸到屏幕左侧边界需要的距离
    float GetLeftBoundryDis(Vector2 currentSize)
    {
        // The canvas left edge is -width/2 from the canvas centre, and the object's left edge is
        // -size/2 from its own centre.
        Vector3 screenBoundryPos = new Vector3(defaultCanvasSize.x * -0.5f, 0, 0);
        Vector3 currentPos = new Vector3(currentSize.x * -0.5f, 0, 0);

        return CalculateDisToScreenBoundry(screenBoundryPos, currentPos);
    }
    //计算物体本身的尺寸到屏幕右侧边界需要的距离
    float GetRightBoundryDis(Vector2 currentSize)
    {
        Vector3 screenBoundryPos = new Vector3(defaultCanvasSize.x * 0.5f, 0, 0);
        Vector3 currentPos = new Vector3(currentSize.x * 0.5f, 0, 0);

        return CalculateDisToScreenBoundry(screenBoundryPos, currentPos);
    }
    //计算物体本身的尺寸到屏幕上侧边界需要的距离
    float GetTopBoundryDis(Vector2 currentSize)
    {
        Vector3 screenBoundryPos = new Vector3(0, defaultCanvasSize.y * 0.5f, 0);
        Vector3 currentPos = new Vector3(0, currentSize.y * 0.5f, 0);

        return CalculateDisToScreenBoundry(screenBoundryPos, currentPos);
    }
    //计算物体本身的尺寸到屏幕下侧边界需要的距离
    float GetDownBoundryDis(Vector2 currentSize)
    {
        Vector3 screenBoundryPos = new Vector3(0, defaultCanvasSize.y * -0.5f, 0);
        Vector3 currentPos = new Vector3(0, currentSize.y * -0.5f, 0);

        return CalculateDisToScreenBoundry(screenBoundryPos, currentPos);
    }

    //用于添加动画完成后的回调函数，一般是用于添加显示和影藏动画完成之后的逻辑
    public void SetAnimationFinishCallBack(TweenCallback finishCallBack)
    {
        // Replaces any earlier callback; WMUIAnimationUtil overwrites it on every group play.
        _finishCallBack = finishCallBack;
    }

    Tween SetEaseOrCurve(Tween tweener)
    {
        if (IsUseDoTweenEase)
        {
            // The ease is changed in place on the tween it is given, which is also returned.
            tweener.SetEase(DoTweenEase);
        }
        else
        {
            tweener.SetEase(Curve);
        }

        return tweener;
    }

    Sequence SetSequenceDelay(Sequence sq, Tween tween)
    {
        // Only a positive Delay is set; zero or negative plays at once.
        if (Delay > 0)
        {
            sq.SetDelay(Delay);
        }
        sq.Append(tween);

        return sq;
    }

    Tween SetNormalSequence(Tween tween)
    {
        // Works in place on the tween, so the return value is not needed.
        SetEaseOrCurve(tween);
        Sequence sq = DOTween.Sequence();
        sq = SetSequenceDelay(sq, tween);
        return sq;
    }

    /// <summary>
    /// 特效生成入口
    /// </summary>
    void SetEff()
    {
        //添加特效
        if (Effect != null && _currentEff == null)
        {
            // Guarded by _currentEff, so one instance is made per component however often looping
            // animations restart.
            _currentEff = Instantiate(Effect);
            // Parenting keeps world values, so the local position, rotation and scale are reset
            // right after it.
            _currentEff.transform.SetParent(transform);
            _currentEff.transform.localPosition = Vector3.zero;
            _currentEff.transform.localEulerAngles = Vector3.zero;
            _currentEff.transform.localScale = Vector3.one;
            // Moved to first sibling so UI draws it before, and therefore behind, the object's
            // other children.
            _currentEff.transform.SetAsFirstSibling();
        }
    }

    //计算ui节点到屏幕边界的距离
    //screenBoundryPos是屏幕自身边界的位置，currentBoundryPos是ui节点自身的边界位置
    float CalculateDisToScreenBoundry(Vector3 screenBoundryPos, Vector3 currentBoundryPos)
    {
        // Returns 0 when IsOutOfScreen is false, so slides then move only the object's own size.
        if (!IsOutOfScreen)
        {
            return 0;
        }

        // The object's position in panel space plus its edge offset gives where its edge sits.
        // Vector3.Distance is unsigned and uses all three axes, so the result is never negative.
        Vector3 currentPos = defaultPanel.transform.InverseTransformPoint(transform.position);
        Vector3 a = screenBoundryPos;
        Vector3 b = currentPos + currentBoundryPos;
        return Vector3.Distance(a, b);
    }

}

public class WMUIAnimationUtil
{
    private static WMUIAnimationUtil _instance;
    /// <summary>
    /// Created lazily on first call; every caller shares the one instance, which holds no other
    /// state.
    /// </summary>
    public static WMUIAnimationUtil GetInstance()
    {
        if (_instance == null)
        {
            _instance = new WMUIAnimationUtil();
        }
        return _instance;
    }

    //播放场景显示动画
    public void PlaySceneShowAnimation(GameObject currentScene, WMCallBackVoid finishCallBack = null)
    {
        PlayAnimationByType(WMUIAnimation.AnimationPlayType.PlayOnSceneShow, currentScene, finishCallBack);
    }

    //播放场景隐藏动画
    public void PlaySceneHideAnimation(GameObject currentScene, WMCallBackVoid finishCallBack = null)
    {
        PlayAnimationByType(WMUIAnimation.AnimationPlayType.PlayOnSceneHide, currentScene, finishCallBack);
    }

    //播放窗口显示时的动画
    public void PlayDialogShowAnimation(GameObject currentDialog, WMCallBackVoid finishCallBack = null)
    {
        PlayAnimationByType(WMUIAnimation.AnimationPlayType.PlayOnShow, currentDialog, finishCallBack);
    }

    //播放窗口隐藏时的动画
    public void PlayDialogHideAnimation(GameObject currentDialog, WMCallBackVoid finishCallBack = null)
    {
        // With no dialog the callback still runs at once, so callers waiting on the hide always
        // continue.
        if (currentDialog == null)
        {
            if (finishCallBack != null)
            {
                finishCallBack();
            }
            return;
        }
        currentDialog.AddComponent<IgnoreRaycast>();
        PlayAnimationByType(WMUIAnimation.AnimationPlayType.PlayOnHide, currentDialog, finishCallBack);
    }

    //需要播放的动画的入口
    void PlayAnimationByType(WMUIAnimation.AnimationPlayType type, GameObject animationObject, WMCallBackVoid finishCallBack)
    {
        // Includes the root object itself. Inactive children are skipped by default, so they are
        // neither played nor counted.
        WMUIAnimation[] allAnimation = animationObject.GetComponentsInChildren<WMUIAnimation>();
        List<WMUIAnimation> needPlayAnimation = new List<WMUIAnimation>();

        if (allAnimation.Length == 0)
        {
            if (finishCallBack != null)
            {
                finishCallBack();
            }
            return;
        }

        for (int i = 0; i < allAnimation.Length; i++)
        {
            if (allAnimation[i].PlayType == type)
            {
                needPlayAnimation.Add(allAnimation[i]);
            }
        }

        if (needPlayAnimation.Count > 0)
        {
            // count is shared by all the closures. With 3 matching components, the caller's
            // callback runs on the third completion. Looping or tween-less components report at
            // once inside PlayAnimation.
            int count = 0;
            for (int i = 0; i < needPlayAnimation.Count; i++)
            {
                // Set before PlayAnimation because the tween captures the callback when it is
                // built.
                needPlayAnimation[i].SetAnimationFinishCallBack(() => {
                    count++;
                    if (count == needPlayAnimation.Count)
                    {
                        if (finishCallBack != null)
                        {
                            finishCallBack();
                        }
                    }
                });
                needPlayAnimation[i].PlayAnimation();
            }
        }
        else
        {
            if (finishCallBack != null)
            {
                finishCallBack();
            }
        }
    }
}
