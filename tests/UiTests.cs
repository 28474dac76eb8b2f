/*
 * Drives the UI components by calling their event interfaces directly and stepping frames. It
 * covers drag and drop inside a scroll list, unscaled fades, the WMUIAnimation types and the
 * helper that waits on them, grid content sizing, raycast and rotation helpers, and Tab focus
 * cycling. Small helpers build RectTransform objects, a 1920x1080 canvas and pointer events, so
 * each test wires only the parts it checks.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class UiTests : EngineTest
{
    /// <summary>
    /// Creates a GameObject with a RectTransform of the given size. It parents with
    /// worldPositionStays false, so the local layout is kept rather than the world position.
    /// </summary>
    static GameObject Ui(string name, Transform parent = null, Vector2 size = default(Vector2))
    {
        var go = new GameObject(name);
        var rect = go.AddComponent<RectTransform>();
        rect.sizeDelta = size;
        if (parent != null) rect.SetParent(parent, false);
        return go;
    }

    static GameObject Canvas()
    {
        var canvas = Ui("Canvas", null, new Vector2(1920, 1080));
        canvas.AddComponent<Canvas>();
        return canvas;
    }

    /// <summary>
    /// Builds a pointer event with the delta used to pick a drag axis, the screen position an item
    /// follows, and the object being dropped.
    /// </summary>
    static PointerEventData Pointer(float dx, float dy, float x = 0, float y = 0, GameObject drag = null)
    {
        return new PointerEventData(EventSystem.current) { delta = new Vector2(dx, dy), position = new Vector2(x, y), pointerDrag = drag };
    }

    [Fact]
    public void DragMovesWithThePointerAndDropsOnATarget()
    {
        var canvas = Canvas();
        var scroll = Ui("Scroll", canvas.transform).AddComponent<ScrollRect>();
        scroll.content = Ui("Content", scroll.transform).GetComponent<RectTransform>();
        var item = Ui("Item", scroll.content);
        var target = Ui("Target", canvas.transform);
        // The item is made draggable only along the vertical axis and tagged with flag 7. The
        // target takes drop flag 3.
        WMDragCtrl.Init(item, WMDragDirection.Vertical, 7);
        WMDropCtrl.Init(target, 3);
        var drag = item.GetComponent<WMDragCtrl>();
        var events = new List<string>();
        var drops = new List<(GameObject, GameObject)>();
        UnityEngine.Events.UnityAction<PointerEventData> begin = e => events.Add("begin"), move = e => events.Add("drag"), end = e => events.Add("end");
        UnityEngine.Events.UnityAction<GameObject, GameObject> dropped = (a, b) => drops.Add((a, b));
        // The drag events are static, so they are subscribed here and removed in the finally
        // block. Otherwise they would keep collecting into this test's lists during later tests.
        WMDragCtrl.onBeginDrag += begin; WMDragCtrl.onDrag += move; WMDragCtrl.onEndDrag += end; WMDragCtrl.OnDroped += dropped;
        try
        {
            Assert.Equal(7, drag.flag);
            ((IBeginDragHandler)drag).OnBeginDrag(Pointer(3, 5));
            Assert.True(drag.isDragging);
            ((IDragHandler)drag).OnDrag(Pointer(3, 5, 400, 300));
            // While dragging, the item's world position follows the pointer position exactly.
            Assert.Equal(new Vector3(400, 300, 0), item.transform.position);
            ((IEndDragHandler)drag).OnEndDrag(Pointer(0, 0));
            ((IDropHandler)target.GetComponent<WMDropCtrl>()).OnDrop(Pointer(0, 0, 0, 0, item));
            // The drop is reported one frame later, so the events and the drop pair are checked
            // only after stepping a frame.
            Frames(1);
            Assert.Equal(new[] { "begin", "drag", "end" }, events.ToArray());
            Assert.Equal(new[] { (item, target) }, drops.ToArray());
            Assert.False(drag.isDragging);

            ((IBeginDragHandler)drag).OnBeginDrag(Pointer(2, 2));
            ((IEndDragHandler)drag).OnEndDrag(Pointer(0, 0));
            // Nothing new is reported until the next frame, so the list still holds one drop here.
            Assert.Single(drops);
            Frames(1);
            Assert.Equal((item, (GameObject)null), drops[1]);

            // across the allowed direction the drag scrolls the list instead
            events.Clear();
            ((IBeginDragHandler)drag).OnBeginDrag(Pointer(6, 5));
            ((IDragHandler)drag).OnDrag(Pointer(-40, 0, 10, 10));
            ((IEndDragHandler)drag).OnEndDrag(Pointer(0, 0));
            Frames(1);
            // The -40 horizontal drag delta moves the content by -40. That is also why the item
            // moves from x 400 to 360.
            Assert.Equal(-40, scroll.content.anchoredPosition.x);
            Assert.Equal(new Vector3(360, 300, 0), item.transform.position);   // carried by the list, not the pointer
            // No drag events fired and no drop was added, because the item was never dragged.
            Assert.Empty(events);
            Assert.Equal(2, drops.Count);

            // This control is added directly, without Init and outside any ScrollRect. It neither
            // starts a drag nor follows the pointer.
            var loose = Ui("Loose", canvas.transform).AddComponent<WMDragCtrl>();
            ((IBeginDragHandler)loose).OnBeginDrag(Pointer(0, 5));
            ((IDragHandler)loose).OnDrag(Pointer(0, 5, 50, 50));
            Assert.False(loose.isDragging);
            Assert.Equal(Vector3.zero, loose.transform.position);
        }
        finally
        {
            WMDragCtrl.onBeginDrag -= begin; WMDragCtrl.onDrag -= move; WMDragCtrl.onEndDrag -= end; WMDragCtrl.OnDroped -= dropped;
        }
    }

    [Fact]
    public void FadesReachTheirAlphaOnUnscaledTime()
    {
        // The panel is a bare UI object. ShowFadeOut supplies the CanvasGroup read below.
        var go = Ui("Panel");
        int done = 0;
        // Time scale is zero, so the fade can only progress if it runs on unscaled time.
        Time.timeScale = 0;
        WMAnimFade.ShowFadeOut(go, () => done++, 0.5f);
        Frames(10);
        var group = go.GetComponent<CanvasGroup>();
        // After ten frames the 0.5 s fade is partway, with alpha strictly between 0 and 1.
        Assert.InRange(group.alpha, 0.01f, 0.99f);
        Frames(30);
        Assert.Equal(0, group.alpha);
        // The callback ran exactly once when the fade-out finished.
        Assert.Equal(1, done);
        WMAnimFade.ShowFadeIn(go, () => done += 10, 1f);
        Frames(5);
        WMAnimFade.ShowFadeOut(go, null, 0f);   // completes the running fade first
        // Done reaching 11 shows the interrupted fade-in's callback (+10) ran. The zero-length
        // fade-out then set alpha to 0 at once.
        Assert.Equal(11, done);
        Assert.Equal(0, group.alpha);
        WMAnimFade.ShowFadeIn(go, () => done += 100, 0f);
        // A zero-length fade-in sets alpha to 1 at once. Its callback has not run by the next
        // line, so done stays 11.
        Assert.Equal(1, group.alpha);
        Assert.Equal(11, done);
    }

    /// <summary>
    /// Makes a 200x100 animated element at local (10,20) with a target of (0,0,90). The rotate case
    /// reads the z of 90 as its angle.
    /// </summary>
    static WMUIAnimation Animated(WMUIAnimation.AnimationType type, Transform parent)
    {
        var go = Ui(type.ToString(), parent, new Vector2(200, 100));
        go.transform.localPosition = new Vector3(10, 20, 0);
        var anim = go.AddComponent<WMUIAnimation>();
        anim.ChoseAnimationType = type;
        anim.TargetValue = new Vector3(0, 0, 90);
        return anim;
    }

    [Fact]
    public void InAnimationsEndWhereTheObjectStarted()
    {
        var canvas = Canvas();
        // Registers the canvas as the UI root with the screen size used by the in animations.
        WMUIAnimation.InitUIRoot(canvas.transform, new Vector3(1920, 1080, 0));
        var types = new[] { WMUIAnimation.AnimationType.PopIn, WMUIAnimation.AnimationType.FadeIn, WMUIAnimation.AnimationType.LeftIn,
            WMUIAnimation.AnimationType.RightIn, WMUIAnimation.AnimationType.TopIn, WMUIAnimation.AnimationType.DownIn };
        var finished = new List<string>();
        var all = new List<WMUIAnimation>();
        foreach (var type in types)
        {
            var anim = Animated(type, canvas.transform);
            // The flags are varied per type so the world-space, off-screen and delay paths each
            // run once. All of them must still end at the start position.
            anim.IsWordSpace = type != WMUIAnimation.AnimationType.DownIn;
            anim.IsOutOfScreen = type == WMUIAnimation.AnimationType.LeftIn;
            anim.IsUseDoTweenEase = type != WMUIAnimation.AnimationType.TopIn;   // TopIn follows its AnimationCurve
            if (type == WMUIAnimation.AnimationType.RightIn) anim.Delay = 0.2f;
            anim.SetAnimationFinishCallBack(() => finished.Add(anim.name));
            anim.PlayAnimation();
            all.Add(anim);
        }
        var rightStart = all[3].transform.localPosition;
        Frames(6);
        // RightIn has a 0.2 s delay, so after six frames it has not moved yet.
        Assert.Equal(rightStart, all[3].transform.localPosition);
        // LeftIn starts away from its resting place and has not arrived yet.
        Assert.NotEqual(new Vector3(10, 20, 0), all[2].transform.localPosition);
        Assert.NotEqual(Vector3.one, all[0].transform.localScale);
        Frames(40);
        foreach (var anim in all)
        {
            // Every in animation finishes back at (10,20) with unit scale, whatever path it took.
            Assert.Equal(new Vector3(10, 20, 0), anim.transform.localPosition);
            Assert.Equal(Vector3.one, anim.transform.localScale);
        }
        Assert.Equal(1, all[1].GetComponent<CanvasGroup>().alpha);
        // Each of the six animations reported its finish callback once.
        Assert.Equal(types.Length, finished.Count);
    }

    [Fact]
    public void OutMoveAndRotateAnimationsEndOffTheirPlace()
    {
        var canvas = Canvas();
        var left = Animated(WMUIAnimation.AnimationType.LeftOut, canvas.transform);
        var top = Animated(WMUIAnimation.AnimationType.TopOut, canvas.transform);
        var pop = Animated(WMUIAnimation.AnimationType.PopOut, canvas.transform);
        var fade = Animated(WMUIAnimation.AnimationType.FadeOut, canvas.transform);
        var move = Animated(WMUIAnimation.AnimationType.Move, canvas.transform);
        move.TargetValue = new Vector3(5, 5, 0);
        var rotate = Animated(WMUIAnimation.AnimationType.Rotate, canvas.transform);
        foreach (var a in new[] { left, top, pop, fade, move, rotate }) a.PlayAnimation();
        Frames(40);
        // LeftOut moves left by the element's 200 width: 10 - 200 = -190, with y unchanged.
        Assert.Equal(new Vector3(-190, 20, 0), left.transform.localPosition);
        // TopOut moves up by the 100 height: 20 + 100 = 120.
        Assert.Equal(new Vector3(10, 120, 0), top.transform.localPosition);
        Assert.Equal(Vector3.zero, pop.transform.localScale);
        Assert.Equal(0, fade.GetComponent<CanvasGroup>().alpha);
        // Move treats TargetValue as an offset from the start: (10,20) + (5,5) = (15,25).
        Assert.Equal(new Vector3(15, 25, 0), move.transform.localPosition);
        // Rotate turns to the target's z of 90 degrees, compared to three decimals.
        Assert.Equal(90, rotate.transform.localEulerAngles.z, 3);
    }

    [Fact]
    public void LoopingAnimationsKeepGoingUntilDisabled()
    {
        var canvas = Canvas();
        var loops = new List<WMUIAnimation>();
        foreach (var type in new[] { WMUIAnimation.AnimationType.Floating, WMUIAnimation.AnimationType.BreathScale, WMUIAnimation.AnimationType.Shake,
            WMUIAnimation.AnimationType.Jump, WMUIAnimation.AnimationType.Flash, WMUIAnimation.AnimationType.FloatingLeftRight })
        {
            var anim = Animated(type, canvas.transform);
            anim.PlayAnimation();
            loops.Add(anim);
        }
        // The frame count lands mid-cycle, so each looping value is checked away from its end
        // points.
        Frames(60 * 9 + 17);
        var floating = loops[0].transform.localPosition.y;
        // The floating element sits strictly inside its 0 to 40 range of y.
        Assert.InRange(floating, 0.01f, 39.99f);
        Assert.NotEqual(1, loops[1].transform.localScale.x);
        Assert.InRange(loops[4].GetComponent<CanvasGroup>().alpha, 0.01f, 0.99f);
        Frames(7);
        // Seven frames later the y has changed again, so the loop is still running.
        Assert.NotEqual(floating, loops[0].transform.localPosition.y);

        // Deactivating the object stops its loop, and its position stays frozen from then on.
        loops[0].gameObject.SetActive(false);
        var stopped = loops[0].transform.localPosition;
        Frames(20);
        Assert.Equal(stopped, loops[0].transform.localPosition);

        // The component is added while inactive. With AutoPlay, activation starts the PopIn at
        // once, so scale is zero immediately and one after the animation.
        var auto = Ui("Auto", canvas.transform);
        auto.SetActive(false);
        var autoAnim = auto.AddComponent<WMUIAnimation>();
        autoAnim.PlayType = WMUIAnimation.AnimationPlayType.AutoPlay;
        autoAnim.ChoseAnimationType = WMUIAnimation.AnimationType.PopIn;
        auto.SetActive(true);
        Assert.Equal(Vector3.zero, auto.transform.localScale);
        Frames(40);
        Assert.Equal(Vector3.one, auto.transform.localScale);
    }

    [Fact]
    public void UtilCallsBackOnceAllMatchingAnimationsFinish()
    {
        var canvas = Canvas();
        var dialog = Ui("Dialog", canvas.transform);
        var a = Animated(WMUIAnimation.AnimationType.PopIn, dialog.transform);
        a.PlayType = WMUIAnimation.AnimationPlayType.PlayOnShow;
        var b = Animated(WMUIAnimation.AnimationType.FadeIn, dialog.transform);
        b.PlayType = WMUIAnimation.AnimationPlayType.PlayOnShow;
        b.AnimationDuration = 1f;
        // A Floating child never ends, so the helper must not wait for it to finish.
        var c = Animated(WMUIAnimation.AnimationType.Floating, dialog.transform);
        c.PlayType = WMUIAnimation.AnimationPlayType.PlayOnShow;   // endless: counts as finished once started
        // This child plays only on hide, so the show pass leaves it at full scale.
        var other = Animated(WMUIAnimation.AnimationType.PopOut, dialog.transform);
        other.PlayType = WMUIAnimation.AnimationPlayType.PlayOnHide;
        int shown = 0, hidden = 0, none = 0;
        var util = WMUIAnimationUtil.GetInstance();
        util.PlayDialogShowAnimation(dialog, () => shown++);
        Frames(40);
        // After 40 frames the 1 s fade of b is still running, so the show callback has not fired.
        Assert.Equal(0, shown);
        Frames(30);
        // The callback fires once, after the slowest PlayOnShow child ends.
        Assert.Equal(1, shown);
        Assert.Equal(Vector3.one, other.transform.localScale);
        util.PlayDialogHideAnimation(dialog, () => hidden++);
        // While the hide animations run, the dialog gets an IgnoreRaycast component to block
        // input.
        Assert.NotNull(dialog.GetComponent<IgnoreRaycast>());
        Frames(40);
        Assert.Equal(1, hidden);
        util.PlaySceneShowAnimation(dialog, () => none++);
        util.PlaySceneHideAnimation(Ui("Empty"), () => none++);
        util.PlayDialogHideAnimation(null, () => none++);
        // With no matching animations on the dialog, an object with no children, or a null object,
        // each callback runs at once, before any frame passes.
        Assert.Equal(3, none);
    }

    [Fact]
    public void ScrollGridSizesTheContentFromTheGrid()
    {
        var scrollGo = Ui("Scroll");
        var scroll = scrollGo.AddComponent<ScrollRect>();
        // The content starts at 500x600. RefreshGrid rewrites its size from the seven 100x100
        // cells, 10 spacing and constraint count 3.
        scroll.content = Ui("Content", scrollGo.transform, new Vector2(500, 600)).GetComponent<RectTransform>();
        var grid = Ui("Grid", scroll.content).AddComponent<GridLayoutGroup>();
        grid.cellSize = new Vector2(100, 100);
        grid.spacing = new Vector2(10, 10);
        grid.constraintCount = 3;
        for (int i = 0; i < 7; i++) Ui("Cell" + i, grid.transform);
        var setup = scrollGo.AddComponent<ScrollGridAutoSetup>();
        setup.isHorizontal = true;
        setup.RefreshGrid();
        // In horizontal mode the width becomes 350 and the height of 600 is kept.
        Assert.Equal(new Vector2(350, 600), scroll.content.sizeDelta);
        setup.isHorizontal = false;
        // Setting refreshGrid asks for a refresh on the next frame. The flag is cleared once it
        // has been done.
        setup.refreshGrid = true;
        Frames(1);
        Assert.Equal(new Vector2(350, 350), scroll.content.sizeDelta);
        Assert.False(setup.refreshGrid);

        grid.constraintCount = 0;
        setup.RefreshGrid();
        // A constraint count of zero is logged as an error instead of sizing the content.
        Assert.True(Logged("Grid的constraintCount不能为0"));
        // The setup needs a GridLayoutGroup below it and a ScrollRect on its own object. Each
        // missing piece is logged with its own message.
        Ui("Lonely").AddComponent<ScrollGridAutoSetup>().RefreshGrid();
        Assert.True(Logged("没有找到GridLayoutGroup控件"));
        var noScroll = Ui("NoScroll");
        Ui("Grid", noScroll.transform).AddComponent<GridLayoutGroup>();
        noScroll.AddComponent<ScrollGridAutoSetup>().RefreshGrid();
        Assert.True(Logged("没有找到ScrollRect控件"));
    }

    [Fact]
    public void RotationAndRaycastHelpers()
    {
        var spinner = Ui("Spinner");
        spinner.AddComponent<UIRotate>();
        Frames(3);
        // Three frames of UIRotate leave z at 345, which is 15 degrees below a full turn.
        Assert.Equal(345, spinner.transform.localEulerAngles.z, 3);
        // IgnoreRaycast rejects every location, so the object never blocks raycasts.
        Assert.False(spinner.AddComponent<IgnoreRaycast>().IsRaycastLocationValid(Vector2.zero, null));
        var empty = Ui("Empty", null, new Vector2(10, 10)).AddComponent<Empty4Raycast>();
        Assert.True(empty.raycastTarget);
        // Empty4Raycast stays a raycast target but builds no vertices, while an Image of the same
        // size builds a four-vertex quad.
        Assert.Equal(0, empty.Rebuild().currentVertCount);
        Assert.Equal(4, Ui("Image", null, new Vector2(10, 10)).AddComponent<Image>().Rebuild().currentVertCount);
    }

    [Fact]
    public void TabCyclesTheFocusThroughTheForm()
    {
        var system = new GameObject("EventSystem").AddComponent<EventSystem>();
        var form = Ui("Form");
        var user = Ui("User", form.transform).AddComponent<InputField>();
        Ui("Locked", form.transform).AddComponent<InputField>().interactable = false;
        var ok = Ui("Ok", form.transform).AddComponent<Button>();
        Ui("Hidden", form.transform).AddComponent<Button>().gameObject.SetActive(false);
        var tabs = new GameObject("Tabs").AddComponent<TALTARENTabOperation>();
        // Only active, interactable selectables are collected, so the locked input and hidden
        // button are left out.
        tabs.ResetItems(form.transform);
        Assert.Equal(new[] { user.gameObject, ok.gameObject }, tabs.lstObj.ToArray());
        var order = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            EngineHost.PressKey(KeyCode.Tab);
            Frames(1);
            order.Add(system.currentSelectedGameObject);
        }
        Frames(1);
        // Tab walks the list in order and wraps from the last item back to the first.
        Assert.Equal(new[] { user.gameObject, ok.gameObject, user.gameObject }, order.ToArray());
        // If the selection is not one of the listed items, Tab goes to the first item.
        system.SetSelectedGameObject(form);
        EngineHost.PressKey(KeyCode.Tab);
        Frames(1);
        Assert.Same(user.gameObject, system.currentSelectedGameObject);
    }
}
