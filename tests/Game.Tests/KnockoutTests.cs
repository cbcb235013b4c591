using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;
using Xunit;

public class KnockoutTests : GameTest
{
    static ChefHat Hat(int id, int power)
    {
        GameObject go = new GameObject("Hat" + id);
        ChefHat hat = go.AddComponent<ChefHat>();
        hat.id = id;
        hat.starLevel = 1;
        hat.equipmentType = EquipmentType.Hat;
        hat.property = new ObjectProperty { PowerLevel = power };
        hat.defaultTransform = new EquipmentTransformData { scale = Vector3.one };
        hat.equipmentTransforms = new EquipmentTransformData[0];
        Engine.Register("Equipment/" + id, go);
        return hat;
    }

    /// <summary>A Knockout match of that many players on round 0 of the first series, opened and with its AIs held still.</summary>
    static MatchScene Open(int players)
    {
        MatchScene.Controller(GameMode.Knockout, 1002);
        PlayerManager.playerMaxCount = players;
        MatchScene match = MatchScene.Build().WithKnockout().Start().RunOpening();
        foreach (PlayerData p in PlayerManager.Instance.GetPlayers().Where(p => p.ally != 1))
        {
            p.playerObject.APRController.stopped = true;
        }
        return match;
    }

    /// <summary>The victim drops into the death volume, last hit by the killer (if any).</summary>
    static void Fall(PlayerData victim, PlayerData killer = null)
    {
        PlayerAPRRoot root = victim.playerObject.playerRoot;
        if (killer != null)
        {
            root.attacker = killer.playerObject.playerRoot;
            root.attackerFaction = killer.ally;
        }
        Vector3 at = root.transform.position;
        root.transform.position = new Vector3(at.x, MatchScene.KillY, at.z);
        Engine.Frame();
    }

    static KnockoutBonus Bonus(PlayerData player) => (KnockoutBonus)player.GetPropertyAttach();

    [Fact]
    public void KnockoutMatchCostsHeartsRevivesKnocksOutAndEndsWithTheResult()
    {
        MatchScene match = Open(7);
        List<PlayerData> players = PlayerManager.Instance.GetPlayers();
        PlayerData human = PlayerManager.Instance.GetMajor();
        PlayerData a = players.First(p => p.ally == 2);
        PlayerData b = players.First(p => p.ally == 3);
        Assert.All(players, p => Assert.Equal(3, p.HelthPoint));
        Assert.Equal(KnockoutScenePhase.Normal, match.knockoutScene.KnockoutScenePhase);

        PlayerObject body = a.playerObject;
        Fall(a, human);
        Assert.Equal(2, a.HelthPoint);
        Assert.Equal(1, Bonus(human).ExpTotal);
        Assert.Equal(6, a.DeathReviveTimer);
        Engine.Seconds(5.5f);
        Assert.True(body);
        Engine.Seconds(1f);
        Assert.False(body);
        Vector3 revived = a.playerObject.playerRoot.transform.position;
        Assert.Contains(match.Map.fallHexagonBlocks.Append(match.Map.mainHex), block => Mathf.Abs(block.transform.position.x + 2f - revived.x) < 0.01f && Mathf.Abs(block.transform.position.z + 2f - revived.z) < 0.01f);
        Assert.Equal(a.ally, match.knockoutView.rankItemParent.GetChild(match.knockoutView.rankItemParent.childCount - 1).GetComponent<RankItem>().ally);

        b.HelthPoint = 1;
        Fall(b, human);
        Assert.Equal(0, b.HelthPoint);
        Assert.DoesNotContain(b, players);
        Assert.Equal("6", match.knockoutView.remainingNumTxt.text);
        Engine.Frame();
        Assert.Equal(KnockoutScenePhase.Crazy, match.knockoutScene.KnockoutScenePhase);
        Assert.True(match.knockoutScene.GAME_PHASE_CRAZY_BGM.isPlaying);
        Assert.False(match.knockoutScene.GAME_PHASE_NORMAL_BGM.isPlaying);
        Engine.Seconds(1f);
        Assert.True(match.knockoutView.crazeTip1.color.a > 0f);
        Assert.NotEqual(Color.white, match.knockoutScene.skybox.GetColor("_TopColor"));

        human.HelthPoint = 1;
        Fall(human);
        Assert.Equal(GameState.Spectators, match.scene.CurrentGameState);
        Assert.Equal(6, GameController.instance.Rank);
        Assert.Equal(2, GameController.Data.EachGameGetGold);
        Assert.True(match.knockoutView.promotedImg.gameObject.activeSelf);
        Assert.True(match.knockoutGameOver.gameoverGo.activeSelf);
        Engine.Seconds(3f);
        Assert.True(match.knockoutGameOver.PromotedSucceedImg.gameObject.activeSelf);
        Assert.True(match.knockoutGameOver.exitBtn.gameObject.activeSelf);

        Click(match.knockoutGameOver.exitBtn);
        Engine.Frame();
        Assert.Equal("Main", Engine.SceneName);
        Assert.True(GameController.instance.IsReturnMain);
    }

    [Fact]
    public void MatchStartShowsTheRoundsMapSpawnsEveryoneEquippedAndBringsTheCameraToTheHuman()
    {
        GameController controller = MatchScene.Controller(GameMode.Knockout, 1002);
        controller.equipmentRepository.allEquipments.AddRange(new Equipment[] { Hat(11, 2), Hat(12, 3) });
        UserManager.Instance.AddEquipment(11);
        UserManager.Instance.AddRoleEquipment(1002, 11);
        UserManager.Instance.SetRoleMapRound(1002, controller.ChooseMapData.id, 1);
        PlayerManager.playerMaxCount = 4;
        PlayerManager.Instance.InitPlayers();
        PlayerData ai = PlayerManager.Instance.GetPlayers().First(p => p.ally != 1);
        ai.currentEquipmentIds.Add(12);
        bool completed = false;

        MatchScene match = MatchScene.Build().WithKnockout();
        match.scene.onInitCompleted += () => completed = true;
        match.Start();
        Engine.Frame();
        Assert.Same(match.maps[1], controller.CurrentMap);
        Assert.False(match.maps[0].gameObject.activeSelf);
        Assert.NotEqual(match.scene.cameraOpeningPos, match.camera.transform.position);
        Assert.False(match.skillButton.gameObject.activeSelf);

        Engine.Seconds(2f);
        Vector3 firstSpawn = match.maps[1].spawnPositionsTransform.GetChild(0).position;
        Assert.Equal(firstSpawn + match.gameCamera.NormalVision, match.camera.transform.position);
        Assert.False(completed);

        match.RunOpening();
        Assert.True(completed);
        Assert.True(match.skillButton.gameObject.activeSelf);
        List<Vector3> spawns = Enumerable.Range(0, 4).Select(i => match.maps[1].spawnPositionsTransform.GetChild(i).position).ToList();
        foreach (PlayerData p in PlayerManager.Instance.GetPlayers())
        {
            Assert.Equal(p.ally, p.playerObject.ally);
            Vector3 at = p.playerObject.playerRoot.transform.position;
            Assert.Contains(spawns, s => Mathf.Abs(s.x - at.x) < 0.01f && Mathf.Abs(s.z - at.z) < 0.01f);
        }
        PlayerData major = PlayerManager.Instance.GetMajor();
        Assert.Equal(new[] { 11 }, major.playerObject.Equipments.Select(e => e.id));
        Assert.Equal(new[] { 12 }, ai.playerObject.Equipments.Select(e => e.id));
        Engine.Seconds(1f);
        Assert.Equal(major.playerObject.playerRoot.transform.position - major.playerObject.CameraOffset, match.camera.transform.position);
    }
}
