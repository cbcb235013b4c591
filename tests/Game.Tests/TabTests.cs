using UnityEngine;
using Xunit;

public class TabTests : GameTest
{
    [Fact]
    public void ATabOpensAndClosesItsPanelAndTheMaskClosesThemAll()
    {
        MainSceneBuilder.Launch();
        MainView view = MainSceneBuilder.Open();
        Engine.Seconds(1f);
        MainViewTabCollection tabs = view.mainViewTabCollection;
        MainViewTab first = tabs.mainViewTabs[0];
        MainViewTab second = tabs.mainViewTabs[1];
        Assert.Equal(new Vector2(300f, 0f), first.view.sizeDelta);

        Click(first.button);
        Engine.Seconds(0.6f);
        Assert.Equal(new Vector2(300f, 400f), first.view.sizeDelta);
        Assert.Equal(new Vector2(0f, -250f), first.view.anchoredPosition);
        Assert.True(first.mask.gameObject.activeSelf);
        Assert.True(tabs.maskBtn.gameObject.activeSelf);
        Assert.True(view.propertyRect.gameObject.activeSelf);

        Click(second.button);
        Engine.Seconds(0.6f);
        Assert.Equal(new Vector2(300f, 400f), second.view.sizeDelta);
        Assert.False(first.view.gameObject.activeSelf);
        Assert.False(first.mask.gameObject.activeSelf);
        Assert.False(view.propertyRect.gameObject.activeSelf);

        Click(second.button);
        Engine.Seconds(0.6f);
        Assert.Equal(new Vector2(300f, 0f), second.view.sizeDelta);
        Assert.False(second.mask.gameObject.activeSelf);

        Click(first.button);
        Click(tabs.maskBtn);
        Engine.Seconds(0.6f);
        Assert.Equal(new Vector2(300f, 0f), first.view.sizeDelta);
        Assert.False(first.mask.gameObject.activeSelf);
        Assert.False(tabs.maskBtn.gameObject.activeSelf);
    }

    [Fact]
    public void ThePopupOpensAndClosesAndItsYesStartsTheRewardedAd()
    {
        MainSceneBuilder.Launch();
        MainView view = MainSceneBuilder.Open();
        Engine.Seconds(1f);
        PopupView popup = view.popupView;

        Click(view.getGoldBtn);
        Assert.True(popup.panel.activeSelf);
        Assert.True(popup.mask.activeSelf);
        Assert.True(popup.yesBtn.gameObject.activeSelf);
        Assert.True(popup.noBtn.gameObject.activeSelf);
        Assert.False(popup.confirmBtn.gameObject.activeSelf);

        Click(popup.noBtn);
        Assert.False(popup.panel.activeSelf);
        Assert.False(popup.mask.activeSelf);

        Click(view.getGoldBtn);
        Click(popup.yesBtn);
        Assert.False(popup.panel.activeSelf);
        Engine.Seconds(0.5f);
        Assert.Equal("65", view.goldTxt.text);
    }
}
