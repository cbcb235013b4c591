/*
 * Drives the point-race mode through ModeScene.Race, whose first argument is the player count. The
 * timings the tests wait for agree with the later arguments being the lengths of the Begin, Crazy
 * and Fight phases. The tests check phase changes with their music, skybox and map effects, kill
 * scoring with rank multipliers and crowns, gold pickups, growing revive waits and shared revive
 * points. They also check the final ranking with the player's rank and earned gold handed to
 * GameController.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PointRaceTests : GameTest
{
    [Fact]
    public void RaceRunsItsPhasesScoresKillsAndEndsWithTheRanking()
    {
        // With phases of 2, 2 and 4 s, the waits below see Crazy at 2 s, still Crazy at 3.2 s,
        // Fight at 4.2 s and End by 8.2 s.
        ModeScene s = ModeScene.Race(4, 2f, 2f, 4f);
        PlayerManager players = PlayerManager.Instance;
        PlayerData major = players.GetMajor();
        PlayerData victim = players.GetPlayers().First(p => p.ally != 1);
        Assert.Equal(PointRaceScenePhase.Begin, s.pointRace.pointRaceScenePhase);
        Assert.True(s.pointRace.GAME_PHASE_BEGIN_BGM.isPlaying);
        Assert.Equal(Color.white, s.pointRace.skybox.GetColor("_TopColor"));
        // One ranking row per player, already present in the Begin phase.
        Assert.Equal(4, ModeScene.Items(s.realTimeRanking.content).Count);

        // A kill in the Begin phase scores 1 and shows the first kill-feedback image.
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
        // The score text shows "1" only here, 1.2 s after the kill was scored, although the
        // ranking showed it at once.
        Assert.Equal("1", s.pointRaceView.scoreTxt.text);
        Color sky = s.pointRace.skybox.GetColor("_TopColor");
        // The Crazy phase turns the sky's top colour from white toward orange, with red at 1 and
        // green between 0.2 and 0.5. The colour is printed if the check fails.
        Assert.True(sky.r == 1f && sky.g > 0.2f && sky.g < 0.5f, sky.ToString());
        Assert.False(victim.playerObject.playerRoot.isDied);
        // By now the victim has revived within 1 unit of one of the map's revive points.
        Assert.Contains(s.Map.GetComponent<PointRaceMap>().revivePlayerPositions, p => Vector3.Distance(p.position, victim.playerObject.playerRoot.transform.position) < 1f);

        Engine.Seconds(1f);
        Assert.Equal(PointRaceScenePhase.Fight, s.pointRace.pointRaceScenePhase);
        Engine.Seconds(4f);
        Assert.Equal(GameState.End, s.match.scene.CurrentGameState);
        Assert.True(s.ranking.panel.activeSelf);
        // OrderByDescending is stable, so players with equal scores keep their GetPlayers order,
        // which must match the ranking panel's order.
        List<PlayerData> ranked = players.GetPlayers().OrderByDescending(p => p.totalScore).ToList();
        Assert.Equal(ranked.Select(p => (p.nickName, p.totalScore.ToString())), ModeScene.Items(s.ranking.content));
        // The rank is 1-based, and the gold earned equals the human's total score.
        Assert.Equal(ranked.IndexOf(major) + 1, GameController.instance.Rank);
        Assert.Equal(major.totalScore, GameController.Data.EachGameGetGold);

        Click(s.ranking.confirmBtn);
        Engine.Frame();
        Assert.Equal("Main", Engine.SceneName);
    }

    [Fact]
    public void FightPhaseKillsOfTheTopThreeScoreNineFiveAndThreeTimesWithCrownsAndRainbows()
    {
        // Begin and Crazy last 0.1 s each, so Fight is reached within the 0.3 s wait and lasts
        // long enough for the rest.
        ModeScene s = ModeScene.Race(4, 0.1f, 0.1f, 20f);
        Engine.Seconds(0.3f);
        Assert.Equal(PointRaceScenePhase.Fight, s.pointRace.pointRaceScenePhase);
        PlayerData major = PlayerManager.Instance.GetMajor();
        List<PlayerData> ais = PlayerManager.Instance.GetPlayers().Where(p => p.ally != 1).ToList();
        // Scores of 300, 200 and 100 make the first three AIs the top three, above the human.
        // UpdateRanking and one frame then give each of them the matching crown clone.
        for (int i = 0; i < 3; i++)
        {
            ais[i].totalScore = 300 - 100 * i;
        }
        s.realTimeRanking.UpdateRanking();
        Engine.Frame();
        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(s.crowns[i].name + "(Clone)", ais[i].playerObject.GetComponentsInChildren<Crown>().Single().name);
        }
        Assert.Empty(major.playerObject.GetComponentsInChildren<Crown>());
        Assert.True(s.wordView.championImg.gameObject.activeSelf);
        // The champion image sits 200 px above the leader's screen point.
        Vector3 above = Camera.main.WorldToScreenPoint(ais[0].playerObject.playerRoot.transform.position) + new Vector3(0f, 200f, 0f);
        Assert.Equal(above, s.wordView.championImg.transform.position);

        int[] gained = new int[3];
        // Killing the top three in rank order gives 9, 5 and 6 points. Each kill also shows the
        // multiplier sprite x9, x5 or x3 in the next feedback slot.
        for (int i = 0; i < 3; i++)
        {
            int before = major.totalScore;
            ModeScene.Kill(ais[i], major);
            gained[i] = major.totalScore - before;
            Assert.Equal(new[] { "x9", "x5", "x3" }[i], s.killFeedback.killFeedbackMultipleImages[i].sprite.name);
        }
        Assert.Equal(new[] { 1 * 9, 1 * 5, 2 * 3 }, gained);
        Assert.Equal(9, SceneObjectPool<FXObjectPool, FXObject>.Instance.all.Count(fx => fx.fXType == FXObject.FXType.Rainbow));
        // The leader's revive wait is 2. After 2.1 s the leader is alive again, still wearing the
        // first crown, because 300 still tops the human's 20.
        Assert.Equal(2, ais[0].DeathReviveTimer);

        Engine.Seconds(2.1f);
        Assert.False(ais[0].playerObject.playerRoot.isDied);
        Assert.Equal(s.crowns[0].name + "(Clone)", ais[0].playerObject.GetComponentsInChildren<Crown>().Single().name);

        // the multipliers fly off one after another, each once it has faded in where it is
        List<RectTransform> icons = s.pointRaceView.killTheFirstThreeScorePrefabs;
        // Each Until waits up to that many seconds. Icon 1 is still at zero when icon 0 has moved,
        // so the icons leave one at a time.
        Assert.True(CombatArena.Until(1f, () => icons[0].anchoredPosition != Vector2.zero));
        Assert.Equal(Vector2.zero, icons[1].anchoredPosition);
        Assert.True(CombatArena.Until(0.5f, () => icons[1].anchoredPosition != Vector2.zero));
    }

    [Fact]
    public void GoldBuffAddsItsScoreToTheRankingAndTheHumansScore()
    {
        ModeScene s = ModeScene.Race(4, 10f);
        PlayerData major = PlayerManager.Instance.GetMajor();
        // Hidden first, so seeing it active afterwards shows that the pickup turned it on.
        s.match.propsView.getGoldBigImg.gameObject.SetActive(false);

        BuffObject gold = SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Get("Gold_Big", BuffObject.BuffType.Gold, GoldBuff.GoldType.Big);
        // Placing the big gold on the human collects it on the next frame. This adds its score of
        // 5, deactivates it, removes it from the map and updates the ranking row at once. The
        // score text catches up after 0.6 s.
        gold.transform.position = major.playerObject.playerRoot.transform.position;
        Engine.Frame();
        Assert.Equal(5, major.totalScore);
        Assert.False(gold.gameObject.activeSelf);
        Assert.Empty(s.Map.BuffObjects);
        Assert.Equal((major.nickName, "5"), ModeScene.Items(s.realTimeRanking.content)[0]);
        Assert.True(s.match.propsView.getGoldBigImg.gameObject.activeSelf);
        Engine.Seconds(0.6f);
        Assert.Equal("5", s.pointRaceView.scoreTxt.text);
    }

    [Fact]
    public void EachReviveTakesASecondLongerUpToFive()
    {
        ModeScene.Race(4, 60f);
        PlayerData ai = PlayerManager.Instance.GetPlayers().First(p => p.ally != 1);
        List<float> waits = new List<float>();
        // Four deaths in a row. Each wait counts frame time until the AI is alive, stopping at 10
        // s if it never revives, and is rounded to whole seconds. The expected 3, 4, 5, 5 shows
        // one extra second per death, capped at 5.
        for (int death = 0; death < 4; death++)
        {
            ModeScene.Kill(ai);
            float waited = Engine.FrameTime;
            while (ai.playerObject.playerRoot.isDied && waited < 10f)
            {
                Engine.Frame();
                waited += Engine.FrameTime;
            }
            waits.Add((float)System.Math.Round(waited));
            // One frame after the revive, before the next Kill.
            Engine.Frame();
        }
        Assert.Equal(new[] { 3f, 4f, 5f, 5f }, waits);
    }

    [Fact]
    public void PlayersRevivingTogetherShareTheOnlyRevivePoint()
    {
        // Built through Controller and PointRace instead of Race so that the maps can be changed
        // before Start.
        MatchScene.Controller(GameMode.PointRace, 1002);
        PlayerManager.playerMaxCount = 3;
        ModeScene s = ModeScene.PointRace();
        // RemoveRange(1, 15) keeps only the first revive point. It throws if a map has fewer than
        // 16 points.
        s.match.maps.ForEach(m => ((PointRaceMap)m).revivePlayerPositions.RemoveRange(1, 15));
        s.Start().RunOpening();
        List<PlayerData> ais = PlayerManager.Instance.GetPlayers().Where(p => p.ally != 1).ToList();
        ais.ForEach(ai => ModeScene.Kill(ai));
        // 3.1 s covers the 3 s first revive wait seen in the test above. Both AIs then stand
        // within 1 unit of the single point.
        Engine.Seconds(3.1f);
        Vector3 point = s.Map.GetComponent<PointRaceMap>().revivePlayerPositions[0].position;
        Assert.All(ais, ai => Assert.True(Vector3.Distance(point, ai.playerObject.playerRoot.transform.position) < 1f));
    }

    [Fact]
    public void TheHumanWalksByTheJoystickAndTheCrazyPhaseDropsPlayOnToTheRanking()
    {
        ModeScene s = ModeScene.Race(4, 0.1f, 26f, 0.1f);
        Transform human = PlayerManager.Instance.GetMajor().playerObject.playerRoot.transform;
        float x = human.position.x;
        // Dragging 60 px to the right from (500, 300) and holding for 0.5 s must move the human
        // more than 1 unit along +x. The mouse button is released afterwards.
        CombatArena.Drag(new Vector2(500f, 300f), new Vector2(560f, 300f));
        Engine.Seconds(0.5f);
        Input.SetMouseButton(0, false);
        Assert.True(human.position.x > x + 1f);

        // After the 26 s Crazy phase the pools hold exactly these objects, in this order, because
        // Assert.Equal compares the sequences item by item.
        Engine.Seconds(26f);
        Assert.True(s.ranking.panel.activeSelf);
        Assert.Equal(new[] { "Bomb", "Pickable" }, SceneObjectPool<MapObjectPool, MapObject>.Instance.all.Select(m => m.name.Replace("(Clone)", "")));
        Assert.Equal(new[] { "SkillBuffObject", "Gold_Small", "SpeedBuffObject" }, SceneObjectPool<BuffObjectPool, BuffObject>.Instance.all.Select(b => b.name.Replace("(Clone)", "")));
        Assert.StartsWith("Plunger", SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance.all.Single().name);
    }

    [Fact]
    public void RankingShowsTheTopTenOfTwelve()
    {
        ModeScene s = ModeScene.Race(12, 0.1f, 0.1f, 0.2f);
        List<PlayerData> all = PlayerManager.Instance.GetPlayers();
        for (int i = 0; i < all.Count; i++)
        {
            // The human scores 7 and the AI with ally a scores 20 - a. Allies 2 to 12 score 18
            // down to 8, so the top ten run from 18 to 9, the human ranks 12th, and the gold
            // earned is 7.
            all[i].totalScore = all[i].ally == 1 ? 7 : 20 - all[i].ally;
        }
        Engine.Seconds(0.5f);
        Assert.True(s.ranking.panel.activeSelf);
        List<(string name, string score)> shown = ModeScene.Items(s.ranking.content);
        Assert.Equal(10, shown.Count);
        Assert.Equal(new[] { "18", "17", "16", "15", "14", "13", "12", "11", "10", "9" }, shown.Select(i => i.score));
        Assert.Equal(12, GameController.instance.Rank);
        Assert.Equal(7, GameController.Data.EachGameGetGold);
    }
}
