/*
 * Tests of a Knockout match driven through MatchScene and the Engine harness. Open builds and
 * starts a match with a given roster size and freezes every AI, so only scripted events move
 * anyone. Fall drops a player to the kill height, optionally crediting a killer, and runs one
 * frame so the death is handled. Bonus reads a player's KnockoutBonus for level and experience.
 * Each test sets PlayerManager.playerMaxCount before building, steps time with Engine.Frame or
 * Engine.Seconds, and then asserts on player data, views and game state held by
 * PlayerManager.Instance and GameController.instance.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;
using Xunit;

public class KnockoutTests : GameTest
{
    /// <summary>
    /// Builds a star-1 hat with only its power level set on a new GameObject. It registers that
    /// object under "Equipment/" plus its id, the same path form MainSceneBuilder uses for its
    /// equipment prefabs.
    /// </summary>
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
        // Knockout mode, with role 1002 for the human.
        MatchScene.Controller(GameMode.Knockout, 1002);
        // Set before the match is built, so the roster made during Start has this many players.
        PlayerManager.playerMaxCount = players;
        MatchScene match = MatchScene.Build().WithKnockout().Start().RunOpening();
        // Ally 1 is the human and every other player is an AI. Stopping each AI's controller keeps
        // it still, so only Fall and direct calls change hearts, ranks and positions.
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
        // The attacker and its faction are written only when there is a killer, and before the
        // move, so the death handled on the next frame credits that killer.
        if (killer != null)
        {
            root.attacker = killer.playerObject.playerRoot;
            root.attackerFaction = killer.ally;
        }
        Vector3 at = root.transform.position;
        // Only the height changes; x and z stay, so the body drops straight to MatchScene.KillY.
        root.transform.position = new Vector3(at.x, MatchScene.KillY, at.z);
        // One frame lets the match notice the body below the kill height.
        Engine.Frame();
    }

    /// <summary>
    /// The cast throws InvalidCastException if the attachment is anything but a KnockoutBonus.
    /// </summary>
    static KnockoutBonus Bonus(PlayerData player) => (KnockoutBonus)player.GetPropertyAttach();

    [Fact]
    public void KnockoutMatchCostsHeartsRevivesKnocksOutAndEndsWithTheResult()
    {
        // Seven players each start with three hearts. A fall costs one heart and starts a revive
        // timer; losing the last heart removes the player.
        MatchScene match = Open(7);
        List<PlayerData> players = PlayerManager.Instance.GetPlayers();
        PlayerData human = PlayerManager.Instance.GetMajor();
        PlayerData a = players.First(p => p.ally == 2);
        PlayerData b = players.First(p => p.ally == 3);
        Assert.All(players, p => Assert.Equal(3, p.HelthPoint));
        Assert.Equal(KnockoutScenePhase.Normal, match.knockoutScene.KnockoutScenePhase);

        PlayerObject body = a.playerObject;
        // The human is credited and gains one experience. With seven players, an AI's revive timer
        // is 6 seconds.
        Fall(a, human);
        Assert.Equal(2, a.HelthPoint);
        Assert.Equal(1, Bonus(human).ExpTotal);
        Assert.Equal(6, a.DeathReviveTimer);
        // At 5.5 seconds the old body still exists. By 6.5 it has been destroyed, which Unity's
        // bool conversion reports as false.
        Engine.Seconds(5.5f);
        Assert.True(body);
        Engine.Seconds(1f);
        Assert.False(body);
        Vector3 revived = a.playerObject.playerRoot.transform.position;
        // The new body stands 2 units off in both x and z from a falling hex block or the main
        // hex, checked to within 0.01.
        Assert.Contains(match.Map.fallHexagonBlocks.Append(match.Map.mainHex), block => Mathf.Abs(block.transform.position.x + 2f - revived.x) < 0.01f && Mathf.Abs(block.transform.position.z + 2f - revived.z) < 0.01f);
        // Having lost a heart, a drops to the last item of the live ranking.
        Assert.Equal(a.ally, match.knockoutView.rankItemParent.GetChild(match.knockoutView.rankItemParent.childCount - 1).GetComponent<RankItem>().ally);

        // With one heart left, b is knocked out. Its hearts reach 0, it leaves the list the test
        // holds (the manager's own list), and the remaining count reads 6.
        b.HelthPoint = 1;
        Fall(b, human);
        Assert.Equal(0, b.HelthPoint);
        Assert.DoesNotContain(b, players);
        Assert.Equal("6", match.knockoutView.remainingNumTxt.text);
        // The next frame switches the phase to Crazy and the music from the normal track to the
        // crazy one. A second later the tip has faded in and the sky's top colour is full red,
        // with green between 0.2 and 0.5.
        Engine.Frame();
        Assert.Equal(KnockoutScenePhase.Crazy, match.knockoutScene.KnockoutScenePhase);
        Assert.True(match.knockoutScene.GAME_PHASE_CRAZY_BGM.isPlaying);
        Assert.False(match.knockoutScene.GAME_PHASE_NORMAL_BGM.isPlaying);
        Engine.Seconds(1f);
        Assert.True(match.knockoutView.crazeTip1.color.a > 0f);
        Color sky = match.knockoutScene.skybox.GetColor("_TopColor");
        Assert.True(sky.r == 1f && sky.g > 0.2f && sky.g < 0.5f, sky.ToString());

        // The human's fall without a killer makes him a spectator at rank 6, last of the six still
        // in. His gold is 2, matching the two falls credited to him, and this rank still counts as
        // promoted.
        human.HelthPoint = 1;
        Fall(human);
        Assert.Equal(GameState.Spectators, match.scene.CurrentGameState);
        Assert.Equal(6, GameController.instance.Rank);
        Assert.Equal(2, GameController.Data.EachGameGetGold);
        Assert.True(match.knockoutView.promotedImg.gameObject.activeSelf);
        Assert.True(match.knockoutGameOver.gameoverGo.activeSelf);
        // After 3 seconds the game-over panel shows the promotion image and the exit button.
        Engine.Seconds(3f);
        Assert.True(match.knockoutGameOver.PromotedSucceedImg.gameObject.activeSelf);
        Assert.True(match.knockoutGameOver.exitBtn.gameObject.activeSelf);

        // Exit loads the Main scene by the next frame and flags the return to the lobby.
        Click(match.knockoutGameOver.exitBtn);
        Engine.Frame();
        Assert.Equal("Main", Engine.SceneName);
        Assert.True(GameController.instance.IsReturnMain);
    }

    [Fact]
    public void MatchStartShowsTheRoundsMapSpawnsEveryoneEquippedAndBringsTheCameraToTheHuman()
    {
        // The controller gets two extra hats. The human owns hat 11 and wears it on role 1002, and
        // role 1002's map is set to round 1.
        GameController controller = MatchScene.Controller(GameMode.Knockout, 1002);
        controller.equipmentRepository.allEquipments.AddRange(new Equipment[] { Hat(11, 2), Hat(12, 3) });
        UserManager.Instance.AddEquipment(11);
        UserManager.Instance.AddRoleEquipment(1002, 11);
        UserManager.Instance.SetRoleMapRound(1002, controller.ChooseMapData.id, 1);
        PlayerManager.playerMaxCount = 4;
        PlayerManager.Instance.InitPlayers();
        // The first AI gets hat 12 directly in its equipment ids.
        PlayerData ai = PlayerManager.Instance.GetPlayers().First(p => p.ally != 1);
        ai.currentEquipmentIds.Add(12);
        bool completed = false;

        // The handler is attached before Start so the end of init can be observed.
        MatchScene match = MatchScene.Build().WithKnockout();
        match.scene.onInitCompleted += () => completed = true;
        match.Start();
        // Right after Start the camera sits at the opening position. One frame later round 1's map
        // is current and the only active one, and the skill button is still hidden.
        Assert.Equal(match.scene.cameraOpeningPos, match.camera.transform.position);
        Engine.Frame();
        Assert.Same(match.maps[1], controller.CurrentMap);
        Assert.Equal(new[] { false, true, false }, match.maps.Select(m => m.gameObject.activeSelf));
        Assert.False(match.skillButton.gameObject.activeSelf);

        // Two seconds in, the camera is at the first spawn point plus the normal vision offset,
        // and init is not complete until the opening has run.
        Engine.Seconds(2f);
        Vector3 firstSpawn = match.maps[1].spawnPositionsTransform.GetChild(0).position;
        Assert.Equal(firstSpawn + match.gameCamera.NormalVision, match.camera.transform.position);
        Assert.False(completed);

        match.RunOpening();
        Assert.True(completed);
        Assert.True(match.skillButton.gameObject.activeSelf);
        // Each body carries its owner's ally and stands at one of the first four spawn points,
        // compared on x and z only, within 0.01.
        List<Vector3> spawns = Enumerable.Range(0, 4).Select(i => match.maps[1].spawnPositionsTransform.GetChild(i).position).ToList();
        foreach (PlayerData p in PlayerManager.Instance.GetPlayers())
        {
            Assert.Equal(p.ally, p.playerObject.ally);
            Vector3 at = p.playerObject.playerRoot.transform.position;
            Assert.Contains(spawns, s => Mathf.Abs(s.x - at.x) < 0.01f && Mathf.Abs(s.z - at.z) < 0.01f);
        }
        PlayerData major = PlayerManager.Instance.GetMajor();
        // Each body wears exactly its owner's equipment: 11 from the saved role and 12 from the
        // ids added to the AI.
        Assert.Equal(new[] { 11 }, major.playerObject.Equipments.Select(e => e.id));
        Assert.Equal(new[] { 12 }, ai.playerObject.Equipments.Select(e => e.id));
        Engine.Seconds(1f);
        // A second later the camera is within 1 unit of the human's position minus his camera
        // offset.
        Assert.InRange(Vector3.Distance(major.playerObject.playerRoot.transform.position - major.playerObject.CameraOffset, match.camera.transform.position), 0f, 1f);
    }

    [Theory]
    [InlineData(2, false, 1, true)]
    [InlineData(8, true, 8, false)]
    public void TheRoundEndsWhenOneIsLeftOrTheHumanIsOutAndIsJudgedAgainstTheVictoryLeague(int count, bool humanOut, int rank, bool promoted)
    {
        // Case (2, false): the human knocks out the only AI, so one player is left and the round
        // ends at rank 1 with 1 gold, the champion image and promotion. Case (8, true): the human
        // is out first and watches as a spectator at rank 8, with no gold and no promotion.
        MatchScene match = Open(count);
        PlayerData human = PlayerManager.Instance.GetMajor();
        PlayerData victim = humanOut ? human : PlayerManager.Instance.GetPlayer(2);
        victim.HelthPoint = 1;
        Fall(victim, humanOut ? null : human);

        Assert.Equal(humanOut ? GameState.Spectators : GameState.End, match.scene.CurrentGameState);
        Assert.Equal(rank, GameController.instance.Rank);
        Assert.Equal(humanOut ? 0 : 1, GameController.Data.EachGameGetGold);
        Assert.Equal(rank == 1, match.knockoutView.championImg.gameObject.activeSelf);
        Assert.Equal(promoted, match.knockoutView.promotedImg.gameObject.activeSelf);
        Assert.Equal(!promoted, match.knockoutView.promoteFailImg.gameObject.activeSelf);
        // The game-over panel's result images and exit button show after 3 seconds, and the return
        // to the lobby is flagged.
        Engine.Seconds(3f);
        Assert.Equal(promoted, match.knockoutGameOver.PromotedSucceedImg.gameObject.activeSelf);
        Assert.Equal(!promoted, match.knockoutGameOver.promotedFailedImg2.gameObject.activeSelf);
        Assert.True(match.knockoutGameOver.exitBtn.gameObject.activeSelf);
        Assert.True(GameController.instance.IsReturnMain);
    }

    [Fact]
    public void EveryThreeExperienceIsALevelThatRaisesStatsAndCutsTheSkillCost()
    {
        MatchScene match = Open(3);
        PlayerData human = PlayerManager.Instance.GetMajor();
        PlayerData ai = PlayerManager.Instance.GetPlayer(2);
        // The stat total before any level: power at 0, plus velocity, plus weight.
        int power = human.Character.GetPower(0) + human.Character.GetVelocity() + human.Character.GetWeight();
        Assert.Equal(20, human.GetSkillEnergyCost());

        // Gold gained becomes experience. Two points are below the 3 a level needs; the third
        // point reaches level 1 with 0 carried over.
        human.onGetGold(human, 2);
        Assert.Equal(0, Bonus(human).Level);
        human.onGetGold(human, 1);
        Assert.Equal(1, Bonus(human).Level);
        Assert.Equal(0, Bonus(human).Exp);
        Assert.True(Bonus(human).PowerLevel >= 1);
        // Level 1 adds 2 to the stat total and cuts the skill cost by 20%, from 20 to 16, shown as
        // "-20%" beside level "1".
        Assert.Equal(power + 2, human.Character.GetPower(0) + human.Character.GetVelocity() + human.Character.GetWeight());
        Assert.Equal(16, human.GetSkillEnergyCost());
        Assert.Equal("1", match.knockoutLevel.leftDownLevelTxt.text);
        Assert.Equal("-20%", match.knockoutLevel.leftDownSkillCDTxt.text);
        Assert.Equal(human.Character.GetPower(0).ToString(), match.knockoutLevel.powerValueTxt.text);

        // Seven experience makes two full levels with 1 left over (7 = 2 × 3 + 1), and the total
        // keeps all 7.
        ai.onGetGold(ai, 7);
        Assert.Equal(2, Bonus(ai).Level);
        Assert.Equal(1, Bonus(ai).Exp);
        Assert.Equal(7, Bonus(ai).ExpTotal);
        // An AI's cost is its AI base cost, times its AI reduction factor once per level (squared
        // here for level 2), times one minus its character's reduction, truncated to an int.
        Assert.Equal((int)(ai.PlayerSkill.EnergyCostAI * (float)System.Math.Pow(ai.PlayerSkill.EnergyCostReduceAI, 2) * (1f - ai.Character.GetEnergyCostReduction())), ai.GetSkillEnergyCostAI());
    }

    [Fact]
    public void TheLiveRankingFollowsHeartsThenLevel()
    {
        MatchScene match = Open(4);
        List<PlayerData> players = PlayerManager.Instance.GetPlayers();
        PlayerData human = PlayerManager.Instance.GetMajor();
        // The human reaches level 1 and player 3 reaches level 2. Player 4 falls without a killer
        // and keeps 2 hearts.
        Bonus(human).AddExp(3);
        Bonus(PlayerManager.Instance.GetPlayer(3)).AddExp(6);
        Fall(PlayerManager.Instance.GetPlayer(4));
        Engine.Frame();

        // The order is by hearts, then by level: 3 (three hearts, level 2), 1 (three, level 1), 2
        // (three, level 0), 4 (two). The held list is reordered in place, and the ranking items
        // follow the same order.
        Assert.Equal(new[] { 3, 1, 2, 4 }, players.Select(p => p.ally));
        RectTransform items = match.knockoutView.rankItemParent;
        Assert.Equal(new[] { 3, 1, 2, 4 }, Enumerable.Range(0, items.childCount).Select(i => items.GetChild(i).GetComponent<RankItem>().ally));
        // The last item shows two visible heart icons, and the first shows level "2".
        Assert.Equal(2, items.GetChild(3).GetComponent<RankItem>().HelthPointItemRenderers.Count(h => h.icon.gameObject.activeSelf));
        Assert.Equal("2", items.GetChild(0).GetComponent<RankItem>().lvTxt.text);
    }

    [Fact]
    public void AFullSkillBarTappedInTheMatchCastsTheHumansSkillThroughTheController()
    {
        MatchScene match = Open(2);
        PlayerData human = PlayerManager.Instance.GetMajor();
        // Energy is raised to exactly the skill cost, and a frame passes before the tap.
        human.AddEnergy(human.GetSkillEnergyCost());
        Engine.Frame();

        Click(match.skillButton.self);
        // 0.2 seconds after the tap the energy is spent and the human's body is in SkillFocus.
        Engine.Seconds(0.2f);

        Assert.Equal(0, human.GetCurrentEnergy());
        Assert.Equal(Player.PlayerState.SkillFocus, human.playerObject.playerState);
    }

    [Fact]
    public void TheHumanWithHeartsLeftWatchesHisCountdownThenPlaysOnFollowedByTheCamera()
    {
        // With three players the human's revive timer is 4 seconds. He falls with three hearts and
        // keeps two.
        MatchScene match = Open(3);
        PlayerData human = PlayerManager.Instance.GetMajor();
        PlayerObject body = human.playerObject;
        Fall(human);
        // The camera position right after the fall, which it must keep while he waits.
        Vector3 held = match.camera.transform.position;

        Assert.Equal(2, human.HelthPoint);
        // While he waits, the skill button is hidden and the countdown images change: item 3 shows
        // at once, item 4 a second later.
        Assert.False(match.skillButton.gameObject.activeSelf);
        Assert.True(match.reviveImage.list[3].gameObject.activeSelf);
        Engine.Seconds(1f);
        Assert.True(match.reviveImage.list[4].gameObject.activeSelf);
        Assert.Equal(held, match.camera.transform.position);

        // At 4.2 seconds his old body is destroyed and a new one stands in its place. The
        // countdown images are all hidden, the skill button is back and the game state is Prepare.
        Engine.Seconds(3.2f);
        Assert.False(body);
        Assert.NotSame(body, human.playerObject);
        Assert.All(match.reviveImage.list, i => Assert.False(i.gameObject.activeSelf));
        Assert.True(match.skillButton.gameObject.activeSelf);
        Assert.Equal(GameState.Prepare, match.scene.CurrentGameState);
        // Three seconds later the camera sits exactly at his new position minus his camera offset.
        Engine.Seconds(3f);
        Assert.Equal(human.playerObject.playerRoot.transform.position - human.playerObject.CameraOffset, match.camera.transform.position);
    }

    [Theory]
    [InlineData(12, 10)]
    [InlineData(7, 6)]
    [InlineData(5, 3)]
    public void AnAIsReviveTimeShrinksWithThePlayersLeftWhileTheHumansStays(int count, int seconds)
    {
        // Only the roster is built, with no match. The first AI's revive timer falls with fewer
        // players (12 gives 10, 7 gives 6, 5 gives 3), while the human's is 4 in each case.
        MatchScene.Controller(GameMode.Knockout, 1002);
        PlayerManager.playerMaxCount = count;
        PlayerManager.Instance.InitPlayers();

        Assert.Equal(seconds, PlayerManager.Instance.GetPlayer(2).DeathReviveTimer);
        Assert.Equal(4, PlayerManager.Instance.GetMajor().DeathReviveTimer);
    }

    [Fact]
    public void InitPlayersMakesTheHumanWithTheChosenRoleThenAIsEachWithAKnockoutBonus()
    {
        // The human picks role 1004, and five players are made in one InitPlayers call, which
        // raises OnPlayerInit once.
        MatchScene.Controller(GameMode.Knockout, 1004);
        PlayerManager.playerMaxCount = 5;
        int raised = 0;
        PlayerManager.Instance.OnPlayerInit += () => raised++;
        PlayerManager.Instance.InitPlayers();

        List<PlayerData> players = PlayerManager.Instance.GetPlayers();
        Assert.Equal(1, raised);
        // Allies run 1 to 5 with the human first, on role 1004 and the user's nickname. All five
        // nicknames differ, each skill id equals its character id, and each bonus carries its
        // owner's ally and is AI for every ally but 1.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, players.Select(p => p.ally));
        Assert.Equal(1004, players[0].Character.ID);
        Assert.Equal(UserManager.Instance.GetUserNick(), players[0].nickName);
        Assert.Equal(5, players.Select(p => p.nickName).Distinct().Count());
        Assert.All(players, p =>
        {
            Assert.Equal(p.Character.ID, p.PlayerSkill.ID);
            Assert.NotNull(Singleton<CharacterManager>.Instance.GetCharacterDataById(p.Character.ID));
            Assert.Equal(p.ally, Bonus(p).Ally);
            Assert.Equal(p.ally != 1, Bonus(p).AI);
        });

        // Scores of 9 for ally 4 and 4 for ally 2 put them first, while the three at 0 keep their
        // order 1, 3, 5. The held list shows the sort, so players[1] is now ally 2, and its rank
        // of 1 means ranks count from 0.
        players[3].totalScore = 9;
        players[1].totalScore = 4;
        PlayerManager.Instance.SortPlayers();
        Assert.Equal(new[] { 4, 2, 1, 3, 5 }, players.Select(p => p.ally));
        Assert.Equal(1, PlayerManager.Instance.GetPlayerRank(players[1]));
    }

    [Fact]
    public void EveryoneRecoversEnergyEachSecondAndAnAICastsHisSkillAtHisAICost()
    {
        MatchScene match = Open(3);
        PlayerData human = PlayerManager.Instance.GetMajor();
        // An AI playing character 1001 is picked. Its energy is set to one below its AI skill
        // cost, and the human's to 100.
        PlayerData ai = PlayerManager.Instance.GetPlayers().First(p => p.ally != 1 && p.Character.ID == 1001);
        // Adding the cost minus the current energy minus one leaves exactly cost − 1.
        ai.AddEnergy(ai.GetSkillEnergyCostAI() - ai.GetCurrentEnergy() - 1);
        human.AddEnergy(100 - human.GetCurrentEnergy());
        int aiEnergy = ai.GetCurrentEnergy();

        // One second adds 1 energy to each. The human reaches 101 and stays Normal, since he does
        // not cast on his own; the AI reaches its cost, casts, drops to 0 and is in SkillFocus.
        Engine.Seconds(1f);
        Assert.Equal(101, human.GetCurrentEnergy());
        Assert.Equal(Player.PlayerState.Normal, human.playerObject.playerState);
        Assert.Equal(0, ai.GetCurrentEnergy());
        Assert.Equal(Player.PlayerState.SkillFocus, ai.playerObject.playerState);
        // A second later the AI is back to Normal with 1 energy regained.
        Engine.Seconds(1f);
        Assert.Equal(Player.PlayerState.Normal, ai.playerObject.playerState);
        Assert.Equal(1, ai.GetCurrentEnergy());
    }
}
