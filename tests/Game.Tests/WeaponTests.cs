/*
 * Sets up an arena, spawns players and drops melee pickups near them, then advances simulated time
 * and checks what each weapon type does. The types covered are a plunger, a severed limb, a hammer
 * head and a gold coin. Drop takes weapons from the shared MeleeWeaponPool, so later asserts can
 * check that a weapon went back into that pool's cache and that a second Drop hands out the same
 * instance. LetGo stands in for the player's throw input. Hazard builds a standalone trigger that
 * hits with a chosen power.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class WeaponTests : GameTest
{
    static T Drop<T>(string path, MeleeWeapon.MeleeWeaponType type, Vector3 at) where T : MeleeWeapon
    {
        // The pool is asked by resource path and type together. The cast throws an
        // InvalidCastException if the returned object is not a T.
        MeleeWeapon weapon = SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance.Get(path, type);
        weapon.transform.position = at;
        return (T)weapon;
    }

    static void LetGo()
    {
        // The button is held down for exactly one frame and then released, which the tests use as
        // the throw.
        Input.SetMouseButton(0, true);
        Engine.Frame();
        Input.SetMouseButton(0, false);
    }

    static GameObject Hazard(float power, Vector3 at)
    {
        GameObject go = new GameObject("Hammer");
        // The object stays inactive while its components are added and attackPower is set, so they
        // are in place before it becomes active.
        go.SetActive(false);
        go.AddComponent<BoxCollider>().isTrigger = true;
        // Sets the HammerHead field named attackPower through the arena helper; the limb test uses
        // this value to pick a weak or a hard hit.
        Arena.Set(go.AddComponent<HammerHead>(), "attackPower", power);
        go.transform.position = at;
        go.SetActive(true);
        return go;
    }

    [Fact]
    public void APlungerSitsInTheHandSwingsAtTheEnemyAndThrownSticksToHimStunsHimAndGoesBackToItsPool()
    {
        Arena.Build();
        Props.Plungers();
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        PlayerObject enemy = Arena.Spawn(1001, 2, new Vector3(0f, 0f, 4f), true);
        Plunger plunger = Drop<Plunger>("Plungers/Plunger", MeleeWeapon.MeleeWeaponType.Plunger, new Vector3(0f, 0.5f, 0.3f));

        Engine.Seconds(0.7f);
        Assert.Same(plunger, human.weapon);
        Assert.Same(human.weaponPosition, plunger.transform.parent);
        Assert.True(plunger.isAttacking);
        // The expected swing is entry 3 of each pose in rightHandAttack, compared with the
        // rotation the controller sets on joint 3.
        Quaternion[] swing = new PlungerData().rightHandAttack.Select(pose => pose[3].data).ToArray();
        Assert.Contains(human.APRController.GetJoints()[3].targetRotation, swing);

        LetGo();
        Engine.Seconds(1.5f);
        Assert.Same(enemy.APRController.GetARPHead().transform, plunger.transform.parent);
        Assert.False(enemy.canAttack);
        Assert.True(enemy.playerRoot.stunImg.gameObject.activeSelf);
        Assert.False(human.hasEquipment);
        Assert.True(plunger.hasOwner()); // nobody takes it while it spins on his head

        // The stun has ended by 4.1 s after the throw (1.5 + 2.6).
        Engine.Seconds(2.6f);
        Assert.True(enemy.canAttack);
        Assert.False(enemy.playerRoot.stunImg.gameObject.activeSelf);
        // At 5.2 s the plunger is inactive and back in the pool cache, and the enemy's recorded
        // attacker faction is 1, the thrower's.
        Engine.Seconds(1.1f);
        Assert.False(plunger.gameObject.activeSelf);
        Assert.Contains(plunger, SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance.cache);
        Assert.Equal(1, enemy.playerRoot.attackerFaction);
    }

    [Fact]
    public void APlungerThrownWithNoEnemyAboutFliesAheadAndCanBePickedUpAgain()
    {
        Arena.Build();
        Props.Plungers();
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        Plunger plunger = Drop<Plunger>("Plungers/Plunger", MeleeWeapon.MeleeWeaponType.Plunger, new Vector3(0f, 0.5f, 0.3f));
        Engine.Seconds(0.7f);
        Assert.Same(plunger, human.weapon);

        LetGo();
        Engine.Seconds(1.5f);
        Assert.NotSame(human.weaponPosition, plunger.transform.parent);
        // With nobody to stick to, it ends up more than 1 unit ahead of a thrower standing at z =
        // 0.
        Assert.True(plunger.transform.position.z > 1f);
        Assert.False(plunger.hasOwner());
    }

    [Fact]
    public void ASeveredLimbAddsItsPowerWhileHeldAndIsDroppedOnAHardHitOnly()
    {
        Arena.Build();
        Props.Plungers();
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        Arena.Spawn(1001, 2, new Vector3(0f, 0f, 12f), true);
        int power = human.GetData().PowerLevel;
        Drop<SeveredLimb>("Plungers/SeveredLimb", MeleeWeapon.MeleeWeaponType.SeveredLimb, new Vector3(0f, 0.5f, 0.3f));

        Engine.Seconds(0.7f);
        Assert.True(human.hasEquipment);
        // Holding the limb adds 3 to the holder's power level, and losing it takes the 3 away
        // again.
        Assert.Equal(power + 3, human.GetData().PowerLevel);

        // The hazard is placed 0.8 behind the holder. At power 150 the limb stays, and the second
        // hazard at 450 knocks it loose.
        Hazard(150f, human.playerRoot.transform.position + new Vector3(0f, 0f, -0.8f));
        Engine.Seconds(1.5f);
        Assert.True(human.hasEquipment);
        Assert.Equal(power + 3, human.GetData().PowerLevel);

        Hazard(450f, human.playerRoot.transform.position + new Vector3(0f, 0f, -0.8f));
        Engine.Seconds(1.5f);
        Assert.False(human.hasEquipment);
        Assert.Equal(power, human.GetData().PowerLevel);
    }

    [Fact]
    public void TheHammerHeadKnocksDownAnEnemyItMeetsWhileSwingingAndIsThrownOnceItsPickupIsOver()
    {
        Arena.Build();
        Props.Hammer();
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        // The enemy starts at z = 5, out of the swing's reach, so it is not stopped at first.
        PlayerObject enemy = Arena.Spawn(1001, 2, new Vector3(0f, 0f, 5f), true);
        MeleeHammer hammer = Object.Instantiate(Resources.Load<MeleeHammer>("MeleeHammer"));
        hammer.transform.position = new Vector3(0f, 0.5f, 0.3f);

        Engine.Seconds(0.3f);
        Assert.Same(hammer, human.weapon);
        Assert.True(hammer.isAttacking);
        Assert.False(enemy.APRController.stopped);

        // Moved to z = 2.5 inside the swing, it is stopped within one frame and pushed along +z.
        enemy.playerRoot.transform.position = new Vector3(0.5f, Arena.Stand, 2.5f);
        Engine.Frame();
        Assert.True(enemy.APRController.stopped);
        Assert.True(enemy.playerRoot.rb.velocity.z > 0f);

        LetGo();
        Engine.Frame();
        Assert.Same(human.weaponPosition, hammer.transform.parent); // its pickup takes half a second
        // Counting 0.3 s, one frame and 0.2 s, at least half a second has passed since the pickup,
        // so the throw goes through.
        Engine.Seconds(0.2f);
        Assert.NotSame(human.weaponPosition, hammer.transform.parent);
    }

    [Fact]
    public void AGoldCoinHeldForItsTimeAddsItsScore()
    {
        Arena.Build();
        Props.GoldEgg();
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        GoldCoin coin = Drop<GoldCoin>("GoldEgg", MeleeWeapon.MeleeWeaponType.GoldEgg, new Vector3(0f, 0.5f, 0.3f));

        Engine.Seconds(0.2f);
        Assert.Same(coin, human.weapon);
        // The coin hangs on the player root, not on weaponPosition like the plunger.
        Assert.Same(human.playerRoot.transform, coin.transform.parent);
        Engine.Seconds(3f);
        // At 3.2 s of holding there is still no score. At 3.7 s the coin has added 15, left the
        // hand and been deactivated.
        Assert.Equal(0, human.GetPlayerData().totalScore);

        Engine.Seconds(0.5f);
        Assert.Equal(15, human.GetPlayerData().totalScore);
        Assert.False(human.hasEquipment);
        Assert.False(coin.gameObject.activeSelf);

        Props.Box();
        MapObject box = SceneObjectPool<MapObjectPool, MapObject>.Instance.Get("Pickable", MapObject.MapObjectType.Pickable);
        box.transform.position = human.playerRoot.transform.position;
        PlayerObject next = Arena.Spawn(1001, 2, new Vector3(0f, 0f, 6f), true);
        // The pool hands out the same coin again. The box placed at the human's feet is taken as a
        // throwable, and the coin goes to the newly spawned player.
        Assert.Same(coin, Drop<GoldCoin>("GoldEgg", MeleeWeapon.MeleeWeaponType.GoldEgg, new Vector3(0f, 0.5f, 6.3f)));
        Engine.Seconds(0.6f);
        Assert.Same(box, human.playerRoot.throwable);
        Assert.Same(coin, next.weapon);
    }

    [Fact]
    public void AGoldCoinHolderWhoIsAttackedDropsItAndScoresNothing()
    {
        Arena.Build();
        Props.GoldEgg();
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        PlayerObject enemy = Arena.Spawn(1001, 2, new Vector3(0f, 0f, 6f), true);
        GoldCoin coin = Drop<GoldCoin>("GoldEgg", MeleeWeapon.MeleeWeaponType.GoldEgg, new Vector3(0f, 0.5f, 0.3f));
        Engine.Seconds(1f);
        Assert.Same(coin, human.weapon);

        // The enemy is put 0.8 in front of the holder, close enough to knock the coin loose within
        // 0.2 s.
        enemy.playerRoot.transform.position = new Vector3(0f, Arena.Stand, 0.8f);
        Engine.Seconds(0.2f);
        Assert.False(human.hasEquipment);
        Assert.Null(human.weapon);
        Assert.NotSame(human.playerRoot.transform, coin.transform.parent);

        // By then 4.2 s have passed since the drop, longer than the 3.7 s that scored in the
        // earlier test, yet nothing was added.
        Engine.Seconds(3f);
        Assert.Equal(0, human.GetPlayerData().totalScore);
    }

    [Fact]
    public void AGoldCoinItsHolderThrowsScoresNothing()
    {
        Arena.Build();
        Props.GoldEgg();
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        Arena.Spawn(1001, 2, new Vector3(0f, 0f, 6f), true);
        GoldCoin coin = Drop<GoldCoin>("GoldEgg", MeleeWeapon.MeleeWeaponType.GoldEgg, new Vector3(0f, 0.5f, 0.3f));
        Engine.Seconds(1f);
        Assert.Same(coin, human.weapon);

        LetGo();
        // Three seconds after the throw there is still no score; the coin left the hand before its
        // time was up.
        Engine.Seconds(3f);
        Assert.Null(human.weapon);
        Assert.NotSame(human.playerRoot.transform, coin.transform.parent);
        Assert.Equal(0, human.GetPlayerData().totalScore);
    }

    [Fact]
    public void AGoldCoinKnockedOutOfAnAIsHandsCanBeHeldAgainOnceItLies()
    {
        Arena.Build();
        Props.GoldEgg();
        PlayerObject ai = Arena.Spawn(1002, 2, Vector3.zero, true);
        PlayerObject human = Arena.Spawn(1001, 1, new Vector3(0f, 0f, 6f));
        GoldCoin coin = Drop<GoldCoin>("GoldEgg", MeleeWeapon.MeleeWeaponType.GoldEgg, new Vector3(0f, 0.5f, 0.3f));
        Engine.Seconds(1f);
        Assert.Same(coin, ai.playerRoot.weapon);

        human.playerRoot.transform.position = new Vector3(0f, Arena.Stand, 0.8f);
        Engine.Seconds(0.2f);
        Assert.Null(ai.weapon);
        // The human is sent back to z = 6 so it cannot take the coin, and 1.2 s pass before the
        // coin is moved under the AI.
        human.playerRoot.transform.position = new Vector3(0f, Arena.Stand, 6f);
        Engine.Seconds(1.2f);
        coin.transform.position = ai.playerRoot.transform.position + new Vector3(0f, -0.5f, 0.3f);
        Engine.Seconds(1f);
        Assert.Same(coin, ai.playerRoot.weapon);
        Assert.Same(ai.playerRoot.transform, coin.transform.parent);
    }
}
