/*
 * Drives the lobby's wardrobe through its buttons and checks what each step changes: the listed
 * items, the detail panel, the model at the spawn point, the power text and the equipment stored
 * by UserManager. OpenLobby builds the scene and returns the view that Listed and Model read from,
 * so every test calls it before clicking anything. The tests cover wearing, replacing, removing
 * and backing out. Together they show that trying an item on only changes the model, and that a
 * confirm step is what writes to the stored equipment.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WardrobeTests : GameTest
{
    MainView view;

    /// <summary>
    /// Owned items are added between Launch and Open, so the opened view already has them to list.
    /// The one-second wait runs before any test clicks.
    /// </summary>
    MainView OpenLobby(params int[] owned)
    {
        MainSceneBuilder.Launch();
        foreach (int id in owned)
        {
            UserManager.Instance.AddEquipment(id);
        }
        view = MainSceneBuilder.Open();
        Engine.Seconds(1f);
        return view;
    }

    List<EquipmentItemRenderer> Listed()
    {
        // Only active renderers are counted, so inactive ones under the content object are left
        // out of the order the tests index into.
        return view.equipmentContent.GetComponentsInChildren<EquipmentItemRenderer>().Where(i => i.gameObject.activeSelf).ToList();
    }

    PlayerObject Model()
    {
        // Single fails the test unless exactly one PlayerObject sits under the first map's spawn
        // point.
        return view.mainScene.sceneMaps[0].sceneMapDatas[0].maps[0].spawnPoint.GetComponentsInChildren<PlayerObject>().Single();
    }

    static IEnumerable<int> Worn(PlayerObject model) => model.Equipments.Select(e => e.id);

    [Fact]
    public void AnOwnedItemIsListedSelectedTriedOnThenWornForTheRole()
    {
        OpenLobby(1, 2, 4);

        Click(view.equipmentFieldBtn1);
        Engine.Frame();
        // Item 4 is owned too but is not listed under this field.
        Assert.Equal(new[] { 1, 2 }, Listed().Select(i => i.GetData().id));
        Assert.Equal("Equipment_2", Listed()[1].icon.sprite.name);

        EquipmentItemRenderer hat = Listed()[0];
        Click(hat.button);
        Assert.True(hat.clickBg.gameObject.activeSelf);
        Assert.Equal(1, view.CurrentSelectedEquipmentId);
        Assert.True(view.equipmentDetails.activeSelf);
        Assert.Equal("Cowboy hat", view.equipmentNameTxt.text);
        Assert.Equal("About the Cowboy hat", view.equipmentDes.text);
        Assert.Equal("+1", view.equipmentPowerTxt.text);
        Assert.True(view.equipBtn.gameObject.activeSelf);

        Click(view.equipBtn);
        Engine.Seconds(0.3f);
        Assert.True(view.equipmentSecondaryPopup.gameObject.activeSelf);
        Assert.True(view.equipSendOutBtn.gameObject.activeSelf);
        // After Equip the model already wears item 1, while the stored role equipment is still
        // empty: a try-on is not saved.
        Assert.Equal(new[] { 1 }, Worn(Model()));
        Assert.Empty(UserManager.Instance.GetEquipmentsById(1002));

        Click(view.equipSendOutBtn);
        Engine.Seconds(0.3f);
        Assert.False(view.equipmentSecondaryPopup.gameObject.activeSelf);
        Assert.Equal(new[] { 1 }, Worn(Model()));
        Assert.Equal("5", view.powerTxt.text);
        Assert.True(view.equipmentFieldBtn1.GetComponentsInChildren<EquipmentItemRenderer>().Single().IsEquiped);
        // Restarting shows what was stored: item 1 is moved from the owned list onto the role,
        // leaving 2 and 4 owned.
        Restart();
        Assert.Equal(new[] { 1 }, UserManager.Instance.GetEquipmentsById(1002));
        Assert.Equal(new[] { 2, 4 }, UserManager.Instance.GetOwnedEquipments());
    }

    [Fact]
    public void AnItemOfAKindAlreadyWornReplacesTheWornOne()
    {
        MainSceneBuilder.Launch();
        // Item 1 is stored as worn before the lobby opens, so item 2 of the same field offers
        // Replace instead of Equip.
        UserManager.Instance.AddRoleEquipment(1002, 1);
        OpenLobby(2);
        Click(view.equipmentFieldBtn1);
        Engine.Frame();

        Click(Listed().Single().button);
        Assert.True(view.replaceBtn.gameObject.activeSelf);
        Assert.False(view.equipBtn.gameObject.activeSelf);
        Click(view.replaceBtn);
        Assert.Contains("Cowboy hat", view.handleEquipmentTipTxt.text);
        Click(view.replaceSendOutBtn);
        Engine.Seconds(0.3f);

        Assert.Equal(new[] { 2 }, Worn(Model()));
        Assert.Equal(new[] { 2 }, UserManager.Instance.GetEquipmentsById(1002));
        // The replaced item 1 does not go back to the owned list; both owned and worn lists hold
        // one item afterwards.
        Assert.Empty(UserManager.Instance.GetOwnedEquipments());
        Assert.Equal("Chef hat", view.equipmentFieldBtn1.GetComponentsInChildren<EquipmentItemRenderer>().Single().GetData().itemName);
    }

    [Fact]
    public void AWornItemIsRemovedAndGone()
    {
        MainSceneBuilder.Launch();
        UserManager.Instance.AddRoleEquipment(1002, 1);
        OpenLobby();
        Click(view.equipmentFieldBtn1);
        Engine.Frame();

        Click(view.equipmentFieldBtn1.GetComponentsInChildren<EquipmentItemRenderer>().Single().button);
        Assert.True(view.disboardBtn.gameObject.activeSelf);
        Click(view.disboardBtn);
        Assert.True(view.disbordSecondaryBtn.gameObject.activeSelf);
        Click(view.disbordSecondaryBtn);
        Engine.Seconds(0.3f);

        Assert.Empty(Worn(Model()));
        Assert.Empty(UserManager.Instance.GetEquipmentsById(1002));
        Assert.Empty(UserManager.Instance.GetOwnedEquipments());
        // With item 1 (shown as +1) gone the power reads 4, one below the 5 seen in the first
        // test.
        Assert.Equal("4", view.powerTxt.text);
    }

    [Fact]
    public void TheMaskClosesTheWardrobeAndTakesOffWhatWasOnlyTriedOn()
    {
        MainSceneBuilder.Launch();
        UserManager.Instance.AddRoleEquipment(1002, 4);
        OpenLobby(1);
        Click(view.equipmentFieldBtn1);
        Engine.Frame();
        Click(Listed().Single().button);
        Click(view.equipBtn);
        // Think-again closes the confirm popup without saving but keeps the try-on, so the model
        // wears the stored 4 plus the tried 1.
        Click(view.thinkAgainBtn);
        Engine.Seconds(0.3f);
        Assert.Equal(new[] { 4, 1 }, Worn(Model()));

        Click(view.equipmentMaskBtn);
        Engine.Seconds(0.3f);

        Assert.False(view.equipmentMaskBtn.gameObject.activeSelf);
        Assert.True(view.startGameBtn.gameObject.activeSelf);
        Assert.True(view.mapGo.activeSelf);
        // Closing through the mask puts the model back to the stored equipment, and item 1 stays
        // owned.
        Assert.Equal(new[] { 4 }, Worn(Model()));
        Assert.Equal(new[] { 1 }, UserManager.Instance.GetOwnedEquipments());
    }
}
