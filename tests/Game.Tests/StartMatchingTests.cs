using UnityEngine;
using Xunit;

public class StartMatchingTests : GameTest
{
    [Fact]
    public void StartSetsTheRolesSeriesRoundModeAndPlayerCountAndLoadsMatching()
    {
        MainSceneBuilder.Launch();
        UserManager.Instance.SetRoleMapRound(1002, 9002, 2);
        MainView view = MainSceneBuilder.Open();
        Engine.Seconds(1f);

        Click(view.startGameBtn);
        Engine.Frame();

        Assert.Equal("Matching", Engine.SceneName);
        Assert.Equal(9002, GameController.instance.ChooseMapData.id);
        Assert.Equal(9002, GameController.instance.LastChooseMapData.id);
        Assert.Equal(GameMode.Knockout, GameController.instance.GameMode);
        Assert.Equal(18, PlayerManager.playerMaxCount);
        Assert.False(GameController.instance.IsReturnMain);
        Assert.Null(MainView.instance);
    }

    [Fact]
    public void BrowsingAnotherSeriesDoesNotChangeTheSeriesThatStarts()
    {
        MainSceneBuilder.Launch();
        MainView view = MainSceneBuilder.Open();
        Engine.Seconds(1f);
        Click(view.rightBtn);
        Engine.Seconds(0.6f);
        Click(view.rightBtn);
        Engine.Seconds(0.6f);
        Assert.Equal(9003, GameController.instance.ChooseMapData.id);

        Click(view.startGameBtn);
        Engine.Frame();

        Assert.Equal(9001, GameController.instance.ChooseMapData.id);
        Assert.Equal(12, PlayerManager.playerMaxCount);
    }
}
