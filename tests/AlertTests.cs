/*
 * Exercises AlertManager's alerts on a fresh canvas per test: mini toasts that grow, stack and
 * fade out, the push banner, the message box and its callbacks, and the wait, loading and
 * timed-loading overlays, which stay up while any uuid handed out is still open. Each test steps
 * the engine a fixed number of frames with Frames and then checks scales, positions and active
 * flags. The expected numbers therefore rest on the default step of 1/60 s.
 */
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AlertTests : EngineTest
{
    readonly Canvas canvas;

    /// <summary>
    /// DefaultCanvas is static and outlives the test, so each instance points it at its own new
    /// canvas; the base constructor has already reset the engine by then.
    /// </summary>
    public AlertTests()
    {
        canvas = NewCanvas();
        AlertManager.DefaultCanvas = canvas;
    }

    [Fact]
    public void MiniBoxesRiseFadeAndGo()
    {
        AlertManager.ShowMini("first");
        var first = canvas.GetComponentsInChildren<AlertBoxMini>().Single();
        Assert.Equal("first", first.labelText.text);
        Assert.Equal(0.5f, first.transform.localScale.y);
        // Thirty frames are half a second, and by then the box has grown from half height to full
        // height.
        Frames(30);
        Assert.Equal(1, first.transform.localScale.y);
        AlertManager.ShowMini("second");
        // After 100 more frames the older box has been pushed up to 680 and the newer one sits 80
        // units below it, at 600.
        Frames(100);
        Assert.Equal(680, first.transform.localPosition.y);
        Assert.Equal(600, canvas.GetComponentsInChildren<AlertBoxMini>()[1].transform.localPosition.y);
        // A destroyed Unity object compares as false, so 60 frames later the first box is gone
        // while the second, shown later, remains; 50 further frames remove it too.
        Frames(60);
        Assert.False(first);
        Assert.Single(canvas.GetComponentsInChildren<AlertBoxMini>());
        Frames(50);
        Assert.Empty(canvas.GetComponentsInChildren<AlertBoxMini>());
    }

    [Fact]
    public void PushShowsInFrontUntilClosed()
    {
        // A sibling added before the banner lets the next check show that the banner is moved to
        // the last child, the one drawn in front.
        new GameObject("Other").transform.SetParent(canvas.transform);
        AlertManager.ShowPush("news");
        var push = AlertPush.inst;
        Assert.Equal("news", push.labelText.text);
        Assert.Same(push.transform, canvas.transform.GetChild(canvas.transform.childCount - 1));
        Click(push, "BtnClose");
        Assert.False(push.gameObject.activeSelf);
    }

    [Fact]
    public void BoxesShowTheirButtonsAndCallBack()
    {
        string calls = "";
        AlertManager.Show("plain");
        var box = AlertBox.GetInstance();
        Assert.Equal("plain", box.LabelContent.text);
        // With no callbacks neither button shows, the OK label keeps its default text, and a click
        // on the mask dismisses this plain box.
        Assert.False(box.BtnOk.activeSelf || box.BtnCancel.activeSelf);
        Assert.Equal("确定", box.OKBtnText.text);
        Click(box, "Mask");
        Assert.False(box.gameObject.activeSelf);

        AlertManager.ShowModal("sure?", () => calls += "ok", () => calls += "cancel", "Yes");
        Assert.True(box.BtnOk.activeSelf && box.BtnCancel.activeSelf);
        Assert.Equal("Yes", box.OKBtnText.text);
        // Once callbacks are given, a mask click leaves the box open and only its buttons close
        // it.
        Click(box, "Mask");
        Assert.True(box.gameObject.activeSelf);
        Click(box, "BtnCancel");
        Assert.False(box.gameObject.activeSelf);
        AlertManager.ShowModalWithOnlyOk("only", () => calls += ",ok");
        Assert.True(box.BtnOk.activeSelf);
        Assert.False(box.BtnCancel.activeSelf);
        Click(box, "BtnOk");
        Assert.False(box.gameObject.activeSelf);
        // The string holds just the cancel callback and the later OK callback, in that order, so
        // the first OK callback never ran.
        Assert.Equal("cancel,ok", calls);
    }

    [Fact]
    public void WaitBoxKeepsEachUuid()
    {
        // Both calls share one view, which shows the newest text; hiding b brings back a's text,
        // and the view goes only after a is hidden as well.
        var a = AlertManager.ShowWaitBox("loading a");
        var b = AlertManager.ShowWaitBox("loading b");
        var box = AlertWaitBox.GetInstance();
        Assert.Equal("loading b", box.tipsWaitText.text);
        Frames(2);
        // The angle is compared to three decimal places.
        Assert.Equal(350, box.rotateImage.transform.localEulerAngles.z, 3);
        AlertManager.HideWaitBox(b);
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal("loading a", box.tipsWaitText.text);
        AlertManager.HideWaitBox(null);
        AlertManager.HideWaitBox(a);
        Assert.False(box.gameObject.activeSelf);
    }

    [Fact]
    public void LoadingIsCountedByUuid()
    {
        // The overlay stays up until every uuid handed out has been hidden.
        var a = AlertManager.ShowLoading();
        var b = AlertManager.ShowLoading();
        var loading = AlertLoading.GetInstance();
        AlertManager.HideLoading(a);
        Assert.True(loading.gameObject.activeSelf);
        AlertManager.HideLoading(b);
        Assert.False(loading.gameObject.activeSelf);
    }

    [Fact]
    public void WaitLoadingShowsItsIconAfter200Ms()
    {
        // The delay is measured in real time, not frames: RunUntil keeps stepping (5 is its limit)
        // until the icon shows, and by then at least 200 ms must have passed.
        var watch = Stopwatch.StartNew();
        var uuid = AlertManager.ShowWaitMsLoading();
        var view = AlertWaitLoading.Instance;
        Frames(2);
        Assert.False(view.waitIcon.activeSelf);
        Assert.True(EngineHost.RunUntil(() => view.waitIcon.activeSelf, 5));
        Assert.True(watch.ElapsedMilliseconds >= 200);
        // The overlay stretches over its whole parent, so its anchorMax is (1, 1).
        Assert.Equal(Vector2.one, ((RectTransform)view.transform).anchorMax);
        var other = AlertManager.ShowWaitMsLoading();
        AlertManager.HideWaitMsLoading(uuid);
        // With another uuid still open, hiding one keeps the view. After the last hide the view is
        // still active for that frame and only the next frame takes it down, icon included.
        Frames(2);
        Assert.True(view.gameObject.activeSelf);
        AlertManager.HideWaitMsLoading(other);
        Assert.True(view.gameObject.activeSelf);
        Frames(1);
        Assert.False(view.gameObject.activeSelf);
        Assert.False(view.waitIcon.activeSelf);
    }
}
