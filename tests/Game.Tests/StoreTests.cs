using System.Linq;
using ByteDance.Union;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
    [Fact]
    public void TwentyFiveGoldDrawsAnItemThatIsOwnedShownWithItsStarsAndReported()
    {
        MainSceneBuilder.Launch();
        MainView view = MainSceneBuilder.Open();
        Engine.Seconds(1f);
        Assert.Equal("25", view.takeEquipmentCostTxt.text);

        Click(view.storeBtn);
        Engine.Frame();

        Equipment drawn = GameController.instance.equipmentRepository.GetById(UserManager.Instance.GetOwnedEquipments().Single());
        Assert.Equal("35", view.goldTxt.text);
        Assert.True(view.takeEquipmentMaskGo.activeSelf);
        Assert.Equal(drawn.itemName, view.takeEquipmentNameTxt.text);
        Assert.Equal(drawn.description, view.takeEquipmentDesTxt.text);
        Assert.Equal(drawn.starLevel, Enumerable.Range(0, 3).Count(i => view.takeEquipmentStarGo.transform.GetChild(i).gameObject.activeSelf));
        (string name, string json) = LGLogManager.Events.Last();
        Assert.Equal("ohayoo_game_itemflow", name);
        Assert.Contains("\"itemid\":" + drawn.id + ",", json);
        Assert.Contains("\"mchange\":25,", json);

        Click(view.takeEquipmentBtn);
        Assert.False(view.takeEquipmentMaskGo.activeSelf);
        Assert.False(view.takeEquipmentStarGo.transform.GetChild(0).gameObject.activeSelf);
        Assert.Equal(35, UserManager.Instance.GetGold());
    }

    [Fact]
    public void WithoutTheGoldNothingIsDrawn()
    {
        MainSceneBuilder.Launch();
        UserManager.Instance.GoldIsEnough(40);
        MainView view = MainSceneBuilder.Open();
        Engine.Seconds(1f);
        int events = LGLogManager.Events.Count;

        Click(view.storeBtn);
        Engine.Frame();

        Assert.Empty(UserManager.Instance.GetOwnedEquipments());
        Assert.Equal("20", view.goldTxt.text);
        Assert.True(view.goldNotEnoughTip.gameObject.activeSelf);
        Assert.False(view.takeEquipmentMaskGo.activeSelf);
        Assert.Equal(events, LGLogManager.Events.Count);
    }

    [Fact]
    public void DrawsFollowTheStarOdds()
    {
        MainSceneBuilder.Launch();
        EquipmentRepository store = GameController.instance.equipmentRepository;

        int[] stars = Enumerable.Range(0, 4000).Select(_ => store.GetEquipmentByProbability().starLevel).ToArray();

        Assert.InRange(stars.Count(s => s == 3) / 4000f, 0.07f, 0.11f);
        Assert.InRange(stars.Count(s => s == 2) / 4000f, 0.21f, 0.27f);
        Assert.InRange(stars.Count(s => s == 1) / 4000f, 0.64f, 0.70f);
    }
}
