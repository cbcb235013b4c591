/*
 * These tests select a role in the lobby and check what the MainView shows afterwards. An owned
 * role shows its model on the map of its saved series and round, along with its stats, skill
 * image, badges and best score. A locked role shows its unlock price instead. Unlocking is checked
 * all the way through: the gold on screen, the role item's state, the money-flow event in
 * LGLogManager.Events, and, after Restart, the saved gold and unlocked roles.
 */
using System.Linq;
using ByteDance.Union;
using UnityEngine;
using Xunit;

public class RoleTests : GameTest
{
    /// <summary>
    /// Lets one simulated second pass after the scene opens, so the view has finished starting up
    /// before any click.
    /// </summary>
    static MainView OpenLobby()
    {
        MainView view = MainSceneBuilder.Open();
        Engine.Seconds(1f);
        return view;
    }

    static PlayerObject ModelAt(MainView view, int series, int round)
    {
        // Picks the scene map data whose mapId equals the series, then the map at index round;
        // Single throws if zero entries or more than one entry carry that id.
        MainSceneMap map = view.mainScene.sceneMaps[0].sceneMapDatas.Single(d => d.mapId == series).maps[round];
        // The model only counts as shown when the map for that series and round is the active one.
        Assert.True(map.gameObject.activeSelf);
        // Single also fails if an earlier model was left under the spawn point next to the new
        // one.
        return map.spawnPoint.GetComponentsInChildren<PlayerObject>().Single();
    }

    [Fact]
    public void TappingARoleShowsItsModelStatsSkillSeriesRoundAndBestScore()
    {
        MainSceneBuilder.Launch();
        // The progress, best score and equipment are saved before the lobby opens, so the view
        // reads them when it starts.
        UserManager.Instance.AddRole(1004);
        UserManager.Instance.SetRoleMapRound(1004, 9003, 2);
        UserManager.Instance.SetRoleHighestMapScore(1004, 9003, 77);
        UserManager.Instance.AddRoleEquipment(1004, 1);
        MainView view = OpenLobby();

        Click(view.GetRoleItem(1004).button);
        // The 0.3 s wait gives the view time to swap the model after the click.
        Engine.Seconds(0.3f);

        // Series 9003, round 2 is the progress saved above, so the model follows the saved round,
        // not round 0.
        PlayerObject model = ModelAt(view, 9003, 2);
        Assert.Equal(1004, model.GetData().ID);
        Assert.True(model.meshRenderers[0].gameObject.activeSelf);
        Assert.Equal(1, model.Equipments.Single().id);
        Assert.Equal(new[] { "4", "6", "4" }, new[] { view.powerTxt.text, view.velocityTxt.text, view.weightTxt.text });
        Assert.Equal("1004", view.skillDesImg.sprite.name);
        Assert.Equal(":雪山", view.mapNameText.text);
        // Badge 2 lights for saved round 2, while badge 0 stays dark.
        Assert.True(view.badges[2].GetBadgeAnim(2).gameObject.activeSelf);
        Assert.False(view.badges[0].GetBadgeAnim(0).gameObject.activeSelf);
        Assert.Equal("77", view.roleTotalScoreTxt.text);
        // Selecting an owned role makes it the role to play and the last model at once.
        Assert.Equal(1004, GameController.instance.ChooseModeID);
        Assert.Equal(1004, view.LastModelId);
        Assert.True(view.startGameBtn.gameObject.activeSelf);
    }

    [Fact]
    public void ALockedRoleShowsItsPriceOnTheLastRolesMapAndIsNotTheRoleToPlay()
    {
        MainSceneBuilder.Launch();
        MainView view = OpenLobby();

        Click(view.GetRoleItem(1006).button);
        Engine.Seconds(0.3f);

        // Role 1006 has no progress of its own, so its model goes on series 9001, round 0, the map
        // of the last role, 1002.
        Assert.Equal(1006, ModelAt(view, 9001, 0).GetData().ID);
        Assert.True(view.unlockRoleBtn.gameObject.activeSelf);
        Assert.Equal("70", view.unlockRoleTxt.text);
        Assert.False(view.startGameBtn.gameObject.activeSelf);
        Assert.True(view.roleUnlockedImg.gameObject.activeSelf);
        // A locked role is never made the last model, so 1002 from the start stays.
        Assert.Equal(1002, view.LastModelId);
    }

    [Fact]
    public void UnlockingARoleSpendsSavesAndReportsTheGold()
    {
        MainSceneBuilder.Launch();
        MainView view = OpenLobby();
        Click(view.GetRoleItem(1004).button);
        Engine.Seconds(0.3f);

        Click(view.unlockRoleBtn);
        Engine.Frame();

        Assert.Equal("40", view.goldTxt.text);
        Assert.True(view.GetRoleItem(1004).IsUnlocked);
        Assert.True(view.startGameBtn.gameObject.activeSelf);
        Assert.False(view.unlockRoleBtn.gameObject.activeSelf);
        Assert.Equal(1004, view.LastModelId);
        (string name, string json) = LGLogManager.Events.Last();
        Assert.Equal("ohayoo_game_moneyflow", name);
        Assert.Contains("\"mchange\":20,\"moneyleft\":40", json);
        // Restart reloads the saved data, so the next asserts prove the spend and the unlock were
        // stored, not only shown.
        Restart();
        Assert.Equal(40, UserManager.Instance.GetGold());
        Assert.Contains(1004, UserManager.Instance.GetUnlockedRoles());
    }

    [Fact]
    public void WithoutEnoughGoldTheTipShowsAndTheRoleStaysLocked()
    {
        MainSceneBuilder.Launch();
        MainView view = OpenLobby();
        Click(view.GetRoleItem(1007).button);
        Engine.Seconds(0.3f);
        int events = LGLogManager.Events.Count;

        Click(view.unlockRoleBtn);
        Engine.Frame();

        Assert.True(view.goldNotEnoughTip.gameObject.activeSelf);
        // Gold stays at the starting 60, and role 1007 stays locked.
        Assert.Equal("60", view.goldTxt.text);
        Assert.False(view.GetRoleItem(1007).IsUnlocked);
        // Only the starting role 1002 is unlocked.
        Assert.Equal(new[] { 1002 }, UserManager.Instance.GetUnlockedRoles());
        Assert.Equal(events, LGLogManager.Events.Count);
        // Two seconds later the tip hides itself.
        Engine.Seconds(2f);
        Assert.False(view.goldNotEnoughTip.gameObject.activeSelf);
    }
}
