/*
 * Checks the scene object pools built on SceneObjectPool, whose all and cache lists the tests read
 * directly. Getting an object must parent it under the controller's collection for its kind. A
 * recycled object must wait in cache and be handed out again only for the same kind. Effects and
 * death sounds must return to their pools when they finish, and objects with a lifetime must
 * destroy themselves. Each test builds a controller through Arena.Build and registers the prefabs
 * the pools load by path.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class PoolTests : GameTest
{
    static MapObjectPool Maps => SceneObjectPool<MapObjectPool, MapObject>.Instance;

    /// <summary>
    /// Reads the audio source's member named playing through Arena.Get.
    /// </summary>
    static bool Playing(AudioSource source) => Arena.Get<bool>(source, "playing");

    /// <summary>
    /// Runs one frame after the key press so the key has been handled before the next assertion.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.PressKey(key);
        Engine.Frame();
    }

    [Fact]
    public void TheTestKeysGetAndRecycleAPickableAndABombUnderTheirCollectionsAndGetReusesTheRecycledOne()
    {
        GameController controller = Arena.Build();
        Props.Box();
        Props.Bomb();
        Test test = Engine.Placeholder<Test>();
        test.target.gameObject.SetActive(false); // no character in this scene: its blank controller stays off
        Activate(test);

        // In the Test component, A gets a pickable, S gets a bomb, and D and F recycle them.
        Press(KeyCode.A);
        Press(KeyCode.S);
        MapObject pickable = Maps.all[0];
        MapObject bomb = Maps.all[1];
        Assert.Equal(MapObject.MapObjectType.Pickable, pickable.mapObjectType);
        Assert.Same(controller.pickableCollection.transform, pickable.transform.parent);
        Assert.Same(controller.bombCollection.transform, bomb.transform.parent);
        Assert.Equal(new[] { pickable, bomb }, controller.CurrentMap.MapObjects);

        Press(KeyCode.D);
        Press(KeyCode.F);
        Assert.False(pickable.gameObject.activeSelf);
        Assert.False(bomb.gameObject.activeSelf);
        Assert.Empty(controller.CurrentMap.MapObjects);

        // A second A reuses the recycled pickable from the cache instead of creating one. The bomb
        // waits in cache, and all still counts two.
        Press(KeyCode.A);
        Assert.True(pickable.gameObject.activeSelf);
        Assert.False(bomb.gameObject.activeSelf);
        Assert.Equal(2, Maps.all.Count);
        Assert.Equal(new[] { pickable }, controller.CurrentMap.MapObjects);
        Assert.Equal(new[] { bomb }, Maps.cache);

        // Cleanup destroys every pooled object. Unity's bool conversion of a destroyed object is
        // false.
        controller.CleanupSceneObjectPool();
        Engine.Frame();
        Assert.False(pickable);
        Assert.False(bomb);
        Assert.Empty(Maps.all);
    }

    [Fact]
    public void AnEffectPlaysItsSoundWhenShownAndGoesBackToItsPoolWhenItsParticlesStop()
    {
        GameController controller = Arena.Build();
        Props.Fx("BodySlam", FXObject.FXType.PandaSkill);
        FXObjectPool pool = SceneObjectPool<FXObjectPool, FXObject>.Instance;

        FXObject fx = pool.Get("BodySlam", FXObject.FXType.PandaSkill);
        Assert.Same(controller.fxCollection.transform, fx.transform.parent);
        Assert.True(Playing(fx.audioSource));
        Assert.Contains(fx.audioSource, Arena.Get<List<AudioSource>>(AudioController.instance, "sfxs"));
        // The particles stop between 0.9 and 1.1 s, which sends the effect back into the pool's
        // cache.
        Engine.Seconds(0.9f);
        Assert.True(fx.gameObject.activeSelf);
        Engine.Seconds(0.2f);
        Assert.False(fx.gameObject.activeSelf);
        Assert.Contains(fx, pool.cache);

        // Stopped first, so Playing being true afterwards shows that Get restarted the sound.
        fx.audioSource.Stop();
        Assert.Same(fx, pool.Get("BodySlam", FXObject.FXType.PandaSkill));
        Assert.True(fx.gameObject.activeSelf);
        Assert.True(Playing(fx.audioSource));
        Assert.Empty(pool.cache);
        // With the cache now empty, another Get builds a new effect.
        Assert.NotSame(fx, pool.Get("BodySlam", FXObject.FXType.PandaSkill));
    }

    [Fact]
    public void ADeathSoundPlaysFromItsPoolAndIsRecycledWhenItsClipEnds()
    {
        GameController controller = Arena.Build();
        foreach (int id in new[] { 1001, 1002 })
        {
            CharacterDeathAuidoObject prefab = Engine.Placeholder<CharacterDeathAuidoObject>("Death" + id);
            prefab.modelId = id;
            prefab.audioSource.clip = Resources.Load<AudioClip>("Audio/Death" + id);
            Engine.Register("CharacterDeathAudio/" + id, prefab.gameObject);
        }
        CharacterDeathAuidoObjectPool pool = SceneObjectPool<CharacterDeathAuidoObjectPool, CharacterDeathAuidoObject>.Instance;

        CharacterDeathAuidoObject dog = pool.Get("CharacterDeathAudio/1001", 1001);
        Assert.Same(controller.characterDeathAudioCollection.transform, dog.transform.parent);
        Assert.True(Playing(dog.audioSource));
        // The clip has ended by 1.05 s, which deactivates the audio object.
        Engine.Seconds(1.05f);
        Assert.False(dog.gameObject.activeSelf);

        // The recycled 1001 sound is not handed out for model 1002, but it is reused for 1001,
        // leaving the cache empty.
        Assert.NotSame(dog, pool.Get("CharacterDeathAudio/1002", 1002));
        Assert.Same(dog, pool.Get("CharacterDeathAudio/1001", 1001));
        Assert.True(dog.gameObject.activeSelf);
        Assert.Empty(pool.cache);
    }

    [Fact]
    public void PoolsHandOutOnlyARecycledObjectOfTheKindAsked()
    {
        GameController controller = Arena.Build();
        Props.Box();
        Props.Bomb();
        Props.Plungers();
        Props.Gold("Gold_Big", GoldBuff.GoldType.Big, 5);
        Props.Gold("Gold_Small", GoldBuff.GoldType.Small, 1);
        BuffObjectPool buffs = SceneObjectPool<BuffObjectPool, BuffObject>.Instance;
        MeleeWeaponPool weapons = SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance;

        MapObject box = Maps.Get("Pickable", MapObject.MapObjectType.Pickable);
        Maps.Recycle(box);
        // A Bomb request does not receive the recycled box.
        Assert.NotSame(box, Maps.Get("Bomb", MapObject.MapObjectType.Bomb));

        BuffObject big = buffs.Get("Gold_Big", BuffObject.BuffType.Gold, GoldBuff.GoldType.Big);
        buffs.Recycle(big);
        // A small gold request gets a new buff, not the recycled big one. Getting big again brings
        // it back after small in the map's BuffObjects.
        GoldBuff small = buffs.GetGoldBuff("Gold_Small", GoldBuff.GoldType.Small);
        Assert.Equal(GoldBuff.GoldType.Small, small.goldType);
        Assert.Same(big, buffs.GetGoldBuff("Gold_Big", GoldBuff.GoldType.Big));
        Assert.Equal(new BuffObject[] { small, big }, controller.CurrentMap.BuffObjects);
        // A second recycle and get of the big buff keeps the map's order small, big.
        buffs.Recycle(big);
        Assert.Same(big, buffs.Get("Gold_Big", BuffObject.BuffType.Gold, GoldBuff.GoldType.Big));
        Assert.Equal(new BuffObject[] { small, big }, controller.CurrentMap.BuffObjects);
        Assert.Empty(buffs.cache);

        MeleeWeapon plunger = weapons.Get("Plungers/Plunger", MeleeWeapon.MeleeWeaponType.Plunger);
        Assert.StartsWith("Plunger", plunger.name);
        weapons.Recycle(plunger);
        // A severed-limb request does not get the recycled plunger, which is then reused for the
        // next plunger request.
        Assert.Equal(MeleeWeapon.MeleeWeaponType.SeveredLimb, weapons.Get("Plungers/SeveredLimb", MeleeWeapon.MeleeWeaponType.SeveredLimb).meleeWeaponType);
        Assert.Same(plunger, weapons.Get("Plungers/Plunger", MeleeWeapon.MeleeWeaponType.Plunger));
        Assert.Empty(weapons.cache);
    }

    [Fact]
    public void ShortLivedObjectsDestroyThemselvesAfterTheirTime()
    {
        ShortLivedObject shortLived = Engine.Placeholder<ShortLivedObject>();
        shortLived.lifeTime = 1f;
        LifeTimeBehaviour timed = Engine.Placeholder<LifeTimeBehaviour>();
        timed.lifeTime = 2f;
        Activate(shortLived, timed);

        // The one-second object still exists at 0.96 s and is gone by 1.04 s. The two-second
        // object survives until past 2 s.
        Engine.Seconds(0.96f);
        Assert.True(shortLived);
        Engine.Seconds(0.08f);
        Assert.False(shortLived);
        Assert.True(timed);
        Engine.Seconds(1.04f);
        Assert.False(timed);
    }
}
