using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;

public class StartTests : GameTest
{
    static string Shown(GameNumbers numbers)
    {
        return string.Concat(numbers.GetComponentsInChildren<Image>().Where(i => i.gameObject.activeSelf && i != numbers.numberImg).Select(i => i.sprite.name));
    }

    static LoginView OpenLogin()
    {
        Engine.RegisterScene("Login", LoginScene.Build);
        Engine.OpenScene("Login");
        return GameObject.Find("LoginView").GetComponent<LoginView>();
    }

    [Fact]
    public void FreshSaveFillsTheProgressThenStartsTheFirstTutorial()
    {
        LoginView login = OpenLogin();

        Engine.Seconds(1.5f);
        float fill = login.progressImg.fillAmount;
        Assert.InRange(fill, 0.3f, 0.7f);
        Engine.Frame();
        Assert.Equal(Mathf.CeilToInt(fill * 100).ToString(), Shown(login.gameNumbers));

        Engine.Seconds(1.8f);
        Assert.Equal("Tutorial01", Engine.SceneName);
        Assert.Equal(1f, login.progressImg.fillAmount);
        Assert.Equal(GameMode.Tutorial, GameController.instance.GameMode);
        Assert.True(GameController.instance);
        Assert.Null(GameObject.Find("LoginView"));

        foreach (int id in new[] { 1001, 1002, 1003, 1004, 1006, 1007 })
        {
            Assert.NotNull(Singleton<CharacterManager>.Instance.GetCharacterDataById(id));
        }
        Assert.Equal(new[] { 9001, 9002, 9003, 9004, 9005 }, MapSeriesManager.GetMapSeriesDatas().Select(m => m.id));
        Assert.Equal(new[] { 1002 }, UserManager.Instance.GetUnlockedRoles());
        Assert.Contains(GameController.instance.ChooseMapData.id, UserManager.Instance.GetUnlockedMaps());
    }

    [Fact]
    public void PassedTutorialsStartInTheLobby()
    {
        UserManager.Instance.SetTutorialIndex(5);
        Restart();

        OpenLogin();
        Engine.Seconds(3.3f);

        Assert.Equal("Main", Engine.SceneName);
    }

    [Fact]
    public void ProgressIsSavedAndReadBackAfterARestart()
    {
        GameController controller = Engine.Placeholder<GameController>();
        ChefHat hat = Engine.Placeholder<ChefHat>();
        hat.id = 7;
        controller.equipmentRepository.allEquipments = new List<Equipment> { hat };
        Activate(controller);
        UserManager user = UserManager.Instance;
        Assert.Equal(60, user.GetGold());
        Assert.Equal(new[] { 1002 }, user.GetUnlockedRoles());

        user.AddGold(15);
        Assert.True(user.GoldIsEnough(5));
        user.AddRole(1004);
        user.AddEquipment(3);
        user.AddEquipment(7);
        user.RemoveEquipment(3);
        Assert.True(user.AddRoleEquipment(1004, 7));
        user.SetRoleMapRound(1004, 9002, 2);
        user.SetTutorialIndex(3);
        user.SetUserNick("Ann");
        Restart();

        user = UserManager.Instance;
        Assert.Equal(70, user.GetGold());
        Assert.Equal(new[] { 1002, 1004 }, user.GetUnlockedRoles());
        Assert.Empty(user.GetOwnedEquipments());
        Assert.Equal(new[] { 7 }, user.GetEquipmentsById(1004));
        Assert.Equal(9002, user.GetRoleCurrentMapSeriesId(1004));
        Assert.Equal(2, user.GetRoleCurrentMapRound(1004, 9002));
        Assert.Equal(2, user.GetRoleHighestMapRound(1004, 9002));
        Assert.Equal(3, user.GetTutorialIndex());
        Assert.Equal("Ann", user.GetUserNick());
    }
}
