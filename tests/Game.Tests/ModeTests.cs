/*
 * Exercises the Normal, Marathon and ArenaCompetition modes end to end. Each test first calls
 * MatchScene.Controller for a mode and then builds a ModeScene. Some tests tune the map's timers
 * before Start().RunOpening(). The tests then advance time or frames and assert on the player
 * list, the game state and the tip or ranking panels. The map fields are written between Brawl()
 * and Start(), so the tuned values are in place when the opening runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ModeTests : GameTest
{
    /// <summary>
    /// Passes the mode and 1002 to MatchScene.Controller and sets playerMaxCount to 3. The brawl
    /// tests still see a fourth player, with ally 4, once the map shows one extra AI, so this cap
    /// does not bound that total.
    /// </summary>
    static void Controller(GameMode mode)
    {
        MatchScene.Controller(mode, 1002);
        PlayerManager.playerMaxCount = 3;
    }

    [Fact]
    public void NormalBrawlDropsBlocksPropsAndAIsTakesTheDeadOutAndEndsWithTheTip()
    {
        Controller(GameMode.Normal);
        ModeScene s = ModeScene.Brawl();
        GameMap map = s.match.maps[0];
        // Block00 keeps its own fall settings. Every other block falls automatically at speed 10,
        // so a twinkling block is gone within the one second waited after the twinkle check.
        List<HexagonBlock> blocks = map.fallHexagonBlocks.Where(b => b.name != "Block00").ToList();
        blocks.ForEach(b => b.fallType = HexagonBlock.FallType.Auto);
        blocks.ForEach(b => b.fallSppd = 10f);
        // The timings all land inside the 0.6 s wait below. Twinkling starts by 0.5 s, the power
        // buff shows at 0.5 s and the AI appears by 0.2 + 0.2 = 0.4 s. fallCount 2 is why exactly
        // two blocks twinkle.
        map.fallTimer = 1f;
        map.twinkleTipTimer = 0.5f;
        map.fallCount = 2;
        map.showPowerBuffCount = 1;
        map.showPowerBuffTimer = 0.5f;
        map.showAICount = 1;
        map.showAITimer = 0.2f;
        map.showAIDelay = 0.2f;
        s.Start().RunOpening();

        Engine.Seconds(0.6f);
        Assert.Equal(4, PlayerManager.Instance.GetPlayers().Count);
        Assert.Single(map.BuffObjects);
        List<HexagonBlock> twinkling = blocks.Where(b => b.IsTwinkleing).ToList();
        Assert.Equal(2, twinkling.Count);
        Vector3 buff = map.BuffObjects[0].transform.position;
        // Finds the block under the buff by matching x and z within 0.01. The next assertion
        // expects a block carrying a buff not to be picked to fall.
        HexagonBlock under = map.fallHexagonBlocks.Single(b => Mathf.Abs(b.transform.position.x - buff.x) < 0.01f && Mathf.Abs(b.transform.position.z - buff.z) < 0.01f);
        Assert.DoesNotContain(under, twinkling);
        Engine.Seconds(1f);
        // Unity's overloaded == reports a destroyed object as null, so this checks that the fallen
        // blocks were destroyed.
        Assert.All(twinkling, b => Assert.True(b == null));

        // ToList snapshots the AIs first, because each Kill removes that player from the manager
        // and would otherwise change the sequence being walked.
        foreach (PlayerData ai in PlayerManager.Instance.GetPlayers().Where(p => p.ally != 1).ToList())
        {
            // Checked before every kill: the game stays in Prepare while any AI is left, and it
            // reaches End only after the last one dies.
            Assert.Equal(GameState.Prepare, s.match.scene.CurrentGameState);
            PlayerObject body = ai.playerObject;
            ModeScene.Kill(ai);
            Assert.Null(PlayerManager.Instance.GetPlayer(ai.ally));
            Assert.True(body == null);
        }
        Assert.Equal(GameState.End, s.match.scene.CurrentGameState);
        Assert.True(s.tipView.panel.activeSelf);
        Assert.True(s.tipView.crownIcon.gameObject.activeSelf);
        Assert.False(CharacterControlView.instance.punchBtn.gameObject.activeSelf);
        Assert.False(s.wordView.gameObject.activeSelf);
        // After one frame, the confirm button on the win tip leads back to the Main scene.
        Click(s.tipView.confirmBtn);
        Engine.Frame();
        Assert.Equal("Main", Engine.SceneName);
    }

    [Fact]
    public void HumanKnockedOutByAnAIWhoJoinedLaterLosesWithHisPlace()
    {
        Controller(GameMode.Normal);
        ModeScene s = ModeScene.Brawl();
        GameMap map = s.match.maps[0];
        map.showAICount = 1;
        map.showAIDelay = 0.1f;
        s.Start().RunOpening();
        Engine.Seconds(0.3f);
        // The AI that joined is last in the list. Its ally is 4 because numbering continues after
        // the starting players.
        PlayerData joined = PlayerManager.Instance.GetPlayers().Last();
        Assert.Equal(4, joined.ally);

        // Kill takes the victim first and the killer second. Losing the human ends the game at
        // once, without the crown. rankingTxt shows "4", the human's place among the four players,
        // including the AI that joined.
        ModeScene.Kill(PlayerManager.Instance.GetMajor(), joined);
        Assert.Equal(GameState.End, s.match.scene.CurrentGameState);
        Assert.Null(PlayerManager.Instance.GetMajor());
        Assert.True(s.tipView.panel.activeSelf);
        Assert.False(s.tipView.crownIcon.gameObject.activeSelf);
        Assert.Equal("4", s.tipView.rankingTxt.text);
    }

    [Fact]
    public void MarathonCountsArrivalsPutsTheFallenBackAndRanksByTimeWhenTheHumanArrives()
    {
        Controller(GameMode.Marathon);
        ModeScene s = ModeScene.Marathon(3).Start().RunOpening();
        PlayerData major = PlayerManager.Instance.GetMajor();
        // Marathon(3) needs three arrivals, shown as arrived/needed.
        Assert.Equal("0/3", s.marathonView.standardTxt.text);

        // Waits up to 250 frames for two arrivals, then one more frame so the view text catches
        // up.
        for (int i = 0; i < 250 && s.Map.ReachingCount < 2; i++)
        {
            Engine.Frame();
        }
        Engine.Frame();
        Assert.Equal("2/3", s.marathonView.standardTxt.text);
        Assert.False(s.tipView.panel.activeSelf);

        Vector3 stood = major.playerObject.playerRoot.transform.position;
        // In Marathon a kill does not leave the player dead. The player is moved 5 units on x and
        // on z toward and across zero, and raised more than 5. For example, x 12 becomes 7 and x
        // -3 becomes 2.
        ModeScene.Kill(major);
        Vector3 back = major.playerObject.playerRoot.transform.position;
        Assert.False(major.playerObject.playerRoot.isDied);
        Assert.Equal(stood.x + (stood.x > 0 ? -5f : 5f), back.x, 2);
        Assert.Equal(stood.z + (stood.z > 0 ? -5f : 5f), back.z, 2);
        Assert.True(back.y > stood.y + 5f);

        Engine.Seconds(1f);
        // Teleporting the human onto the target area counts the third arrival on the next frame.
        // That shows the tip with the standard icon, and 2 s later the game ends with the ranking.
        major.playerObject.playerRoot.transform.position = s.Map.marathonTargetArea.transform.position;
        Engine.Frame();
        Assert.Equal("3/3", s.marathonView.standardTxt.text);
        Assert.True(s.tipView.panel.activeSelf);
        Assert.True(s.tipView.standardIcon.gameObject.activeSelf);
        Engine.Seconds(2f);
        Assert.Equal(GameState.End, s.match.scene.CurrentGameState);
        Assert.True(s.ranking.panel.activeSelf);
        List<RankItem> items = s.ranking.content.GetComponentsInChildren<RankItem>().ToList();
        // The human arrived last, so it is the third row. Its score is marathonCostTimer cut to a
        // whole number by the int cast, for example 7.9 becomes "7".
        Assert.Equal(major.nickName, items[2].nickNameTxt.text);
        Assert.Equal(((int)major.marathonCostTimer).ToString(), items[2].scoreTxt.text);
        Click(s.ranking.confirmBtn);
        Engine.Frame();
        Assert.Equal("Main", Engine.SceneName);
    }

    [Fact]
    public void ArenaKillGivesTheKillerAPointAndTheVictimRevivesAtOnce()
    {
        Controller(GameMode.ArenaCompetition);
        ModeScene s = ModeScene.Brawl().Start().RunOpening();
        PlayerData major = PlayerManager.Instance.GetMajor();
        PlayerData victim = PlayerManager.Instance.GetPlayers().First(p => p.ally != 1);
        PlayerObject body = victim.playerObject;

        // In the arena a kill scores a point and shows in the real-time ranking at once. The old
        // body is destroyed and a new living one replaces it. The player stays in the list, still
        // 3, and the game stays in Prepare.
        ModeScene.Kill(victim, major);
        Assert.Equal(1, major.totalScore);
        Assert.Equal((major.nickName, "1"), ModeScene.Items(s.realTimeRanking.content)[0]);
        Assert.True(body == null);
        Assert.NotNull(victim.playerObject);
        Assert.False(victim.playerObject.playerRoot.isDied);
        Assert.Equal(3, PlayerManager.Instance.GetPlayers().Count);
        Assert.Equal(GameState.Prepare, s.match.scene.CurrentGameState);
    }
}
