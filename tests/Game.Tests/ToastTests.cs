using System.Linq;
using UnityEngine;
using View;
using Xunit;
using static SdkScenes;

public class ToastTests : GameTest
{
    [Fact]
    public void ToastShowsItsTextAndColoursThenGoesBackToThePool()
    {
        OpenLogin();
        ToastManager toasts = ToastManager.Instance;

        Toast toast = toasts.ShowToast("金币不足", Color.red, Color.yellow, 1f);
        Assert.Same(toasts.showCanvas.transform, toast.transform.parent);
        Assert.Equal((Color.red, Color.yellow), (toast.background.color, toast.toastStr.color));
        Engine.Seconds(0.96f);
        Assert.Equal(new[] { "金币不足" }, ShownToasts());
        Engine.Frame();

        Assert.Empty(ShownToasts());
        Assert.Same(toasts.transform, toast.transform.parent);
        Assert.Same(toast, toasts.ShowToast("again"));
    }

    [Fact]
    public void PlainToastsLastThreeSecondsAndThePoolKeepsFive()
    {
        OpenLogin();

        Toast[] shown = Enumerable.Range(1, 6).Select(i => ToastManager.Instance.ShowToast("toast " + i)).ToArray();
        Assert.Equal((Color.black, Color.white), (shown[0].background.color, shown[0].toastStr.color));
        Engine.Seconds(2.96f);
        Assert.Equal(6, ShownToasts().Length);
        Engine.Frame();

        Assert.Empty(ShownToasts());
        Assert.Equal(new[] { true, true, true, true, true, false }, shown.Select(t => (bool)t));
    }
}
