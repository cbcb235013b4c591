/*
 * Tests of the Matching scene. Lobby sets up the controller, the role's series and round, and the
 * player count. OpenMatching registers the scene builder, loads the scene and runs two frames. The
 * tests then read the spawned players, their portrait cameras and render textures, the equipment
 * worn, and the view's list. The first test follows the reveal up to the Knockout load; the others
 * check how the AIs' equipment and characters are drawn.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MatchingTests : GameTest
{
    static List<MatchingItemRenderer> Items()
    {
        return GameObject.Find("MatchingView").transform.GetComponentsInChildren<MatchingItemRenderer>().ToList();
    }

    static int Revealed()
    {
        // An item counts as revealed once its portrait image is active.
        return Items().Count(i => i.rendererImg.gameObject.activeSelf);
    }

    /// <summary>The camera looks at the head from close by.</summary>
    static bool Frames(Camera camera, Transform head)
    {
        Vector3 toHead = head.position - camera.transform.position;
        // The head must be within 3 units, and the cosine between the camera's forward direction
        // and the direction to the head must exceed 0.999, which means less than about 2.6 degrees
        // off.
        return toHead.magnitude < 3f && Vector3.Dot(camera.transform.forward, toHead.normalized) > 0.999f;
    }

    static void OpenMatching()
    {
        Engine.RegisterScene("Matching", MatchingSceneBuilder.Build);
        SceneManager.LoadScene("Matching");
        Engine.Frames(2);
    }

    [Fact]
    public void MatchingSpawnsTheRoundsPlayersShowsThemOneByOneThenLoadsTheRound()
    {
        Characters.RegisterAll();
        MatchingSceneBuilder.Lobby(1004, 9001, 0,
            MatchingSceneBuilder.Equipment(1, EquipmentType.Hat, 1),
            MatchingSceneBuilder.Equipment(2, EquipmentType.Clothes, 1),
            MatchingSceneBuilder.Equipment(3, EquipmentType.Hat, 3));
        // Gives role 1004 equipment 3, the star-3 hat; the human is then expected to wear only
        // that.
        UserManager.Instance.AddRoleEquipment(1004, 3);

        OpenMatching();

        List<PlayerData> players = PlayerManager.Instance.GetPlayers();
        Assert.Equal(12, players.Count);
        MatchingScene scene = GameObject.Find("MatchingScene").GetComponent<MatchingScene>();
        MatchingSpawnPoint[] points = scene.GetComponentsInChildren<MatchingSpawnPoint>();
        Assert.Equal(12, points.Length);
        foreach (PlayerData player in players)
        {
            MatchingSpawnPoint point = player.playerObject.transform.parent.GetComponent<MatchingSpawnPoint>();
            Transform head = player.playerObject.APRController.GetARPHead().transform;
            Assert.Same(head, point.followCamera.target);
            Assert.Contains(point.renderCamera.targetTexture, scene.renderTextures);
            Assert.True(Frames(point.renderCamera, head));
        }
        // Each spawn point renders into its own texture: 12 distinct ones out of the 30 the
        // builder makes.
        Assert.Equal(12, points.Select(p => p.renderCamera.targetTexture).Distinct().Count());

        PlayerData human = PlayerManager.Instance.GetMajor();
        Assert.Equal(1004, human.Character.ID);
        Assert.Equal(new[] { 3 }, human.playerObject.Equipments.Select(e => e.id));
        Assert.Equal(3, human.playerObject.equipmentBonus.PowerLevel);
        Transform humanHead = human.playerObject.APRController.GetARPHead().transform;
        // Moving the ragdoll root and running one frame checks that the render camera follows the
        // head, not a fixed spot.
        human.playerObject.playerRoot.transform.position += new Vector3(0.5f, 0.5f, 0f);
        Engine.Frame();
        Assert.True(Frames(human.playerObject.transform.parent.GetComponent<MatchingSpawnPoint>().renderCamera, humanHead));
        List<PlayerData> ais = players.Where(p => p.ally != 1).ToList();
        List<int> aiEquipment = ais.SelectMany(p => p.currentEquipmentIds).ToList();
        // Only the star-1 items 1 and 2 reach the AIs here, one or two pieces in all; hat 3 does
        // not.
        Assert.InRange(aiEquipment.Count, 1, 2);
        Assert.All(aiEquipment, id => Assert.Contains(id, new[] { 1, 2 }));
        Assert.All(ais, p => Assert.Equal(p.currentEquipmentIds, p.playerObject.Equipments.Select(e => e.id)));

        MatchingView view = GameObject.Find("MatchingView").GetComponent<MatchingView>();
        // The round's promoted count, and its badge with round 0's animation on and round 1's off.
        Assert.Equal("6", view.promotedPlayerCountTxt.text);
        Badge badge = view.badges.Single(b => b.mapId == 9001);
        Assert.True(badge.GetBadgeAnim(0).gameObject.activeSelf);
        Assert.False(badge.GetBadgeAnim(1).gameObject.activeSelf);

        Assert.Equal(12, Items().Count);
        int shown = Revealed();
        Assert.InRange(shown, 1, 9);
        Assert.Equal(shown + "/12", view.playerCountTxt.text);
        MatchingItemRenderer humanItem = Items().Single(i => i.GetData() == human);
        Assert.True(humanItem.majorImg.gameObject.activeSelf);
        Assert.Equal(UserManager.Instance.GetUserNick(), humanItem.nickNameTxt.text);

        // Each frame reveals at most one more item, and the count text follows, until 11 of the 12
        // are shown.
        while (shown < 11)
        {
            Engine.Frame();
            int now = Revealed();
            Assert.InRange(now, shown, shown + 1);
            Assert.Equal(now + "/12", view.playerCountTxt.text);
            shown = now;
        }
        Assert.All(Items().Where(i => i.GetData().ally != 1 && i.rendererImg.gameObject.activeSelf), i => Assert.True(i.spawnedImg.gameObject.activeSelf));
        // The scene is still Matching after the reveals; half a second later it is Knockout, with
        // the 12 players kept.
        Assert.Equal("Matching", Engine.SceneName);

        Engine.Seconds(0.5f);
        Assert.Equal("Knockout", Engine.SceneName);
        Assert.Equal(12, PlayerManager.Instance.GetPlayers().Count);
    }

    [Fact]
    public void AnAIGetsTheRoundsTableOfDrawsAndWearsOnlyTheBestItemOfAKind()
    {
        Characters.RegisterAll();
        MatchingSceneBuilder.Lobby(1002, 9002, 3,
            MatchingSceneBuilder.Equipment(1, EquipmentType.Hat, 1),
            MatchingSceneBuilder.Equipment(7, EquipmentType.Hat, 1),
            MatchingSceneBuilder.Equipment(3, EquipmentType.Hat, 2),
            MatchingSceneBuilder.Equipment(5, EquipmentType.Hat, 3));
        // Overrides the round's player count so exactly one AI is drawn.
        PlayerManager.playerMaxCount = 2;
        OpenMatching();

        PlayerData ai = PlayerManager.Instance.GetPlayers().Single(p => p.ally != 1);
        // Of four hats the AI wears only id 5, the one with the highest star level (3).
        Assert.Equal(new[] { 5 }, ai.currentEquipmentIds);
        Assert.Equal(new[] { 5 }, ai.playerObject.Equipments.Select(e => e.id));
        Assert.Equal(3, ai.playerObject.equipmentBonus.PowerLevel);
        // The human's role was given no equipment, so it wears none.
        Assert.Empty(PlayerManager.Instance.GetMajor().playerObject.Equipments);
    }

    [Fact]
    public void TheAIsCharactersFollowTheOddsOfTheRolesRound()
    {
        MatchingSceneBuilder.Lobby(1002, 9001, 0);
        Dictionary<int, int> Mix()
        {
            // 300 players make the character counts large enough for their order to follow the
            // round's odds.
            PlayerManager.playerMaxCount = 300;
            PlayerManager.Instance.InitPlayers();
            return PlayerManager.Instance.GetPlayers().Where(p => p.ally != 1).GroupBy(p => p.Character.ID).ToDictionary(g => g.Key, g => g.Count());
        }

        Dictionary<int, int> first = Mix();
        // Most to fewest AIs for round 0 of series 9001: 1004, 1001, 1003, 1006.
        Assert.Equal(new[] { 1004, 1001, 1003, 1006 }, first.OrderByDescending(c => c.Value).Select(c => c.Key));
        // At round 2 the mix changes: 1007 appears, and 1002, the human's role, is not drawn.
        UserManager.Instance.SetRoleMapRound(1002, 9001, 2);
        Dictionary<int, int> third = Mix();
        Assert.Contains(1007, third.Keys);
        Assert.DoesNotContain(1002, third.Keys);
    }
}
