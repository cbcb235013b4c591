using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Utils;
using Xunit;

public class PointRaceTests : GameTest
{
    static ModeScene Race(float begin = 2f, float crazy = 2f, float fight = 4f)
    {
        MatchScene.Controller(GameMode.PointRace, 1002);
        PlayerManager.playerMaxCount = 4;
        ModeScene s = ModeScene.PointRace();
        s.pointRace.GAME_PHASE_BEGIN = begin;
        s.pointRace.GAME_PHASE_CRAZY = crazy;
        s.pointRace.GAME_PHASE_FIGHT = fight;
        return s.Start().RunOpening();
    }

    [Fact]
    public void RaceRunsItsPhasesScoresKillsAndEndsWithTheRanking()
    {
        ModeScene s = Race();
        PlayerManager players = PlayerManager.Instance;
        PlayerData major = players.GetMajor();
        PlayerData victim = players.GetPlayers().First(p => p.ally != 1);
        Assert.Equal(PointRaceScenePhase.Begin, s.pointRace.pointRaceScenePhase);
        Assert.True(s.pointRace.GAME_PHASE_BEGIN_BGM.isPlaying);
        Assert.Equal(Color.white, s.pointRace.skybox.GetColor("_TopColor"));
        Assert.Equal(4, ModeScene.Items(s.realTimeRanking.content).Count);

        ModeScene.Kill(victim, major);
        Assert.Equal(1, major.totalScore);
        Assert.Equal((major.nickName, "1"), ModeScene.Items(s.realTimeRanking.content)[0]);
        Assert.True(s.killFeedback.killFeedbackImages[0].gameObject.activeSelf);
        Engine.Seconds(2f);
        Assert.Equal(PointRaceScenePhase.Crazy, s.pointRace.pointRaceScenePhase);
        Assert.True(s.pointRace.IsCraze);
        Assert.True(s.pointRace.GAME_PHASE_CRAZY_BGM.isPlaying);
        Assert.False(s.pointRace.GAME_PHASE_BEGIN_BGM.isPlaying);
        Assert.True(s.Map.mainHex.IsTwinkleing);
        Assert.Equal(1, s.Map.showBombCount);
        Engine.Seconds(1.2f);
        Assert.Equal("1", s.pointRaceView.scoreTxt.text);
        Color sky = s.pointRace.skybox.GetColor("_TopColor");
        Assert.True(sky.r > 0.5f && sky.g == 0f, sky.ToString());
        Assert.False(victim.playerObject.playerRoot.isDied);
        Assert.Contains(s.Map.GetComponent<PointRaceMap>().revivePlayerPositions, p => Vector3.Distance(p.position, victim.playerObject.playerRoot.transform.position) < 1f);

        Engine.Seconds(1f);
        Assert.Equal(PointRaceScenePhase.Fight, s.pointRace.pointRaceScenePhase);
        Engine.Seconds(4f);
        Assert.Equal(GameState.End, s.match.scene.CurrentGameState);
        Assert.True(s.ranking.panel.activeSelf);
        List<PlayerData> ranked = players.GetPlayers().OrderByDescending(p => p.totalScore).ToList();
        Assert.Equal(ranked.Select(p => (p.nickName, p.totalScore.ToString())), ModeScene.Items(s.ranking.content));
        Assert.Equal(ranked.IndexOf(major) + 1, GameController.instance.Rank);
        Assert.Equal(major.totalScore, GameController.Data.EachGameGetGold);

        Click(s.ranking.confirmBtn);
        Engine.Frame();
        Assert.Equal("Main", Engine.SceneName);
    }
}
