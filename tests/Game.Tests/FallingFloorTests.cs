/*
 * Runs knockout and plain game maps through simulated time to check how floor blocks twinkle, sink
 * and are destroyed, and how scenery colliders turn into death triggers. Open builds a two-player
 * knockout match and lets the test change the map before Start. It also freezes player 2's
 * controller so only the major player moves. The assertions read each block's position, twinkle
 * flag and material colour at chosen moments.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FallingFloorTests : GameTest
{
    /// <summary>
    /// setUp runs after Build and before Start, so any timer fields it changes are already in place
    /// when the map begins counting.
    /// </summary>
    static MatchScene Open<TMap>(System.Action<MatchScene> setUp) where TMap : GameMap
    {
        MatchScene.Controller(GameMode.Knockout, 1002);
        PlayerManager.playerMaxCount = 2;
        MatchScene match = MatchScene.Build<TMap>().WithKnockout();
        setUp(match);
        match.Start().RunOpening();
        // Player 2's controller is stopped so he cannot walk onto blocks and change which ones
        // fall.
        PlayerManager.Instance.GetPlayer(2).playerObject.APRController.stopped = true;
        return match;
    }

    /// <summary>
    /// A block counts as flashing once its material's _Color is no longer exactly white.
    /// </summary>
    static bool Flashing(HexagonBlock block) => !block.Mesh.material.GetColor("_Color").Equals(Color.white);

    [Fact]
    public void KnockoutMapDropsItsGroupsBlocksOnTheirTimersAndRevivesOnSafeBlocksOnly()
    {
        MatchScene match = Open<KnockoutMap>(m =>
        {
            Map.MapBlockGroup group = ((KnockoutMap)m.maps[0]).mapBlockGroups[0];
            // With fixTime 8 and fallTimer 2, the test expects no twinkling at 5.5 s and exactly
            // fallAmount (2) twinkling blocks by 6.1 s.
            group.fixTime = 8f;
            group.fallTimer = 2f;
            group.fallLoops = 1;
            group.fallAmount = 2;
        });
        KnockoutMap map = (KnockoutMap)match.Map;
        // mainHex is added to the candidates so the checks cover every block the group might drop.
        List<HexagonBlock> blocks = map.fallHexagonBlocks.Append(map.mainHex).ToList();
        Engine.Seconds(5.5f);
        Assert.DoesNotContain(blocks, b => b.IsTwinkleing);

        Engine.Seconds(0.6f);
        List<HexagonBlock> falling = blocks.Where(b => b.IsTwinkleing).ToList();
        Assert.Equal(2, falling.Count);
        // Blocks that start falling are expected to have left fallHexagonBlocks.
        Assert.All(falling, b => Assert.DoesNotContain(b, map.fallHexagonBlocks));
        Engine.Frames(3);
        Assert.All(falling, b => Assert.True(Flashing(b)));
        List<HexagonBlock> safe = blocks.Except(falling).ToList();
        // One revive position is asked for per safe block. Sorted by x then z, the positions must
        // equal each safe block's centre plus (2, 20, 2), so revives land only on blocks that are
        // not falling.
        List<Vector3> revives = safe.Select(_ => map.GetRandomRevivePlayerPos()).ToList();
        Assert.Equal(safe.Select(b => b.Mesh.bounds.center + new Vector3(2f, 20f, 2f)).OrderBy(v => v.x).ThenBy(v => v.z), revives.OrderBy(v => v.x).ThenBy(v => v.z));

        Engine.Seconds(5f);
        Assert.All(falling, b => Assert.True(b.transform.position.y < 0f));
        Engine.Seconds(3f);
        // Assert.False on a UnityEngine.Object uses its bool conversion, which is false once the
        // object has been destroyed.
        Assert.All(falling, b => Assert.False(b));
        Assert.All(safe, b => Assert.Equal(0f, b.transform.position.y));
    }

    [Fact]
    public void TriggerBlockFallsItsTimeAfterAPlayerStepsOnItAndTakesHimDown()
    {
        HexagonBlock block = null;
        MatchScene match = Open<KnockoutMap>(m =>
        {
            block = m.maps[0].fallHexagonBlocks.Last();
            block.fallType = HexagonBlock.FallType.Trigger;
            block.fallTimer = 1f;
        });
        PlayerData human = PlayerManager.Instance.GetMajor();
        // Placing the player 2 units above the Trigger block stands him on it, which starts its
        // countdown.
        human.playerObject.playerRoot.transform.position = block.transform.position + new Vector3(0f, 2f, 0f);
        Engine.Seconds(0.5f);
        Assert.True(block.IsTwinkleing);
        Assert.True(human.playerObject.IsDangerous);
        // At 0.5 s into a 1 s fallTimer the block already twinkles and marks the player as
        // dangerous, but it has not moved yet.
        Assert.Equal(0f, block.transform.position.y);

        Engine.Seconds(1.2f);
        Assert.True(block.transform.position.y < 0f);
        // While sinking, the block's NavMeshSourceTag is disabled.
        Assert.False(block.GetComponent<NavMeshSourceTag>().enabled);
        Engine.Seconds(7f);
        Assert.False(block);
        // Riding the block down is expected to leave the player with HelthPoint 2.
        Assert.Equal(2, human.HelthPoint);
    }

    [Fact]
    public void GameMapTwinklesSomeAutoBlocksBeforeItsFallTimeThenDropsThem()
    {
        MatchScene match = Open<GameMap>(m =>
        {
            GameMap map = m.maps[0];
            // The test expects fallCount blocks to twinkle by 2.5 s while still at y 0. By 4.5 s
            // those same blocks have sunk with isAutoFall set, and the rest stay in place.
            map.fallTimer = 8f;
            map.twinkleTipTimer = 2f;
            map.fallCount = 2;
            foreach (HexagonBlock b in map.fallHexagonBlocks)
            {
                // Every block is made Auto so the map may choose any of them.
                b.fallType = HexagonBlock.FallType.Auto;
            }
        });
        List<HexagonBlock> blocks = match.Map.fallHexagonBlocks.ToList();
        Assert.DoesNotContain(blocks, b => b.IsTwinkleing);

        Engine.Seconds(2.5f);
        List<HexagonBlock> chosen = blocks.Where(b => b.IsTwinkleing).ToList();
        Assert.Equal(2, chosen.Count);
        Assert.All(blocks, b => Assert.Equal(0f, b.transform.position.y));

        Engine.Seconds(2f);
        Assert.All(chosen, b => Assert.True(b.isAutoFall && b.transform.position.y < 0f));
        Assert.All(blocks.Except(chosen), b => Assert.Equal(0f, b.transform.position.y));
    }

    [Fact]
    public void MapColliderBecameTriggerTurnsTheSceneryIntoDeathTriggersButNotTheFloorOrTheBlackList()
    {
        // The root starts inactive so MapColliderBecameTrigger only wakes once the children and
        // BlackListGameObject are all in place.
        GameObject scenery = new GameObject("Scenery");
        scenery.SetActive(false);
        GameObject Part(string name)
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(scenery.transform);
            return go;
        }
        BoxCollider rock = Part("Rock").AddComponent<BoxCollider>();
        MeshCollider tree = Part("Tree").AddComponent<MeshCollider>();
        GameObject bridge = Part("Bridge");
        bridge.AddComponent<BoxCollider>();
        bridge.AddComponent<MeshCollider>();
        // The HexagonBlock child is floor, which must keep its solid collider.
        HexagonBlock block = MatchScene.Block("Block", scenery.transform, Vector3.zero);
        GameObject sign = Part("Sign");
        sign.AddComponent<BoxCollider>();
        scenery.AddComponent<MapColliderBecameTrigger>().BlackListGameObject = new List<GameObject> { sign };

        scenery.SetActive(true);
        Engine.Frame();

        int deathTrigger = LayerMask.NameToLayer("DeathTrigger");
        // Box and mesh colliders are expected to become static triggers on the DeathTrigger layer.
        // A lone mesh collider is made convex, and on an object with both kinds the mesh collider
        // is removed.
        Assert.All(new Collider[] { rock, tree, bridge.GetComponent<BoxCollider>() }, c =>
        {
            Assert.True(c.isTrigger);
            Assert.Equal(deathTrigger, c.gameObject.layer);
            Assert.True(c.gameObject.isStatic);
        });
        Assert.True(tree.convex);
        Assert.Null(bridge.GetComponent<MeshCollider>());
        Assert.False(block.GetComponent<BoxCollider>().isTrigger);
        // The black-listed sign keeps both its solid collider and its layer.
        Assert.False(sign.GetComponent<BoxCollider>().isTrigger);
        Assert.NotEqual(deathTrigger, sign.layer);
    }
}
