/*
 * Checks UI views against simulated time: the kill feedback queue and score text, the revive
 * countdown, the coin timer that follows its holder, the struck-out item's animation and the
 * win/lose tip dialog. Each test builds a scene through ModeScene or MatchScene, fires game events
 * and advances Engine time. It then reads which images are active, which sprites show and in what
 * order callbacks ran.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Utils;
using Xunit;

public class FeedbackViewTests : GameTest
{
    static IEnumerable<int> Shown(List<Image> images)
    {
        // Returns indices rather than images, so expectations can name slots such as 4, 5 and 6 of
        // the countdown.
        return Enumerable.Range(0, images.Count).Where(i => images[i].gameObject.activeSelf);
    }

    [Fact]
    public void KillFeedbackQueuesTheKillsAndScoresThemAndTheReviveImageCountsDown()
    {
        ModeScene s = ModeScene.Race(4, 20f);
        PlayerData major = PlayerManager.Instance.GetMajor();
        // Players whose ally is not 1 are the opponents the major player kills.
        List<PlayerData> ais = PlayerManager.Instance.GetPlayers().Where(p => p.ally != 1).ToList();

        ModeScene.Kill(ais[0], major);
        ModeScene.Kill(ais[1], major);
        // The score counts both kills at once, but the displayed text lags and still reads 0 while
        // the first kill image shows.
        Assert.Equal(2, major.totalScore);
        // Only slot 0 shows for the first kill. The second kill waits its turn and replaces it
        // after 2 s, with no multi-kill image.
        Assert.Equal(new[] { 0 }, Shown(s.killFeedback.killFeedbackImages));
        Assert.Empty(Shown(s.killFeedback.killFeedbackMultipleImages));
        Assert.Equal("0", s.pointRaceView.scoreTxt.text);
        Engine.Seconds(2f);
        Assert.Equal(new[] { 1 }, Shown(s.killFeedback.killFeedbackImages));
        Engine.Seconds(0.6f);
        // By 2.6 s the score text has caught up to 2, and by 4.6 s no kill image remains.
        Assert.Equal("2", s.pointRaceView.scoreTxt.text);
        Engine.Seconds(2f);
        Assert.Empty(Shown(s.killFeedback.killFeedbackImages));

        ModeScene.Kill(major);
        List<Image> countDown = s.match.reviveImage.list;
        // The countdown shows slot 4, then 5, then 6, one per second. After the third second the
        // player is alive again and the camera looks at him.
        Assert.Equal(new[] { 4 }, Shown(countDown));
        Engine.Seconds(1f);
        Assert.Equal(new[] { 5 }, Shown(countDown));
        Engine.Seconds(1f);
        Assert.Equal(new[] { 6 }, Shown(countDown));
        Engine.Seconds(1f);
        Assert.Empty(Shown(countDown));
        Assert.False(major.playerObject.playerRoot.isDied);
        Assert.True(s.match.gameCamera.isLookAtPlayer);
    }

    [Fact]
    public void KOViewShowsTheCoinTimerOverItsHolderEachSecond()
    {
        ModeScene s = ModeScene.Race(1, 20f);
        PlayerObject holder = PlayerManager.Instance.GetMajor().playerObject;
        GoldCoin coin = Engine.Placeholder<GoldCoin>();
        Sprite[] numbers = { new Sprite { name = "3" }, new Sprite { name = "2" }, new Sprite { name = "1" } };
        // The coin's private numbers array is set by reflection, with each sprite named after its
        // digit so assertions can read which one shows.
        typeof(GoldCoin).GetField("numbers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(coin, numbers);
        Activate(coin);
        Engine.Frame();

        Assert.True(coin.Pickup(holder));
        Engine.Seconds(1.6f);
        // Single requires exactly one active Image under the KO view: the timer.
        Image timer = s.koView.GetComponentsInChildren<Image>().Single(i => i.gameObject.activeSelf);
        Assert.Equal("3", timer.sprite.name);
        Transform root = holder.playerRoot.transform;
        // The timer sits at the holder's screen point raised 4 units, and it follows him when he
        // moves 2 units along x.
        Assert.Equal(Camera.main.WorldToScreenPoint(root.position) + new Vector3(0f, 4f, 0f), timer.transform.position);
        root.position += new Vector3(2f, 0f, 0f);
        Engine.Frames(2);
        Assert.Equal(Camera.main.WorldToScreenPoint(root.position) + new Vector3(0f, 4f, 0f), timer.transform.position);
        Engine.Seconds(1f);
        // A second later the first timer image has been destroyed (Unity's == null), and a new one
        // shows the next sprite, 2.
        Assert.True(timer == null);
        Assert.Equal("2", s.koView.GetComponentsInChildren<Image>().Single(i => i.gameObject.activeSelf).sprite.name);
    }

    [Fact]
    public void StruckOutItemShowsTheKnockedOutRoleAndCrossesItOutOnce()
    {
        MatchScene.Controller(GameMode.Knockout, 1002);
        Sprite chick = new Sprite();
        // Registering the sprite at role 1003's path lets SetData load it as the icon.
        Engine.Register("Sprites/Lobby/Role2/1003", chick);
        StruckOutItemRenderer item = Engine.Placeholder<StruckOutItemRenderer>();
        item.rightRedCrossImg.gameObject.SetActive(false);
        item.leftRedCrossImg.gameObject.SetActive(false);
        item.weedOutImg.gameObject.SetActive(false);
        // Data is set before activation; the icon and name text are checked only after activation
        // and one frame.
        item.SetData(new PlayerData { Character = Singleton<CharacterManager>.Instance.GetCharacterDataById(1003) });
        Activate(item);
        Engine.Frame();
        Assert.Same(chick, item.icon.sprite);
        Assert.Equal("被淘汰", item.nameTxt.text);

        List<string> calls = new List<string>();
        item.DoAnim(new Vector2(0f, 100f), () => calls.Add("start"), () => calls.Add("complete"), () => calls.Add("delay"), () => calls.Add("over"));
        // A second DoAnim while the first runs is expected to be ignored, since "again" never
        // appears in calls.
        item.DoAnim(Vector2.zero, () => calls.Add("again"));
        Engine.Seconds(0.6f);
        Assert.Equal(new Vector2(0f, 100f), item.rect.anchoredPosition);
        Assert.True(item.rightRedCrossImg.gameObject.activeSelf && item.leftRedCrossImg.gameObject.activeSelf);
        Engine.Seconds(0.6f);
        // After 1.2 s only start and over have fired, and the crosses, weed-out image and sound
        // are on. Delay and complete come 2.6 s later, once the item has moved to (1000, -50).
        Assert.Equal(new[] { "start", "over" }, calls);
        Assert.True(item.weedOutImg.gameObject.activeSelf);
        Assert.True(item.struckAudio.isPlaying);
        Engine.Seconds(2.6f);
        Assert.Equal(new[] { "start", "over", "delay", "complete" }, calls);
        Assert.Equal(new Vector2(1000f, -50f), item.rect.anchoredPosition);
    }

    [Fact]
    public void TipViewOpensAsWinLoseOrMarathonWithItsButtons()
    {
        MatchScene.Controller(GameMode.Normal, 1002);
        TipView tip = Engine.Placeholder<TipView>();
        Activate(tip);
        Assert.False(tip.panel.activeSelf);
        List<string> calls = new List<string>();

        // Open with false gives the fail layout: yes and no buttons, the FailBg background,
        // ranking shown as 1 and no crown.
        tip.Open(false, "再来一次", false).OnYes(() => calls.Add("yes")).OnNo(() => calls.Add("no"));
        Assert.True(tip.panel.activeSelf);
        Assert.Equal("再来一次", tip.contentTxt.text);
        Assert.True(tip.yesBtn.gameObject.activeSelf && tip.noBtn.gameObject.activeSelf);
        Assert.False(tip.confirmBtn.gameObject.activeSelf);
        Assert.Equal("FailBg", tip.bg.sprite.name);
        Assert.False(tip.crownIcon.gameObject.activeSelf);
        Assert.True(tip.rankingGo.activeSelf);
        Assert.Equal("1", tip.rankingTxt.text);
        Click(tip.yesBtn);
        Click(tip.noBtn);
        Assert.Equal(new[] { "yes", "no" }, calls);

        // After Close the panel is hidden and a click adds nothing, so calls stays at two entries.
        tip.Close();
        Click(tip.yesBtn);
        Assert.False(tip.panel.activeSelf);
        Assert.Equal(2, calls.Count);

        // Open(true) gives the win layout: a single confirm button, FactoryBg, the crown shown and
        // the ranking hidden.
        tip.Open(true).OnConfirm(() => calls.Add("confirm"));
        Assert.True(tip.confirmBtn.gameObject.activeSelf);
        Assert.False(tip.yesBtn.gameObject.activeSelf);
        Assert.Equal("FactoryBg", tip.bg.sprite.name);
        Assert.True(tip.crownIcon.gameObject.activeSelf);
        Assert.False(tip.rankingGo.activeSelf);
        Click(tip.confirmBtn);
        Assert.Equal("confirm", calls.Last());

        tip.standardIcon.gameObject.SetActive(false);
        tip.eliminateIcon.gameObject.SetActive(false);
        // In marathon mode, false shows the eliminate icon, and the board callback fires between
        // 1.4 s and 1.6 s after opening.
        tip.OpenInMarathonMode(false, () => calls.Add("board"));
        Assert.True(tip.eliminateIcon.gameObject.activeSelf);
        Assert.False(tip.standardIcon.gameObject.activeSelf);
        Engine.Seconds(1.4f);
        Assert.Equal("confirm", calls.Last());
        Engine.Seconds(0.2f);
        Assert.Equal("board", calls.Last());
    }
}
