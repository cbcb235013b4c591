/*
 * Checks how the game enters a match from the video-recording and training views. Each test builds
 * a controller with MatchScene.Controller. PointRaceScene registers the PointRace scene's loader
 * and a four-player cap before a view is activated. The tests then advance time and assert on the
 * loaded scene name, controller flags, the drawn role and PlayerManager's players.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;

public class EntryTests : GameTest
{
    static void PointRaceScene()
    {
        // The training test relies on this cap when it expects exactly four players.
        PlayerManager.playerMaxCount = 4;
        Engine.RegisterScene("PointRace", () => ModeScene.PointRace().Start());
    }

    [Fact]
    public void VideoRecordingStartsAPointRaceWithARandomRoleAfterTwoSeconds()
    {
        GameController controller = MatchScene.Controller(GameMode.None, 0);
        PointRaceScene();
        VideoRecordingView view = Engine.Placeholder<VideoRecordingView>();
        Activate(view);

        Engine.Seconds(1.2f);
        // At 1.2 s the countdown shows "1", and the recording flag and PointRace mode are already
        // set. The scene loads by 2.2 s.
        Assert.Equal("1", view.timerTxt.text);
        Assert.Equal(GameMode.PointRace, controller.GameMode);
        Assert.True(controller.IsVedioRecording);
        Engine.Seconds(1f);
        Assert.Equal("PointRace", Engine.SceneName);
        Engine.Seconds(0.5f);
        PlayerData major = PlayerManager.Instance.GetMajor();
        // The major player's role is the one the controller drew.
        Assert.Equal(controller.ChooseModeID, major.playerObject.GetData().ID);
        // During recording, the game-over countdown and the live ranking panel stay hidden.
        Assert.False(PointRaceView.instance.gameOverCountDownTxt.gameObject.activeSelf);
        Assert.False(RealTimeRankingView.instance.panel.activeSelf);
    }

    [Fact]
    public void VideoRecordingOnlyDrawsRolesThatCharacterManagerDefines()
    {
        GameController controller = MatchScene.Controller(GameMode.None, 0);
        // Twenty-four separate draws are each checked against the roles that CharacterManager
        // knows.
        for (int i = 0; i < 24; i++)
        {
            Activate(Engine.Placeholder<VideoRecordingView>());
            Engine.Frame();
            Assert.NotNull(Singleton<CharacterManager>.Instance.GetCharacterDataById(controller.ChooseModeID));
        }
    }

    [Fact]
    public void TrainingLoadsTheChosenSceneAsAPointRaceWithStandingAIs()
    {
        GameController controller = MatchScene.Controller(GameMode.None, 1002);
        PointRaceScene();
        TrainingModeView view = Engine.Placeholder<TrainingModeView>();
        view.dropdown.options = new List<Dropdown.OptionData> { new Dropdown.OptionData { text = "Knockout" }, new Dropdown.OptionData { text = "PointRace" } };
        Activate(view);

        // Index 1 selects the "PointRace" option.
        view.dropdown.onValueChanged.Invoke(1);
        Engine.Frame();
        Assert.Equal("PointRace", Engine.SceneName);
        Assert.True(controller.IsTraining);
        Assert.Equal(GameMode.PointRace, controller.GameMode);
        Engine.Seconds(0.5f);
        List<PlayerData> players = PlayerManager.Instance.GetPlayers();
        Assert.Equal(4, players.Count);
        // Every player not on ally 1 has its agent disabled, so it stands still.
        Assert.All(players.Where(p => p.ally != 1), p => Assert.False(p.playerObject.GetAgent().enabled));
    }
}
