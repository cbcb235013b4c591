/*
 * Lobby tests of the series arrows. Each test launches the main scene, opens the lobby and lets a
 * second pass. It then clicks an arrow and waits 0.6 s before checking the chosen series, its
 * image, the locked or beside-map objects, the unlocked-map list and the role models on the
 * series' spawn points. The second test raises series 9002's reputation cost before the lobby
 * opens, so 9002 shows locked until reputation is added and the arrows show it again.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MapSeriesTests : GameTest
{
    static MainView OpenLobby()
    {
        MainView view = MainSceneBuilder.Open();
        Engine.Seconds(1f);
        return view;
    }

    static PlayerObject[] Models(MainView view)
    {
        // Every PlayerObject under the spawn points of all maps of the first scene map; the array
        // is empty when no model is shown.
        return view.mainScene.sceneMaps[0].sceneMapDatas.SelectMany(d => d.maps).SelectMany(m => m.spawnPoint.GetComponentsInChildren<PlayerObject>()).ToArray();
    }

    static void Arrow(UnityEngine.UI.Button arrow)
    {
        Click(arrow);
        // The 0.6 s lets the arrow's move finish before a test reads the view.
        Engine.Seconds(0.6f);
    }

    [Fact]
    public void TheArrowsMoveToTheNextOrPreviousSeriesAndShowItUnlocked()
    {
        MainSceneBuilder.Launch();
        MainView view = OpenLobby();

        Arrow(view.leftBtn);
        // A left click from the opening series leaves series 9001 chosen.
        Assert.Equal(9001, GameController.instance.ChooseMapData.id);

        Arrow(view.rightBtn);
        Assert.Equal(9002, GameController.instance.ChooseMapData.id);
        Assert.Equal("9002", view.mapImg.sprite.name);
        Assert.True(view.besideMapGo.activeSelf);
        Assert.False(view.mapUnlockedGo.activeSelf);
        Assert.Contains(9002, UserManager.Instance.GetUnlockedMaps());
        Assert.Equal(1002, Models(view).Single().GetData().ID);

        Arrow(view.leftBtn);
        Assert.Equal(9001, GameController.instance.ChooseMapData.id);
        Assert.Equal("9001", view.mapImg.sprite.name);

        // the wardrobe opened while the arrow's move has cleared the model puts the role back on its map
        Click(view.rightBtn);
        Click(view.equipmentFieldBtn1);
        Assert.Equal("4", view.powerTxt.text);
        Engine.Frame();
        Assert.Equal(1002, Models(view).Single().GetData().ID);
        // After the move has finished there is still one model, so the move does not add a second.
        Engine.Seconds(0.6f);
        Assert.Single(Models(view));
    }

    [Fact]
    public void ASeriesWhoseReputationIsNotReachedShowsLockedUntilItIs()
    {
        MainSceneBuilder.Launch();
        // Set before the lobby opens, so the view reads the raised cost when 9002 is shown.
        MapSeriesManager.GetMapSeriesDataById(9002).unlockedCost = 3;
        MainView view = OpenLobby();

        Arrow(view.rightBtn);
        Assert.False(view.besideMapGo.activeSelf);
        Assert.True(view.mapUnlockedGo.activeSelf);
        Assert.Equal("达到3", view.mapUnlockedTxt.text);
        Assert.DoesNotContain(9002, UserManager.Instance.GetUnlockedMaps());
        Assert.Empty(Models(view));

        UserManager.Instance.AddReputation(3);
        // Going left and back right makes the view show 9002 again, now with the added reputation.
        Arrow(view.leftBtn);
        Arrow(view.rightBtn);
        Assert.True(view.besideMapGo.activeSelf);
        Assert.Contains(9002, UserManager.Instance.GetUnlockedMaps());
        // The shown reputation is 0 after the unlock, although 3 was added.
        Assert.Equal("0", view.reputationTxt.text);
        Assert.Single(Models(view));
    }
}
