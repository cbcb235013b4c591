using UnityEngine;
using Xunit;

public class ThrowableTests : GameTest
{
    static MapObject Drop(string path, MapObject.MapObjectType type, Vector3 at)
    {
        MapObject item = SceneObjectPool<MapObjectPool, MapObject>.Instance.Get(path, type);
        item.transform.position = at;
        return item;
    }

    static void LetGo()
    {
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
        Engine.Frame();
    }

    [Fact]
    public void TheHumanPicksUpABoxAndThrowsItAtTheEnemyWhenHeLetsGo()
    {
        Arena.Build();
        Props.Box();
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        PlayerObject enemy = Arena.Spawn(1001, 2, new Vector3(0f, 0f, 5f), true);
        MapObject box = Drop("Pickable", MapObject.MapObjectType.Pickable, new Vector3(0f, 0.5f, 0.3f));

        Engine.Seconds(0.6f);
        Assert.Same(box, human.playerRoot.throwable);
        Assert.True(human.hasThrowable);
        Assert.Equal(human.holdPosition.position, box.transform.position);

        LetGo();
        Engine.Frame();
        Assert.False(human.hasThrowable);
        Assert.True(box.launched);
        Assert.True(box.GetComponent<Rigidbody>().velocity.z > 5f);
        Assert.False(enemy.APRController.stopped);

        Arena.Fly(box.GetComponent<Rigidbody>(), 12);
        Assert.True(enemy.APRController.stopped);
        Assert.True(enemy.playerRoot.rb.velocity.z > 0f);
        Assert.Equal(1, enemy.playerRoot.attackerFaction);
        Assert.Same(box, enemy.playerRoot.attacker);
    }

    [Fact]
    public void AnAIHoldingABoxThrowsItAtHisTargetByChance()
    {
        GameController controller = Arena.Build();
        controller.IsTraining = true;
        Props.Box();
        PlayerObject ai = Arena.Spawn(1001, 2, Vector3.zero);
        PlayerObject human = Arena.Spawn(1002, 1, new Vector3(0f, 0f, 4f), true);
        MapObject box = Drop("Pickable", MapObject.MapObjectType.Pickable, new Vector3(0f, 0.5f, 0.3f));

        Engine.Seconds(1.4f);
        Assert.True(ai.hasThrowable);
        Assert.False(box.launched);

        for (int i = 0; i < 100 && !box.launched; i++)
        {
            Engine.Frame();
        }
        Assert.True(box.launched);
        Assert.False(ai.hasThrowable);
        Arena.Fly(box.GetComponent<Rigidbody>(), 12);
        Assert.True(human.APRController.stopped);
        Assert.Equal(2, human.playerRoot.attackerFaction);
    }

    [Fact]
    public void AThrownBombExplodesOnItsTimerAndBlowsAwayAndParalysesThePlayersInside()
    {
        Arena.Build();
        Bomb prefab = Props.Bomb();
        prefab.twinkleTimer = 1f;
        Props.Fx("FX_CloudExplosionYellow", FXObject.FXType.Bomb);
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        PlayerObject enemy = Arena.Spawn(1001, 2, new Vector3(0f, 0f, 5f), true);
        MapObject bomb = Drop("Bomb", MapObject.MapObjectType.Bomb, new Vector3(0f, 0.5f, 0.3f));

        Engine.Seconds(1.1f);
        Assert.Same(bomb, human.playerRoot.throwable);
        Assert.Equal(2f, GameCamera.instance.ZoomFactor);

        LetGo();
        Engine.Seconds(1.5f);
        Assert.True(bomb.gameObject.activeSelf);
        Assert.NotEqual(Color.white, ((Bomb)bomb).meshRenderer.material.GetColor("_Color"));
        Assert.False(enemy.APRController.stopped);
        Vector3 blast = bomb.transform.position;

        Engine.Seconds(0.7f);
        Assert.False(bomb.gameObject.activeSelf);
        Assert.Contains(bomb, SceneObjectPool<MapObjectPool, MapObject>.Instance.cache);
        FXObject fx = Assert.Single(SceneObjectPool<FXObjectPool, FXObject>.Instance.all);
        Assert.True(fx.gameObject.activeSelf);
        Assert.Equal(blast, fx.transform.position);
        Assert.True(enemy.APRController.stopped);
        Assert.NotNull(enemy.playerRoot.GetComponent<ParalysisEffect>());
        Assert.Equal(1, enemy.playerRoot.attackerFaction);
        Assert.True(enemy.playerRoot.rb.velocity.z > 0f);

        Engine.Seconds(1.2f);
        Assert.Null(enemy.playerRoot.GetComponent<ParalysisEffect>());
        Assert.Equal(1f, GameCamera.instance.ZoomFactor);
    }

    [Fact]
    public void ABombPushesByDistanceBandAndOnceReusedNotThoseOfItsLastBlast()
    {
        Arena.Build();
        Props.Bomb();
        Props.Fx("FX_CloudExplosionYellow", FXObject.FXType.Bomb);
        float[] forces = new float[4];
        // around the bomb, out of each other's reach
        Vector3[] spots = { new Vector3(1.2f, 0f, 0f), new Vector3(-2.5f, 0f, 0f), new Vector3(0f, 0f, 3.5f), new Vector3(0f, 0f, -6f) };
        for (int i = 0; i < 4; i++)
        {
            int n = i;
            PlayerObject player = Arena.Spawn(1001, i + 2, spots[i], true);
            player.playerRoot.HitForceCalculated += f => forces[n] = f;
        }
        Bomb bomb = (Bomb)Drop("Bomb", MapObject.MapObjectType.Bomb, new Vector3(0f, Arena.Stand, 0f));
        bomb.launched = true; // thrown: the nearest one cannot pick it up
        Engine.Frames(2);

        bomb.bombTrigger.Detonate();

        Assert.True(forces[0] > 200f);
        Assert.Equal(0.71f, forces[1] / forces[0], 2);
        Assert.Equal(0.41f, forces[2] / forces[0], 2);
        Assert.Equal(0f, forces[3]);

        SceneObjectPool<MapObjectPool, MapObject>.Instance.Recycle(bomb);
        Engine.Frame();
        System.Array.Clear(forces, 0, 4);
        Assert.Same(bomb, Drop("Bomb", MapObject.MapObjectType.Bomb, new Vector3(0f, Arena.Stand, 30f)));
        Engine.Frames(2);
        bomb.bombTrigger.Detonate();
        Assert.Equal(new float[4], forces); // nobody near its new spot
    }

    [Fact]
    public void AHeldMissileAimsItsLaserAndThrownFliesStraightKnocksTheThrowerBackAndExplodesOnTheEnemy()
    {
        Arena.Build();
        Props.Missile();
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        PlayerObject enemy = Arena.Spawn(1001, 2, new Vector3(0f, 0f, 6f), true);
        enemy.playerRoot.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Missile missile = (Missile)Drop("Missile", MapObject.MapObjectType.Missile, new Vector3(0f, 0.5f, 0.3f));
        GameObject laser = Arena.Get<GameObject>(missile, "laser");
        Transform hitPoint = Arena.Get<Transform>(laser.GetComponent<AimingLaser>(), "hitPoint");

        Engine.Seconds(0.6f);
        Assert.Same(missile, human.playerRoot.throwable);
        Assert.True(laser.activeSelf);
        Assert.True(hitPoint.gameObject.activeSelf);
        Assert.Equal(6f - enemy.playerRoot.GetComponent<SphereCollider>().radius, hitPoint.position.z, 1); // the near side of his reach

        LetGo();
        Engine.Frame();
        Assert.False(laser.activeSelf);
        Assert.True(human.APRController.stopped);
        float z = missile.transform.position.z;
        Engine.Frames(2);
        Assert.True(missile.transform.position.z > z);
        Assert.False(enemy.APRController.stopped);

        Engine.Seconds(1f);
        Assert.False(missile.gameObject.activeSelf);
        Assert.Contains(missile, SceneObjectPool<MapObjectPool, MapObject>.Instance.cache);
        Assert.True(enemy.APRController.stopped);
        Assert.Equal(1, enemy.playerRoot.attackerFaction);
        Assert.Same(missile, enemy.playerRoot.attacker);

        enemy.playerRoot.transform.position = new Vector3(20f, Arena.Stand, 6f);
        int pushes = 0;
        enemy.playerRoot.HitForceCalculated += f => pushes++;
        PlayerObject next = Arena.Spawn(1001, 3, new Vector3(0f, 0f, 6f), true);
        Engine.Seconds(2f);
        Assert.Same(missile, Drop("Missile", MapObject.MapObjectType.Missile, new Vector3(0f, 0.5f, 0.3f)));
        Engine.Seconds(0.6f);
        Assert.Same(missile, human.playerRoot.throwable);
        LetGo();
        Engine.Seconds(1f);
        Assert.True(next.APRController.stopped);
        Assert.Equal(0, pushes); // its first flight's target, far off now
    }

    [Fact]
    public void AMissileThatMeetsNobodyGoesBackToItsPoolWhenItsAirTimeIsOver()
    {
        Arena.Build();
        Props.Missile();
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        Missile missile = (Missile)Drop("Missile", MapObject.MapObjectType.Missile, new Vector3(0f, 0.5f, 0.3f));
        Engine.Seconds(0.6f);

        LetGo();
        Engine.Seconds(1.8f);
        Assert.True(missile.gameObject.activeSelf);
        Engine.Seconds(0.3f);
        Assert.False(missile.gameObject.activeSelf);
        Assert.Contains(missile, SceneObjectPool<MapObjectPool, MapObject>.Instance.cache);
    }
}
