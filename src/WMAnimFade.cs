/*
 * Fades a GameObject's CanvasGroup alpha to 0 or 1 with DOTween, adding a CanvasGroup and a
 * WMAnimFadeAttach first if either is missing. The attach component remembers the running tween,
 * and each new fade kills it with completion, so the old end alpha and callback apply before the
 * new fade starts. Tweens use SetUpdate(true), which runs them on unscaled time, so they keep
 * moving while Time.timeScale is zero.
 */
using DG.Tweening;
using UnityEngine;

public class WMAnimFade
{
    /// <summary>
    /// 淡出动画对象
    /// </summary>
    /// <param name="go"></param>
    /// <param name="finishCallBack"></param>
    /// <param name="duration"></param>
    /// <param name="ease"></param>
    public static void ShowFadeOut(GameObject go, TweenCallback finishCallBack = null, float duration = 0.5f, Ease ease = Ease.Unset)
    {
        checkComponent(go);
        CanvasGroup canvasGroup = go.GetComponent<CanvasGroup>();

        //删除之前的动画
        WMAnimFadeAttach att = go.GetComponent<WMAnimFadeAttach>();
        if (att.currentTweener != null)
        {
            att.currentTweener.Kill(true);
        }

        //开始动画
        if (duration == 0f)
        {
            // A zero duration sets the alpha at once and returns, so finishCallBack is not called
            // in this case.
            canvasGroup.alpha = 0f;
            return;
        }
        att.currentTweener = canvasGroup
        .DOFade(0, duration)
        .OnComplete(finishCallBack)
        .SetEase(ease)
        .SetUpdate(true);
    }

    public static void ShowFadeIn(GameObject go, TweenCallback finishCallBack = null, float duration = 0.5f, Ease ease = Ease.Unset)
    {
        checkComponent(go);
        CanvasGroup canvasGroup = go.GetComponent<CanvasGroup>();

        //删除之前的动画
        WMAnimFadeAttach att = go.GetComponent<WMAnimFadeAttach>();
        if (att.currentTweener != null)
        {
            att.currentTweener.Kill(true);
        }

        //开始动画
        if (duration == 0f)
        {
            canvasGroup.alpha = 1f;
            return;
        }
        att.currentTweener = canvasGroup
        .DOFade(1, duration)
        .OnComplete(finishCallBack)
        .SetEase(ease)
        .SetUpdate(true);
    }
    /// <summary>
    /// Must run before the GetComponent calls in both fade methods, since they assume both
    /// components exist.
    /// </summary>
    static void checkComponent(GameObject go)
    {
        if (go.GetComponent<CanvasGroup>() == null)
        {
            go.gameObject.AddComponent<CanvasGroup>();
        }
        if (go.GetComponent<WMAnimFadeAttach>() == null)
        {
            go.gameObject.AddComponent<WMAnimFadeAttach>();
        }
    }
}
