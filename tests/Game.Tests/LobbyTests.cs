/*
 * Lobby tests. One goes through the Login scene into Main with a saved role, series round and
 * tutorial progress, then checks what the lobby shows. The other builds Main directly with
 * MainSceneBuilder.Launch and Open and taps the get-gold popup.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LobbyTests : GameTest
{
    [Fact]
    public void LobbyOpensAfterTheLoginWithTheLastRoleOnItsSeriesMap()
    {
        // Saved state is written before Restart, so the launch starts with role 1004 unlocked,
        // last chosen and on round 1 of series 9002.
        UserManager.Instance.SetLastRoleId(1004);
        UserManager.Instance.AddRole(1004);
        UserManager.Instance.SetRoleMapRound(1004, 9002, 1);
        UserManager.Instance.SetTutorialIndex(5);
        Restart();
        Engine.RegisterScene("Login", LoginScene.Build);
        Engine.RegisterScene("Main", MainSceneBuilder.Build);
        Engine.OpenScene("Login");
        // Three seconds into Login, a disabled map object is put under the bomb collection and
        // into the map-object pool; once Main has loaded it is expected to be destroyed.
        Engine.Seconds(3f);
        GameObject leftover = new GameObject("Bomb");
        leftover.SetActive(false);
        leftover.transform.SetParent(GameController.instance.bombCollection.transform);
        SceneObjectPool<MapObjectPool, MapObject>.Instance.all.Add(leftover.AddComponent<MapObject>());

        Engine.Seconds(1.5f);

        Assert.Equal("Main", Engine.SceneName);
        MainView view = MainView.instance;
        // Gold starts at 60 and reputation at 0. Only 1002 and 1004 are unlocked, and 1004 is
        // chosen and bordered.
        Assert.Equal("60", view.goldTxt.text);
        Assert.Equal("User", view.userNickTxt.text);
        Assert.Equal("0", view.reputationTxt.text);
        Assert.Equal(new[] { 1002, 1001, 1003, 1004, 1006, 1007 }, view.GetRoleItems().Select(r => r.GetData().ID));
        Assert.Equal(new[] { 1002, 1004 }, view.GetRoleItems().Where(r => r.IsUnlocked).Select(r => r.GetData().ID));
        Assert.Equal(1004, GameController.instance.ChooseModeID);
        Assert.True(view.GetRoleItem(1004).border.gameObject.activeSelf);
        Assert.True(view.startGameBtn.gameObject.activeSelf);

        // Series 9002 is the second entry of Rounds, so it is sceneMapDatas[1], and round 1
        // selects maps[1]. That map alone is active, holds one model of role 1004, and matches the
        // camera's x to 3 decimals.
        MainSceneMap map = view.mainScene.sceneMaps[0].sceneMapDatas[1].maps[1];
        Assert.Equal(new[] { map }, view.mainScene.sceneMaps[0].sceneMapDatas.SelectMany(d => d.maps).Where(m => m.gameObject.activeSelf));
        PlayerObject model = map.spawnPoint.GetComponentsInChildren<PlayerObject>().Single();
        Assert.Equal(1004, model.GetData().ID);
        Assert.True(model.meshRenderers[0].gameObject.activeSelf);
        Assert.Equal(map.spawnPoint.position.x, Camera.main.transform.position.x, 3);
        Assert.Equal(":沙漠", view.mapNameText.text);
        Assert.True(view.badges[1].GetBadgeAnim(1).gameObject.activeSelf);
        Assert.False(leftover);

        // Changes reach the texts after a frame: 60 + 5 = 65 and 0 + 2 = 2.
        UserManager.Instance.AddGold(5);
        UserManager.Instance.AddReputation(2);
        Engine.Frame();
        Assert.Equal("65", view.goldTxt.text);
        Assert.Equal("2", view.reputationTxt.text);
    }

    [Fact]
    public void EachYesOnTheGetGoldPopupLoadsOneAdForFiveGold()
    {
        // Each yes is expected to grant 5 gold within 8 frames, giving 65, 70 and 75, and the
        // asserted toast text never appears.
        MainSceneBuilder.Launch();
        MainView view = MainSceneBuilder.Open();
        for (int tap = 1; tap <= 3; tap++)
        {
            Click(view.getGoldBtn);
            Click(view.popupView.yesBtn);
            Engine.Frames(8);
            Assert.Equal(60 + 5 * tap, UserManager.Instance.GetGold());
        }
        Assert.DoesNotContain("广告正在加载中...", SdkScenes.ShownToasts());
    }
}
