/*
 * These tests act out the return from a knockout match of role 1002. ReturnFromMatch writes the
 * series, round, rank and match gold into UserManager and GameController, then opens the main
 * scene, so the view starts in the settlement hall. After time passes, the tests check round
 * progress, the fill bar and icon, the best score, gold added and reported, and the move to the
 * next series with an equipment reward. They also check that an out-of-league rank keeps the
 * progress. Restart checks what was saved.
 */
using System.Linq;
using ByteDance.Union;
using UnityEngine;
using Xunit;

public class SettlementTests : GameTest
{
    /// <summary>Back from a match of role 1002 in the series at the round, with this rank and gold.</summary>
    static MainView ReturnFromMatch(int series, int round, int rank, int gold)
    {
        MainSceneBuilder.Launch();
        UserManager.Instance.SetRoleMapRound(1002, series, round);
        GameController.instance.ChooseMapData = MapSeriesManager.GetMapSeriesDataById(series);
        GameController.instance.GameMode = GameMode.Knockout;
        GameController.instance.IsReturnMain = true;
        GameController.instance.Rank = rank;
        GameController.Data.SetEachGameGetGold(gold);
        // Role 1002 is also the last role, so the hall shows the same role that played.
        UserManager.Instance.SetLastRoleId(1002);
        return MainSceneBuilder.Open();
    }

    [Fact]
    public void ARankInTheLeagueMovesTheRoleOnAndTheGoldFliesIntoThePurse()
    {
        // Rank 3 from round 0 with 40 gold; a rank this high moves the role on.
        MainView view = ReturnFromMatch(9001, 0, 3, 40);
        Engine.Frame();

        Assert.True(view.settlementHall.gameObject.activeSelf);
        Assert.Equal("3", view.rankTxt.text);
        // The round goes from 0 to 1 as soon as the view opens, before any animation runs.
        Assert.Equal(1, UserManager.Instance.GetRoleCurrentMapRound(1002, 9001));
        SettlementHallItemParent column = view.settlementHall.GetSettlementHallItemParent(9001);
        Assert.True(column.gameObject.activeSelf);
        // The bar starts empty and only reaches 0.5 during the next five seconds.
        Assert.Equal(0f, column.fillImg.fillAmount);
        // With no earlier best, the 40 match gold becomes the best score.
        Assert.Equal(40, UserManager.Instance.GetRoleHighestMapScore(1002, 9001));
        Assert.Equal("40", view.roleTotalScoreTxt.text);

        Engine.Seconds(5f);

        Assert.Equal(0.5f, column.fillImg.fillAmount, 3);
        Assert.Equal(100f, column.characterIconRect.rectTransform.anchoredPosition.y, 3);
        Assert.Equal("40", view.getGoldTxt.text);
        // Starting gold 60 plus the 40 earned gives 100, and that is also what the event reports.
        Assert.Equal("100", view.goldTxt.text);
        Assert.Contains(LGLogManager.Events, e => e.Name == "ohayoo_game_moneyflow" && e.Json.Contains("\"mchange\":40,\"moneyleft\":100,\"reason\":\"关卡奖励\""));
        Assert.True(view.settlementHall.confirmBtn.gameObject.activeSelf);

        Click(view.settlementHall.confirmBtn);
        Assert.False(view.settlementHall.gameObject.activeSelf);
        // No equipment is given when the series is not cleared.
        Assert.Empty(UserManager.Instance.GetOwnedEquipments());
        Restart();
        Assert.Equal(100, UserManager.Instance.GetGold());
        Assert.Equal(1, UserManager.Instance.GetRoleCurrentMapRound(1002, 9001));
    }

    [Fact]
    public void ClearingASeriesMovesToTheNextAndGivesAnItem()
    {
        // Rank 1 in round 2, the last round of series 9001, clears the series.
        MainView view = ReturnFromMatch(9001, 2, 1, 10);
        Engine.Seconds(8f);

        Assert.Equal(9002, UserManager.Instance.GetRoleCurrentMapSeriesId(1002));
        Assert.Equal(0, UserManager.Instance.GetRoleCurrentMapRound(1002, 9002));
        Assert.Equal(9002, GameController.instance.ChooseMapData.id);
        Assert.True(view.settlementHall.GetBadge(9002).lightAnim.gameObject.activeSelf);
        Assert.True(view.settlementHall.GetSettlementHallItemParent(9002).gameObject.activeSelf);
        Assert.False(view.settlementHall.GetSettlementHallItemParent(9001).gameObject.activeSelf);
        // 60 plus the 10 earned.
        Assert.Equal("70", view.goldTxt.text);
        Assert.True(view.settlementHall.confirmBtn.gameObject.activeSelf);

        Click(view.settlementHall.confirmBtn);

        // Single fails unless exactly one item was given; clearing series 9001 gives a one-star
        // item.
        Equipment item = GameController.instance.equipmentRepository.GetById(UserManager.Instance.GetOwnedEquipments().Single());
        Assert.Equal(1, item.starLevel);
        Assert.True(view.takeEquipmentMaskGo.activeSelf);
        Assert.Equal(item.itemName, view.takeEquipmentNameTxt.text);
    }

    [Fact]
    public void ClearingTheLastSeriesKeepsItsLastRoundAndGivesATwoOrThreeStarItem()
    {
        // Series 9005 is the last one, so clearing it leaves series and round in place.
        MainView view = ReturnFromMatch(9005, 6, 2, 10);
        Engine.Seconds(6f);

        Assert.Equal(9005, UserManager.Instance.GetRoleCurrentMapSeriesId(1002));
        Assert.Equal(6, UserManager.Instance.GetRoleCurrentMapRound(1002, 9005));
        Click(view.settlementHall.confirmBtn);

        // The item for the last series has two or three stars.
        Assert.InRange(GameController.instance.equipmentRepository.GetById(UserManager.Instance.GetOwnedEquipments().Single()).starLevel, 2, 3);
    }

    [Fact]
    public void ARankOutsideTheLeagueKeepsTheRoundAndTheBestScore()
    {
        MainSceneBuilder.Launch();
        // A saved best of 50 is above this match's 30, so it must stay.
        UserManager.Instance.SetRoleHighestMapScore(1002, 9001, 50);
        MainView view = ReturnFromMatch(9001, 1, 7, 30);
        Engine.Seconds(4f);

        // Rank 7 is outside the league, so round 1 stays and the bar keeps showing 0.5.
        Assert.Equal(1, UserManager.Instance.GetRoleCurrentMapRound(1002, 9001));
        Assert.True(view.onLoseTxt.gameObject.activeSelf);
        Assert.Equal(0.5f, view.settlementHall.GetSettlementHallItemParent(9001).fillImg.fillAmount, 3);
        Assert.Equal(50, UserManager.Instance.GetRoleHighestMapScore(1002, 9001));
        Assert.Equal("50", view.roleTotalScoreTxt.text);
        // The gold is still added on a loss: 60 plus 30.
        Assert.Equal("90", view.goldTxt.text);
        Assert.True(view.settlementHall.confirmBtn.gameObject.activeSelf);
    }
}
