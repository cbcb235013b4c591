/*
 * These tests open the Login scene through SdkScenes and check the SDK side of the game. At a cold
 * start, they check the user id handed to LGLogManager and the init lines written to the console.
 * They also check money-flow events, parsed as JSON, and the rewarded and full-screen ad
 * singletons, whose callbacks show up as toasts and gold changes. The Engine.Frames counts decide
 * how far an ad has got through loading, showing, reward and close when an assert runs.
 */
using System.Linq;
using ByteDance.Union;
using Management.AD;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using static SdkScenes;

public class SdkTests : GameTest
{
    static JObject[] MoneyFlow()
    {
        // Keeps only events named ohayoo_game_moneyflow and parses each Json payload, in logging
        // order.
        return LGLogManager.Events.Where(e => e.Name == "ohayoo_game_moneyflow").Select(e => JObject.Parse(e.Json)).ToArray();
    }

    [Fact]
    public void StartUpHandsTheSavedUserIdToTheSdkAndInitsIt()
    {
        // The id is read before Restart so it can be compared with what the SDK receives after a
        // cold start.
        string saved = UserManager.Instance.GetUserId();
        Restart();

        string[] log;
        // Console.Out is redirected only inside the using block; Lines is read before Dispose puts
        // the first writer back.
        using (LogCapture capture = new LogCapture())
        {
            OpenLogin();
            Engine.Frames(2);
            log = capture.Lines;
        }

        Assert.Equal(saved, LGLogManager.GetUserUniqueID());
        Assert.Contains("[LightGameSDK] Init appId=YOUR_APP_ID appName=我打人贼凶 channel=jrtt", log);
        Assert.Contains(log, l => l.StartsWith("[LightGameSDK] privacy policy agreed, permissions: android.permission.READ_PHONE_STATE, "));
        Assert.Contains("LightGameSdk init success", log);
        Assert.Contains("[ApmAgent] Init", log);
        Assert.Empty(ShownToasts());
    }

    [Fact]
    public void SpendingGoldAndTheAdRewardReportTheirMoneyFlow()
    {
        LoginView login = OpenLogin();

        // GoldIsEnough spends as well as checks: from 60 it takes 25, so the first flow is (0, 25,
        // 35), and the ad's 5 then gives (1, 5, 40).
        Assert.True(UserManager.Instance.GoldIsEnough(25));
        login.AdTest2();
        // Six frames take the rewarded ad through load, show, reward and close.
        Engine.Frames(6);

        JObject[] flows = MoneyFlow();
        Assert.Equal(2, flows.Length);
        Assert.Equal((0, 25, 35, "购买装备"), ((int)flows[0]["addorreduce"], (int)flows[0]["mchange"], (int)flows[0]["moneyleft"], (string)flows[0]["reason"]));
        Assert.Equal((1, 5, 40, "广告激励"), ((int)flows[1]["addorreduce"], (int)flows[1]["mchange"], (int)flows[1]["moneyleft"], (string)flows[1]["reason"]));
    }

    [Fact]
    public void GoldIsEnoughWithoutTheGoldSpendsAndReportsNothing()
    {
        OpenLogin();

        // 61 is one above the starting 60, so nothing is spent and no flow is logged.
        Assert.False(UserManager.Instance.GoldIsEnough(61));

        Assert.Equal(60, UserManager.Instance.GetGold());
        Assert.Empty(MoneyFlow());
    }

    [Fact]
    public void RewardedAdGivesFiveGoldOnceVerifiedAndLoadsAgainOnceClosed()
    {
        LoginView login = OpenLogin();

        login.AdTest2();
        // After three frames the ad is showing but the gold is still 60; three more frames reach
        // the reward and the close, giving 65.
        Engine.Frames(3);
        Assert.Contains("onRewardedAdShow", ShownToasts());
        Assert.Equal(60, UserManager.Instance.GetGold());
        Engine.Frames(3);
        Assert.Equal(65, UserManager.Instance.GetGold());
        Assert.Contains("onRewardedAdClosed", ShownToasts());

        // A second ad after the first has closed adds another 5, and Restart proves the 70 was
        // saved.
        login.AdTest2();
        Engine.Frames(6);
        Restart();

        Assert.Equal(70, UserManager.Instance.GetGold());
    }

    [Fact]
    public void AskingForTheRewardedAdAgainBeforeItClosesLoadsNothing()
    {
        OpenLogin();
        LightGameRewardVideoAd ad = Singeton<LightGameRewardVideoAd>.Instance;

        ad.Load("load_reward_ad_v");
        // The second Load in the same frame adds no toast, leaving only the single loading
        // message.
        ad.Load("load_reward_ad_v");
        Assert.Equal(new[] { "广告正在加载中..." }, ShownToasts());
        Engine.Frame();
        ad.Load("load_reward_ad_v");
        Engine.Frames(6);

        Assert.Contains("广告已经加载", ShownToasts());
        // One reward of 5 over the starting 60 shows that all three Load calls together gave one
        // ad.
        Assert.Equal(65, UserManager.Instance.GetGold());
    }

    [Fact]
    public void FullScreenAdLoadsThenShowsThroughItsCallbacks()
    {
        OpenLogin();
        LightGameFullScreenVideoAd ad = Singeton<LightGameFullScreenVideoAd>.Instance;

        ad.Load("load_full_screen_ad_v");
        ad.Load("show_full_screen_ad");
        Engine.Frames(2);
        ad.Load("show_full_screen_ad");
        Engine.Frames(3);

        // Each stage of the full-screen ad leaves one toast, in this order.
        Assert.Equal(new[] { "广告正在加载中...", "OnFullScreenAdLoad", "OnFullScreenAdLoad", "onFullVideoAdShow", "onVideoComplete", "onFullVideoAdClosed" }, ShownToasts());
        // Loading once more after the close raises OnFullScreenAdLoad again one frame later.
        ad.Load("load_full_screen_ad_v");
        Engine.Frame();
        Assert.Equal("OnFullScreenAdLoad", ShownToasts().Last());
    }
}
