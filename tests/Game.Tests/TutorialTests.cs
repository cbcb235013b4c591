/*
 * Drives each tutorial scene through its script and checks dialog lines, goal texts, physics
 * results, logged battle reports and scene changes. A test builds or opens a scene through
 * TutorialScenes, moves it on with s.Next(), Engine.Frame/Seconds and the input helpers (Drag,
 * Click, Press, Hold, Release), then asserts on what the scene object exposes. Reports reads back
 * the logged battle-map events so the end of each stage can be checked. The Tutorial05 tests share
 * the opened field through Match, Started and HumanOutWith, because a retry rebuilds the scene
 * through its registered factory. The last tests check the dialog, popup, goal and notice printers
 * and GravityBoots on loose pieces built by Pieces.
 */
using System.Linq;
using ByteDance.Union;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Utils;
using Xunit;

public class TutorialTests : GameTest
{
    /// <summary>The tutorial reports (mapid, battleresult) the game sent, in order.</summary>
    static (int, int)[] Reports()
    {
        // Keeps only the events with this name, parses each payload as JSON and reads mapid and
        // battleresult as ints, so Last() in a test is the most recent report. The tests expect
        // mapid 0 to 4 for Tutorial01 to Tutorial05, and battleresult 3 after a cleared stage or 5
        // after a fall or failed run.
        return LGLogManager.Events.Where(e => e.Name == "ohayoo_game_battlemap")
            .Select(e => JObject.Parse(e.Json)).Select(j => ((int)j["mapid"], (int)j["battleresult"])).ToArray();
    }

    [Fact]
    public void Tutorial01CoinThenMannequinsThenTheNextStage()
    {
        Tutorial01Scene s = TutorialScenes.Tutorial01();
        Engine.Frame();
        Vector3 cameraOffset = Camera.main.transform.position - s.Player.playerRoot.transform.position;

        Assert.Equal("Hello", s.Next());
        Assert.Equal("Look around", s.Next());
        // The popup only starts after the "Look around" line, so its text is read once it is
        // running.
        TutorialScenes.Until(() => s.Popup.isRunning);
        Assert.Equal("Drag to move", s.Popup.Get<UnityEngine.UI.Text>("content").text);
        Assert.Equal("Get the coin", s.Next());
        Assert.True(s.Coin.gameObject.activeSelf);
        Assert.True(s.Guide.gameObject.activeSelf);
        Engine.Seconds(0.5f);
        // Half a second in, the arrow over the coin must sit between heights 2.2 and 2.8.
        Assert.InRange(s.CoinArrow.position.y, 2.2f, 2.8f);
        TutorialScenes.Until(() => s.GoalList.Length == 1);
        Assert.Equal(new[] { "Get the coin" }, s.GoalList);

        // Dragging right for 1.5 seconds carries the player past x = 3 and over the coin, which is
        // deactivated; the goal is then shown with the " x" suffix.
        TutorialScenes.Drag(new Vector2(1f, 0f), 1.5f);
        Assert.False(s.Coin.gameObject.activeSelf);
        Assert.True(s.Player.playerRoot.transform.position.x > 3f);
        Assert.Equal(cameraOffset, Camera.main.transform.position - s.Player.playerRoot.transform.position);
        Assert.Equal(new[] { "Get the coin x" }, s.GoalList);

        Assert.Equal("Push them off", s.Next());
        Assert.All(s.Mannequins, m => Assert.True(m.gameObject.activeSelf));
        // A counted goal shows its base text, two spaces, then done/total, so no mannequin has
        // fallen yet.
        Assert.Equal("Push off  0/3", s.GoalList[1]);
        Engine.Seconds(2f);
        // The arrows over the mannequins are expected two seconds after the goal appears, and all
        // of them go away once the player moves at them.
        Assert.All(s.Mannequins, m => Assert.True(m.Get<GameObject>("arrow").activeSelf));
        TutorialScenes.Drag(new Vector2(0f, 1f), 0.6f);
        // After the drag toward +z, mannequin 2 must be moving forward.
        Assert.True(s.Mannequins[2].roosterBody.velocity.z > 0f);
        Assert.All(s.Mannequins, m => Assert.False(m.Get<GameObject>("arrow").activeSelf));
        s.FallCounted(s.Mannequins, "Push off", 3);

        Assert.Equal("Well done", s.Next());
        Assert.True(s.StageClear.activeSelf);
        Engine.Seconds(1f);
        // One second after the clear, the star burst's scale must still lie between 0.1 and 0.55.
        Assert.InRange(s.StarBurst.transform.localScale.x, 0.1f, 0.55f);
        Assert.Equal((0, 3), Reports().Last());
        TutorialScenes.Click(s.NextStage);
        Engine.Frame();
        Assert.Equal("Tutorial02", Engine.SceneName);
        // The next-stage click loads Tutorial02 on the next frame, and the saved tutorial index
        // moves from 0 to 1.
        Assert.Equal(1, Singleton<UserManager>.Instance.GetTutorialIndex());
    }

    [Fact]
    public void Tutorial02SkillKnocksTheCircleAwayThenTheSecondWaveOff()
    {
        Tutorial02Scene s = TutorialScenes.Tutorial02();

        Assert.Equal("Meet the skill", s.Next());
        TutorialScenes.Until(() => s.Popup.isRunning);
        Assert.Equal("Tap it", s.Next());
        // The first wave has five mannequins.
        Assert.Equal(5, s.Mannequins.Count);
        Assert.True(s.Skill.interactable);

        TutorialScenes.Click(s.Skill);
        Engine.Seconds(0.6f);
        Vector3 centre = s.Player.playerRoot.transform.position;
        // A positive dot product between each velocity and the offset from the player means the
        // skill pushes every mannequin away from the player's position.
        Assert.All(s.Mannequins, m => Assert.True(Vector3.Dot(m.roosterBody.velocity, m.transform.position - centre) > 0f));
        // Loops over a copy, so Fall can change s.Mannequins without breaking the loop.
        foreach (Tutorial01Mannequin m in s.Mannequins.ToList())
        {
            s.Fall(m.transform);
        }

        Assert.Equal("Again", s.Next());
        Assert.Equal(new[] { "Knock off  0/4" }, s.GoalList);
        // The second wave leaves 10 mannequins in the list, and its goal counts only to 4.
        Assert.Equal(10, s.Mannequins.Count);
        TutorialScenes.Click(s.Skill);
        Engine.Seconds(0.6f);
        Assert.Contains(s.Mannequins, m => m.roosterBody.velocity.magnitude > 0f);
        s.FallCounted(s.Mannequins.Take(1), "Knock off", 4);
        Engine.Seconds(2f);
        // Two seconds after the second skill use, the player's state is back to Normal.
        Assert.Equal(Player.PlayerState.Normal, s.Player.playerState);
        // Knocks three more off after the first; the extra 1 is passed because one fall has
        // already been counted.
        s.FallCounted(s.Mannequins.Take(3), "Knock off", 4, 1);

        Assert.Equal("Great", s.Next());
        Assert.True(s.StageClear.activeSelf);
        Assert.Equal((1, 3), Reports().Last());
        TutorialScenes.Click(s.NextStage);
        Engine.Frame();
        Assert.Equal("Tutorial03", Engine.SceneName);
        Assert.Equal(2, Singleton<UserManager>.Instance.GetTutorialIndex());
    }

    [Fact]
    public void Tutorial03BombThenMissileThenTheCredits()
    {
        Tutorial03Scene s = TutorialScenes.Tutorial03();
        Engine.Frame();
        float cameraDistance = Vector3.Distance(Camera.main.transform.position, s.Player.playerRoot.transform.position);

        Assert.Equal("Bombs!", s.Next());
        Assert.Equal("Pick it up", s.Next());
        Assert.Equal("Throw it at them", s.Next());
        Assert.Equal(new[] { "Bomb them  0/3" }, s.GoalList);
        Tutorial03Bomb bomb = s.Bomb;
        Tutorial03Mannequin[] mannequins = TutorialScenes.All<Tutorial03Mannequin>();
        Assert.Equal(5, mannequins.Length);

        // The WeaponArrow child marks the bomb until it is picked up.
        Assert.NotNull(bomb.transform.Find("WeaponArrow"));
        // Pressing toward +x reaches the bomb within 0.3 seconds; once it has an owner, the arrow
        // child is gone.
        TutorialScenes.Press(new Vector2(1f, 0f));
        Engine.Seconds(0.3f);
        Assert.True(bomb.HasOwner());
        Assert.Null(bomb.transform.Find("WeaponArrow"));
        TutorialScenes.Hold();
        Engine.Seconds(1f);
        // Holding for one second doubles the camera's distance from the player, checked to 3
        // decimal places.
        Assert.Equal(2f * cameraDistance, Vector3.Distance(Camera.main.transform.position, s.Player.playerRoot.transform.position), 3);
        TutorialScenes.Release();
        // After release the bomb is thrown, which is seen as the bomb losing its parent.
        TutorialScenes.Until(() => bomb.transform.parent == null);
        Engine.Seconds(0.2f);
        // Puts the bomb one unit on the +x side of mannequin 0, so its blast pushes that mannequin
        // toward -x while mannequin 1 stays still.
        bomb.transform.position = mannequins[0].transform.position + new Vector3(1f, 0f, 0f);
        // A destroyed Unity object compares equal to null, so this waits for the explosion to
        // remove the bomb.
        TutorialScenes.Until(() => bomb == null);
        Assert.True(mannequins[0].body.velocity.x < 0f);
        Assert.Equal(Vector3.zero, mannequins[1].body.velocity);
        // A new bomb must be spawned before the rest of the goal is played.
        TutorialScenes.Until(() => s.Bomb != null);
        s.FallCounted(mannequins.Take(3), "Bomb them", 3);

        Assert.Equal("Now a missile", s.Next());
        Assert.Equal("Fire it", s.Next());
        Tutorial03Missile missile = s.Missile;
        Tutorial03Mannequin target = TutorialScenes.All<Tutorial03Mannequin>().First();
        // Lines the target up 3 units past the missile on +x and the player 1.5 units behind it,
        // so a short drag right fires the missile into the target.
        target.transform.position = missile.transform.position + new Vector3(3f, 0f, 0f);
        s.Player.playerRoot.transform.position = missile.transform.position - new Vector3(1.5f, 0f, 0f);
        TutorialScenes.Drag(new Vector2(1f, 0f), 0.15f);
        TutorialScenes.Until(() => missile.exploded);
        Assert.True(target.body.velocity.x > 0f);
        // The goal text here differs from the dialog line, and it counts to 3 again.
        s.FallCounted(TutorialScenes.All<Tutorial03Mannequin>().Take(3), "Missile them", 3);

        Assert.Equal("Wonderful", s.Next());
        Assert.True(s.CreditWindow.activeSelf);
        Assert.Equal((2, 3), Reports().Last());
        TutorialScenes.Click(s.Return);
        Engine.Frame();
        Assert.Equal("Tutorial04", Engine.SceneName);
        Assert.Equal(3, Singleton<UserManager>.Instance.GetTutorialIndex());
    }

    [Fact]
    public void Tutorial03PlayerOrBombFallenOffTheStageIsPutBack()
    {
        Tutorial03Scene s = TutorialScenes.Tutorial03();
        TutorialScenes.Until(() => s.Dialog.isRunning);
        // The player falls while the opening dialog runs; "Oops" is only shown after that line is
        // dismissed and five seconds have passed.
        s.Fall(s.Player.playerRoot.transform);
        s.Next();
        Engine.Seconds(5f);
        Assert.Equal("Oops", s.Next());
        s.Next();
        s.Next();
        Vector3 back = s.Player.playerRoot.transform.position;
        // Once the lines are done, the player must be back within 0.1 of the vertical axis through
        // the origin; height is not checked.
        Assert.InRange(new Vector2(back.x, back.z).magnitude, 0f, 0.1f);
        Tutorial03Bomb bomb = s.Bomb;
        Assert.Equal(s.WeaponSpawnPoints[0].position, bomb.transform.position);

        s.Fall(bomb.transform);
        Engine.Frame();
        // Unity's bool conversion is false for a destroyed object, so a fallen bomb is removed
        // within one frame.
        Assert.False(bomb);
        TutorialScenes.Until(() => s.Bomb != null, 1.6f);
        // The new bomb appears within 1.6 seconds, at the second spawn point and not the first.
        Assert.Equal(s.WeaponSpawnPoints[1].position, s.Bomb.transform.position);
    }

    [Fact]
    public void Tutorial04EveryAIOutWinsTheStage()
    {
        Tutorial04Scene s = TutorialScenes.Tutorial04();
        Transform goal = s.Tutorial.Get<Transform>("centerGoal");
        // Moving the goal marker far left lets the test see it slide in after the dog's line.
        goal.position = new Vector3(-600f, 0f, 0f);

        Assert.Equal("Welcome to the ring", s.Next());
        Assert.Equal("Woof, come on", s.Next());
        TutorialScenes.Until(() => goal.position.x > -600f);
        Engine.Seconds(0.2f);
        // Two-tenths of a second after it starts moving, the marker must be between -400 and -200.
        Assert.InRange(goal.position.x, -400f, -200f);
        TutorialScenes.Until(() => s.GoalList.Length == 1);
        Assert.Equal("Knock them out  0/3", s.GoalList[0]);
        Assert.False(s.Dog.APRController.stopped);
        TutorialScenes.Drag(new Vector2(1f, 0f), 1f);
        Assert.True(s.Player.playerRoot.transform.position.x > 1f);
        // Dragging right for one second moves the player past x = 1 and turns it to face +x,
        // within two decimal places.
        Assert.Equal(1f, s.Player.playerRoot.transform.forward.x, 2);

        s.Fall(s.Dog.playerRoot.transform);
        // A fallen AI's controller is stopped and counts toward the goal.
        Assert.True(s.Dog.APRController.stopped);
        Assert.Equal("Knock them out  1/3", s.GoalList[0]);
        // The remaining players must be these IDs in this order once the dog is out.
        Assert.Equal(new[] { 1002, 1007, 1006 }, s.Tutorial.GetPlayers().Select(p => p.Character.ID));
        s.Fall(s.Horse.playerRoot.transform);
        s.Fall(s.Hippo.playerRoot.transform);
        Assert.Equal("Knock them out  3/3 x", s.GoalList[0]);

        Assert.Equal("You beat us all", s.Next());
        Assert.Equal("You won", s.Next());
        Assert.True(s.StageClear.activeSelf);
        Assert.Equal((3, 3), Reports().Last());
        TutorialScenes.Click(s.NextStage);
        Engine.Frame();
        Assert.Equal("Tutorial05", Engine.SceneName);
        Assert.Equal(4, Singleton<UserManager>.Instance.GetTutorialIndex());
    }

    [Fact]
    public void Tutorial04DropsABombThenAMissileWhileTheFightGoesOn()
    {
        Tutorial04Scene s = TutorialScenes.Tutorial04();
        s.Next();
        s.Next();
        TutorialScenes.Until(() => s.GoalList.Length == 1);
        s.Fall(s.Dog.playerRoot.transform);
        s.Fall(s.Horse.playerRoot.transform);
        // With two AIs out and the hippo's controller stopped, the stage stays open while the
        // timed drops are checked.
        s.Hippo.APRController.stopped = true;

        Engine.Seconds(9.5f);
        // No bomb exists at 9.5 seconds; exactly one exists at 10 seconds, at the item spawn
        // point.
        Assert.Empty(TutorialScenes.All<Tutorial04Bomb>());
        Engine.Seconds(0.5f);
        Tutorial04Bomb bomb = Assert.Single(TutorialScenes.All<Tutorial04Bomb>());
        Assert.Equal(s.ItemSpawnPoint.position, bomb.transform.position);
        Assert.Empty(TutorialScenes.All<Tutorial04Missile>());
        Engine.Seconds(5f);
        // A missile shows up within the next five seconds.
        Assert.Single(TutorialScenes.All<Tutorial04Missile>());
    }

    [Fact]
    public void Tutorial04PandaFallingWithAnAILeftStartsItAgain()
    {
        Tutorial04Scene s = null;
        // The factory stores each new scene in s, so a reload replaces s while first keeps the old
        // one.
        Engine.RegisterScene("Tutorial04", () => s = TutorialScenes.Tutorial04());
        Engine.OpenScene("Tutorial04");
        Tutorial04Scene first = s;
        s.Next();
        s.Next();
        TutorialScenes.Until(() => s.GoalList.Length == 1);
        s.Fall(s.Dog.playerRoot.transform);

        // The player falls while one AI is out and two are left, which ends the run with
        // battleresult 5.
        s.Fall(s.Player.playerRoot.transform);
        Assert.Equal("Ha, you fell", s.Next());
        Assert.Equal((3, 5), Reports().Last());
        Assert.Equal("Try again", s.Next());
        // "Try again" reloads the same scene: s becomes a new scene, the old Tutorial object is
        // destroyed and the dialog starts from its first line.
        TutorialScenes.Until(() => s != first);
        Assert.False(first.Tutorial);
        Assert.Equal("Tutorial04", Engine.SceneName);
        Assert.Equal("Welcome to the ring", s.Next());
    }

    /// <summary>The Tutorial05 scene last loaded (a retry loads it again).</summary>
    Tutorial05Scene opened;

    /// <summary>Opens Tutorial05 and plays it to its match.</summary>
    Tutorial05Scene Match()
    {
        // The saved index is set to 4 first, the value it holds when Tutorial05 is reached in
        // play.
        Singleton<UserManager>.Instance.SetTutorialIndex(4);
        // Each build of Tutorial05 is stored in opened, so after a retry opened is the rebuilt
        // scene.
        Engine.RegisterScene("Tutorial05", () => opened = TutorialScenes.Tutorial05());
        Engine.OpenScene("Tutorial05");
        return Started(opened);
    }

    /// <summary>Clicks through the opening lines until the match has started: 13 players in Tutorial mode, the human on role 1002.</summary>
    static Tutorial05Scene Started(Tutorial05Scene s)
    {
        Assert.Equal("The real match", s.Next());
        Assert.Equal("Thirteen of you", s.Next());
        Assert.Equal("Stay on the floor", s.Next());
        // The player count and major role are read only after the match reports InitCompleted.
        TutorialScenes.Until(() => s.Match.InitCompleted);
        Assert.Equal(GameMode.Tutorial, GameController.instance.GameMode);
        Assert.Equal(13, s.Players.GetPlayers().Count);
        Assert.Equal(1002, s.Players.GetMajor().Character.ID);
        return s;
    }

    [Fact]
    public void Tutorial05LastOneStandingPassesToTheLobby()
    {
        // Main is registered so passing Tutorial05 can load the lobby.
        Engine.RegisterScene("Main", MainSceneBuilder.Build);
        Tutorial05Scene s = Match();

        // Knocks out every player whose ally is not 1; a copy is taken because KnockOut changes
        // the player list.
        foreach (PlayerData ai in s.Players.GetPlayers().Where(p => p.ally != 1).ToList())
        {
            s.KnockOut(ai);
        }
        // Only one player with ally 1 is left, so the 13-player match holds 12 AIs and the human
        // places first.
        Assert.Equal(new[] { 1 }, s.Players.GetPlayers().Select(p => p.ally));
        Assert.Equal(1, GameController.instance.Rank);

        Assert.Equal("You made it", s.Next());
        Assert.True(s.Passed.activeSelf);
        Assert.Equal("Off to the lobby", s.Next());
        Assert.Equal("Have fun", s.Next());
        Assert.Equal("Main", Engine.SceneName);
        Engine.Frame();
        Assert.True(MainView.instance);
        Assert.Empty(Engine.Errors);
        // Passing stores 1984 under TutorialCompleted, moves the index to 5 and logs mapid 4 with
        // battleresult 3.
        Assert.Equal(1984, PlayerPrefs.GetInt("TutorialCompleted"));
        Assert.Equal(5, Singleton<UserManager>.Instance.GetTutorialIndex());
        Assert.Equal((4, 3), Reports().Last());
    }

    /// <summary>Plays Tutorial05 to the match and knocks out AIs until the given number is left, then the human.</summary>
    Tutorial05Scene HumanOutWith(int aisLeft)
    {
        Tutorial05Scene s = Match();
        // Skip keeps the first aisLeft AIs: with 12 AIs and aisLeft 3, nine are knocked out, then
        // the human.
        foreach (PlayerData ai in s.Players.GetPlayers().Where(p => p.ally != 1).Skip(aisLeft).ToList())
        {
            s.KnockOut(ai);
        }
        s.KnockOut(s.Players.GetMajor());
        return s;
    }

    [Fact]
    public void Tutorial05HumanOutWithThreeLeftStillPasses()
    {
        Tutorial05Scene s = HumanOutWith(3);

        // With three AIs left and the human out, three players remain, and the run still counts as
        // passed.
        Assert.Equal(3, s.Players.GetPlayers().Count);
        Assert.Equal("You made it", s.Next());
        Assert.True(s.Passed.activeSelf);
        s.Next();
        s.Next();
        Assert.Equal("Main", Engine.SceneName);
        Assert.Equal(1984, PlayerPrefs.GetInt("TutorialCompleted"));
        Assert.Equal(5, Singleton<UserManager>.Instance.GetTutorialIndex());
    }

    [Fact]
    public void Tutorial05HumanOutWithFourLeftFailsAndStartsAgain()
    {
        // With four AIs left the human is out too early, so the run fails.
        Tutorial05Scene s = HumanOutWith(4);

        Assert.Equal("Out too early", s.Next());
        Assert.True(s.Failed.activeSelf);
        Assert.False(s.Passed.activeSelf);
        Assert.Equal((4, 5), Reports().Last());
        // Waits for the old Tutorial to be destroyed by the reload; the index stays 4 and
        // TutorialCompleted reads 0.
        TutorialScenes.Until(() => !s.Tutorial);
        Assert.Equal("Tutorial05", Engine.SceneName);
        Assert.NotNull(GameObject.Find("Tutorial05"));
        Assert.Equal(4, Singleton<UserManager>.Instance.GetTutorialIndex());
        Assert.Equal(0, PlayerPrefs.GetInt("TutorialCompleted"));
        // The rebuilt scene must replay the opening lines and match from the start.
        Started(opened);
    }

    [Fact]
    public void Tutorial06ShowsTheLobbyDialogsOnceAfterTutorial05()
    {
        // The stored 1984 makes Tutorial06 show the lobby dialogs over the high-contrast
        // background; the scene then resets the value to 0.
        PlayerPrefs.SetInt("TutorialCompleted", 1984);
        Tutorial06Scene s = TutorialScenes.Tutorial06();

        Assert.True(s.HighContrastBg.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("TutorialCompleted"));
        Assert.Equal("This is the lobby", s.Next());
        Assert.Equal("Pick a role", s.Next());
        Assert.Equal("Start a match", s.Next());
        Assert.False(s.HighContrastBg.activeSelf);

        // A second build finds 0 stored, so after one second neither the background nor the dialog
        // is showing.
        s = TutorialScenes.Tutorial06();
        Engine.Seconds(1f);
        Assert.False(s.HighContrastBg.activeSelf);
        Assert.False(s.Dialog.isRunning);
    }

    [Fact]
    public void Tutorial01PlayerFallingIsPutBackWithTheFallenText()
    {
        Tutorial01Scene s = TutorialScenes.Tutorial01();
        s.Next();
        s.Next();
        s.Next();
        TutorialScenes.Until(() => s.GoalList.Length == 1);

        s.Fall(s.Player.playerRoot.transform);
        // A fall during the first goal hides the joystick and holds the player in SkillFocus until
        // "Careful!" is dismissed.
        Assert.False(s.JoyStick.activeSelf);
        Assert.Equal(Player.PlayerState.SkillFocus, s.Player.playerState);
        Assert.Equal("Careful!", s.Next());
        // The player is put back within 0.1 of (0, 1, 0) and battleresult 5 is logged for mapid 0.
        Assert.InRange(Vector3.Distance(new Vector3(0f, 1f, 0f), s.Player.playerRoot.transform.position), 0f, 0.1f);
        Assert.Equal((0, 5), Reports().Last());
        Assert.True(s.JoyStick.activeSelf);
        Assert.Equal(Player.PlayerState.Normal, s.Player.playerState);
    }

    static Lesson Pieces()
    {
        Lesson s = new Lesson();
        TutorialScenes.Camera(new Vector3(0f, 10f, -8f));
        Transform player = new GameObject("PlayerRoot").transform;
        player.position = new Vector3(0f, 1f, 4f);
        TutorialScenes.Pieces(s, player);
        return s;
    }

    [Fact]
    public void DialogPrinterShowsALineUntilTheDialogIsClicked()
    {
        Lesson s = Pieces();

        s.Dialog.Print("Hi there", null);
        Assert.True(s.Dialog.gameObject.activeSelf);
        Assert.Equal("Hi there", s.Line);
        // An unclicked line stays up; two seconds later the dialog is still running.
        Engine.Seconds(2f);
        Assert.True(s.Dialog.isRunning);
        TutorialScenes.Click(s.DialogButton);
        Engine.Frame();
        Assert.False(s.Dialog.isRunning);
        Assert.False(s.Dialog.gameObject.activeSelf);

        AudioClip clip = Resources.Load<AudioClip>("Audio/Dialog");
        // With two lines and clips, a click moves on to the second line, and Next then closes the
        // dialog.
        s.Dialog.Print(new[] { "Two", "Lines" }, new[] { clip, clip });
        Assert.Equal("Two", s.Line);
        TutorialScenes.Click(s.DialogButton);
        TutorialScenes.Until(() => s.Line == "Lines");
        s.Next();
        Assert.False(s.Dialog.gameObject.activeSelf);

        s.Dialog.Print("One", null);
        // Printing while a dialog runs throws InvalidOperationException and leaves the first line
        // shown.
        Assert.Throws<System.InvalidOperationException>(() => s.Dialog.Print("Two", null));
        Assert.Equal("One", s.Line);
    }

    [Fact]
    public void PopupPrinterSlidesInThenFadesOut()
    {
        Lesson s = Pieces();
        PopupPrinter popup = s.Popup;
        // Sets the hide positions so the slide can be measured: the background starts at -500, the
        // content at -800.
        popup.Get<Transform>("hidePosition").position = new Vector3(-500f, 0f, 0f);
        popup.Get<Transform>("leftHiddenPosition").position = new Vector3(-800f, 0f, 0f);
        Transform background = popup.Get<UnityEngine.UI.Image>("background").transform;
        UnityEngine.UI.Image content = popup.Get<UnityEngine.UI.Image>("contentImage");
        Engine.Frames(2);
        Assert.False(popup.gameObject.activeSelf);
        Assert.Equal(-500f, background.position.x);

        popup.Print("Drag to move");
        Assert.True(popup.gameObject.activeSelf);
        Engine.Seconds(1f);
        // After one second the background is partway from -500 toward 0 and the content partway
        // from -800.
        Assert.InRange(background.position.x, -400f, -100f);
        Assert.InRange(content.transform.position.x, -700f, -100f);
        Engine.Seconds(1.2f);
        // By 2.2 seconds both have reached the origin; 1.5 seconds later the content is halfway
        // through fading.
        Assert.Equal(Vector3.zero, background.position);
        Assert.Equal(Vector3.zero, content.transform.position);
        Engine.Seconds(1.5f);
        Assert.InRange(content.color.a, 0.1f, 0.9f);
        TutorialScenes.Until(() => !popup.isRunning);
        Assert.False(popup.gameObject.activeSelf);
        // Once finished the popup is hidden, and the background's alpha is back at 1 for the next
        // print.
        Assert.Equal(1f, popup.Get<UnityEngine.UI.Image>("background").color.a);

        // With content set to null the popup still slides in, and it must finish within five
        // seconds.
        popup.Set("content", null).Print();
        Engine.Seconds(1f);
        Assert.InRange(background.position.x, -400f, -100f);
        TutorialScenes.Until(() => !popup.isRunning, 5f);
    }

    [Fact]
    public void GoalPrinterCrossesOffOrCountsUpAGoal()
    {
        Lesson s = Pieces();
        TutorialGoal coin = new TutorialGoal { baseText = "Get the coin", goalType = TutorialGoalType.Single, stepCount = 1 };
        TutorialGoal push = new TutorialGoal { baseText = "Push off", goalType = TutorialGoalType.MultiSteps, stepCount = 2 };
        s.Goals.Init();
        s.Goals.AppendGoal(coin);
        s.Goals.AppendGoal(push);
        // A Single goal shows only its base text; a MultiSteps goal adds two spaces and
        // 0/stepCount.
        Assert.Equal(new[] { "Get the coin", "Push off  0/2" }, s.GoalList);

        s.Goals.CompleteGoal(push);
        Assert.Equal("Push off  1/2", s.GoalList[1]);
        // At 1/2 the counted goal is not complete yet.
        Assert.False(s.Goals.IsCompleted(push));
        s.Goals.CompleteGoal(push);
        // A third completion stays at 2/2, and completing a goal that was never appended leaves
        // the list unchanged.
        s.Goals.CompleteGoal(push);
        s.Goals.CompleteGoal(coin);
        s.Goals.CompleteGoal(new TutorialGoal { baseText = "Not listed", goalType = TutorialGoalType.Single });
        Assert.Equal(new[] { "Get the coin x", "Push off  2/2 x" }, s.GoalList);
        Assert.True(s.Goals.IsCompleted(push));
    }

    [Fact]
    public void OverPlayerPopupShowsItsNoticeOverThePlayer()
    {
        Lesson s = Pieces();
        UnityEngine.UI.Image notice = s.Notice.Get<UnityEngine.UI.Image>("noticeImage");
        UnityEngine.UI.Image cross = s.Notice.Get<UnityEngine.UI.Image>("crossSprite");
        notice.gameObject.SetActive(false);
        cross.gameObject.SetActive(false);

        s.Notice.ShowNotice();
        Assert.True(s.Notice.gameObject.activeSelf && notice.gameObject.activeSelf);
        // The notice is placed at the screen point of (0, 6, 4), five units above the player root
        // from Pieces.
        Assert.Equal(Camera.main.WorldToScreenPoint(new Vector3(0f, 6f, 4f)), notice.transform.position);
        Assert.False(cross.gameObject.activeSelf);
        Engine.Seconds(0.6f);
        // The cross appears 0.6 seconds after the notice, not with it.
        Assert.True(cross.gameObject.activeSelf);
        TutorialScenes.Until(() => !s.Notice.isRunning);
        Assert.False(s.Notice.gameObject.activeSelf);
        Assert.False(notice.gameObject.activeSelf);
        // When it closes, notice and cross are hidden and the notice's alpha is back at 1.
        Assert.Equal(1f, notice.color.a);
    }

    [Fact]
    public void GravityBootsKeepTheWearerMovingWhileTouchingACollider()
    {
        TutorialScenes.Game();
        TutorialScenes.Camera(new Vector3(0f, 10f, -8f));
        new GameObject("AudioController").AddComponent<AudioController>();
        PlayerObject player = TutorialScenes.Character(1002, Vector3.zero);
        player.ally = 1;
        player.SetPlayerData(new PlayerData { Character = new ObjectProperty { VelocityLevel = 7 } });
        // Puts the boots on APR body 11, which is linked to the player through mortalAnimal.
        GameObject foot = player.APRController.APR_Bodies[11].gameObject;
        foot.AddComponent<GravityBoots>().Set("mortalAnimal", player);
        new GameObject("JoyStick").AddComponent<VariableJoystick>();
        // The 20-wide box centred 9 units to the right spans from 1 unit left of the foot to 19
        // units right, so the foot starts touching it.
        GameObject wall = TutorialScenes.Box("WallCollider", foot.transform.position + new Vector3(9f, 0f, 0f), new Vector3(20f, 4f, 1f));

        TutorialScenes.Drag(new Vector2(1f, 0f), 0.2f);
        // While touching the collider, the drag switches on bruteForceMoveMode and moves the
        // player past x = 0.5.
        Assert.True(player.bruteForceMoveMode);
        float x = player.playerRoot.transform.position.x;
        Assert.True(x > 0.5f);

        // Lifting the wall 50 units up ends the contact, so the next drag leaves the mode off and
        // x is exactly unchanged.
        wall.transform.position = new Vector3(0f, 50f, 0f);
        TutorialScenes.Drag(new Vector2(1f, 0f), 0.2f);
        Assert.False(player.bruteForceMoveMode);
        Assert.Equal(x, player.playerRoot.transform.position.x);
    }
}
