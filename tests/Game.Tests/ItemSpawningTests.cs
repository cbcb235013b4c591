/*
 * Checks how a knockout map spawns items through its scene pools: buffs, big gold, pickables,
 * bombs, missiles and plungers appear above random floor blocks on per-kind timers and counts.
 * Other tests cover failed odds, the cap at the block count, an ObjectCreator's interval and
 * loops, and opening obstacles that drop a prop and are shoved by hits. Spawned filters a pool's
 * list to live, active objects, and AboveABlock checks that an item sits at y 5 over a block
 * centre.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ItemSpawningTests : GameTest
{
    /// <summary>The prefabs the map drops, and the big gold Knockout drops.</summary>
    static void RegisterItems()
    {
        Props.MapDrops();
        Props.Gold("Gold_BigStar", GoldBuff.GoldType.Big, 5);
    }

    /// <summary>
    /// c &amp;&amp; skips destroyed objects through Unity's bool conversion; activeSelf skips
    /// inactive ones.
    /// </summary>
    static List<T> Spawned<T>(List<T> all) where T : Component => all.Where(c => c && c.gameObject.activeSelf).ToList();

    static bool AboveABlock(Component item, GameMap map)
    {
        Vector3 at = item.transform.position;
        // Exact float equality is used: the item must be at y 5 with the same x and z as some
        // block's mesh centre.
        return at.y == 5f && map.fallHexagonBlocks.Any(b => b.Mesh.bounds.center.x == at.x && b.Mesh.bounds.center.z == at.z);
    }

    [Fact]
    public void TheMapSpawnsEachKindOfItemAboveRandomBlocksThroughThePoolsOnItsTimer()
    {
        MatchScene.Controller(GameMode.Knockout, 1002);
        RegisterItems();
        PlayerManager.playerMaxCount = 2;
        MatchScene match = MatchScene.Build();
        GameMap map = match.maps[0];
        // Timers are 1 s for power buffs and big gold and 2 s for the rest. At 1.1 s only buffs
        // exist (1 power, 2 gold). At 2.1 s there is a second power buff and one of each other
        // kind.
        map.showPowerBuffTimer = 1f;
        map.showPowerBuffCount = 1;
        map.showGoldBigTimer = 1f;
        map.showGoldBigCount = 2;
        map.showPickableTimer = 2f;
        map.showPickableCount = 1;
        map.showBombTimer = 2f;
        map.showBombCount = 1;
        map.showMissileTimer = 2f;
        map.showMissleCount = 1;
        map.showPlungerTimer = 2f;
        map.showPlungerCount = 1;
        match.WithKnockout().Start();

        Engine.Seconds(1.1f);
        List<BuffObject> buffs = Spawned(SceneObjectPool<BuffObjectPool, BuffObject>.Instance.all);
        Assert.Equal(1, buffs.Count(b => b.buffType == BuffObject.BuffType.PowerBuff));
        Assert.Equal(2, buffs.Count(b => b is GoldBuff));
        Assert.Empty(Spawned(SceneObjectPool<MapObjectPool, MapObject>.Instance.all));
        // The map's own BuffObjects list holds the same objects, in the same order, as the pool's
        // active ones.
        Assert.Equal(buffs, map.BuffObjects);
        Assert.All(buffs, b => Assert.True(AboveABlock(b, map)));
        // Spawned buffs are parented under GameController's buffCollection.
        Assert.All(buffs, b => Assert.Same(GameController.instance.buffCollection.transform, b.transform.parent));

        Engine.Seconds(1f);
        Assert.Equal(2, Spawned(SceneObjectPool<BuffObjectPool, BuffObject>.Instance.all).Count(b => b.buffType == BuffObject.BuffType.PowerBuff));
        List<MapObject> mapObjects = Spawned(SceneObjectPool<MapObjectPool, MapObject>.Instance.all);
        // Types are sorted so the order of spawning does not matter.
        Assert.Equal(new[] { MapObject.MapObjectType.Pickable, MapObject.MapObjectType.Bomb, MapObject.MapObjectType.Missile }, mapObjects.Select(m => m.mapObjectType).OrderBy(t => t));
        Assert.Equal(mapObjects, map.MapObjects);
        // The plunger is expected in the melee weapon pool.
        Assert.Single(Spawned(SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance.all));
        Assert.All(mapObjects.Cast<Component>().Concat(SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance.all), m => Assert.True(AboveABlock(m, map)));
    }

    [Fact]
    public void FailedOddsSpawnNothingAndACountIsCappedAtTheBlocks()
    {
        MatchScene.Controller(GameMode.Knockout, 1002);
        RegisterItems();
        PlayerManager.playerMaxCount = 2;
        MatchScene match = MatchScene.Build();
        GameMap map = match.maps[0];
        map.showPowerBuffTimer = 0.5f;
        map.showPowerBuffCount = 1;
        // With probability 0, no power buff is expected even though its timer fires.
        map.showPowerBuffProbability = 0;
        map.showGoldBigTimer = 1f;
        // Asking for 100 big gold yields only as many as there are fall blocks.
        map.showGoldBigCount = 100;
        match.WithKnockout().Start();

        Engine.Seconds(1.1f);
        List<BuffObject> buffs = Spawned(SceneObjectPool<BuffObjectPool, BuffObject>.Instance.all);
        Assert.DoesNotContain(buffs, b => b.buffType == BuffObject.BuffType.PowerBuff);
        Assert.Equal(map.fallHexagonBlocks.Count, buffs.Count(b => b is GoldBuff));
    }

    [Theory]
    [InlineData(2, 2)]
    [InlineData(-1, 3)]
    public void ObjectCreatorSpawnsItsTypeEveryIntervalForItsLoops(int loops, int expected)
    {
        MatchScene.Controller(GameMode.Knockout, 1002);
        RegisterItems();
        PlayerManager.playerMaxCount = 2;
        MatchScene match = MatchScene.Build().WithKnockout();
        ObjectCreator creator = new GameObject("BombCreator").AddComponent<ObjectCreator>();
        creator.transform.position = new Vector3(3f, 0f, 4f);
        creator.objectType = ObjectType.Bomb;
        // With interval 1 there is nothing at 0.9 s and one bomb at 1.2 s, at (3, 5, 4), 5 above
        // the creator. By 3.2 s, loops 2 stops at two bombs, while -1 keeps spawning and reaches
        // three.
        creator.interval = 1f;
        creator.loops = loops;
        match.Start();

        Engine.Seconds(0.9f);
        Assert.Empty(Spawned(SceneObjectPool<MapObjectPool, MapObject>.Instance.all));
        Engine.Seconds(0.3f);
        MapObject bomb = Assert.Single(Spawned(SceneObjectPool<MapObjectPool, MapObject>.Instance.all));
        Assert.IsType<Bomb>(bomb);
        Assert.Equal(new Vector3(3f, 5f, 4f), bomb.transform.position);
        Engine.Seconds(2f);
        Assert.Equal(expected, Spawned(SceneObjectPool<MapObjectPool, MapObject>.Instance.all).Count);
    }

    [Fact]
    public void OpeningObstaclesLandOnTheirPointsDropTheirPropAndAreShovedByHits()
    {
        MatchScene.Controller(GameMode.Knockout, 1002);
        RegisterItems();
        // The crate prefab is built inactive and tagged Obstacle, so its spawned copies can be
        // found with FindGameObjectsWithTag.
        GameObject go = new GameObject("Crate");
        go.SetActive(false);
        go.tag = "Obstacle";
        go.AddComponent<Rigidbody>();
        go.AddComponent<BoxCollider>();
        go.AddComponent<MeshRenderer>();
        Obstacle crate = go.AddComponent<Obstacle>();
        // props is a private list of a nested type. Its element is created by reflection with
        // nonPublic true and given the PowerBuffObject prefab.
        FieldInfo propsField = typeof(Obstacle).GetField("props", BindingFlags.Instance | BindingFlags.NonPublic);
        IList props = (IList)Activator.CreateInstance(propsField.FieldType);
        object prop = Activator.CreateInstance(propsField.FieldType.GetGenericArguments()[0], true);
        prop.GetType().GetField("prop").SetValue(prop, Resources.Load<GameObject>("PowerBuffObject"));
        props.Add(prop);
        propsField.SetValue(crate, props);
        // Setting the drop probability to 100 is expected to make every crate drop its prop.
        typeof(Obstacle).GetField("propDropoutProbability", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(crate, 100);
        Engine.Register("Obstacles/Crate", go);
        PlayerManager.playerMaxCount = 2;
        MatchScene match = MatchScene.Build();
        GameMap map = match.maps[0];
        List<HexagonBlock> points = map.fallHexagonBlocks.Take(3).ToList();
        // The map gets a copy because it removes the points it uses, so the used points are found
        // afterwards as the difference.
        map.openingPropsShowPoints = points.ToList();
        // Min and max are both 2, which fixes the crate count at 2.
        map.showOpeningObstacleMinCount = 2;
        map.showOpeningObstacleMaxCount = 2;
        map.obstacles = new List<Obstacle> { crate };
        match.WithKnockout().Start();
        Engine.Frame();

        List<Obstacle> crates = GameObject.FindGameObjectsWithTag("Obstacle").Select(o => o.GetComponent<Obstacle>()).ToList();
        List<HexagonBlock> used = points.Except(map.openingPropsShowPoints).ToList();
        Assert.Equal(2, used.Count);
        // Each crate sits 5 above its point's block centre, and its dropped power buff sits 10
        // above the crate.
        Assert.Equal(used.Select(b => b.Mesh.bounds.center + new Vector3(0f, 5f, 0f)).OrderBy(v => v.x).ThenBy(v => v.z), crates.Select(c => c.transform.position).OrderBy(v => v.x).ThenBy(v => v.z));
        List<BuffObject> dropped = Spawned(SceneObjectPool<BuffObjectPool, BuffObject>.Instance.all);
        Assert.Equal(crates.Select(c => c.transform.position + new Vector3(0f, 10f, 0f)).OrderBy(v => v.x).ThenBy(v => v.z), dropped.Select(b => b.transform.position).OrderBy(v => v.x).ThenBy(v => v.z));
        Assert.All(dropped, b => Assert.Equal(BuffObject.BuffType.PowerBuff, b.buffType));

        Obstacle hit = crates[0];
        MapObject box = SceneObjectPool<MapObjectPool, MapObject>.Instance.Get("Pickable", MapObject.MapObjectType.Pickable);
        // The box hits from 2 units on the negative x side, so the crate is expected to fly along
        // +x faster than 10, with no y or z velocity.
        box.transform.position = hit.transform.position - new Vector3(2f, 0f, 0f);
        hit.HitWithObject(box, Vector3.zero, 1f, 0.5f);
        Vector3 velocity = hit.GetComponent<Rigidbody>().velocity;
        Assert.True(velocity.x > 10f);
        Assert.Equal(0f, velocity.y);
        Assert.Equal(0f, velocity.z, 3);
    }
}
