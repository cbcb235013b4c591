/*
 * These tests spawn roles in an Arena, fire each role's skill either through the SkillButton or
 * straight with PlaySkill, and step simulated time to follow the skill from start to end. They
 * check energy cost and the button's display, the player root's movement, power and speed changes,
 * stun or panic on other players, effects taken from the FX pool, and how each effect is undone
 * when the skill ends. Button builds a SkillButton whose three counters share one registered
 * Number template, Shown reads the digits a counter displays, and Hero builds the arena with skill
 * effects and spawns one role before the test adds targets.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using View;
using Xunit;

public class SkillTests : GameTest
{
    /// <summary>The skill button of a match: an idle and an angry icon per role, and digit counters.</summary>
    static SkillButton Button()
    {
        // The digit template has ten child images, one per digit 0 to 9, and is registered
        // inactive at UI/Number.
        GameObject digit = new GameObject("Number");
        digit.SetActive(false);
        Number number = digit.AddComponent<Number>();
        for (int i = 0; i < 10; i++)
        {
            number.numbers.Add(Arena.Child<Image>(digit, i.ToString(), Vector3.zero));
        }
        Engine.Register("UI/Number", digit);
        SkillButton button = Engine.Placeholder<SkillButton>();
        button.CurrentPlayer.gameObject.SetActive(false);
        Object.Destroy(button.CurrentPlayer.gameObject);
        button.CurrentPlayer = null;
        // Seven idle and seven angry icons are indexed by role; the panda test reads index 1 for
        // role 1002.
        button.idleIcons = Enumerable.Range(0, 7).Select(i => Arena.Child<Image>(button.gameObject, "Idle" + i, Vector3.zero)).ToList();
        button.angerIcons = Enumerable.Range(0, 7).Select(i => Arena.Child<Image>(button.gameObject, "Anger" + i, Vector3.zero)).ToList();
        foreach (Numbers numbers in new[] { button.n1, button.n2, button.n3 })
        {
            // Each counter's own Number object is destroyed and replaced by the shared template.
            Object.Destroy(numbers.number.gameObject);
            numbers.number = number;
        }
        return button;
    }

    static string Shown(Numbers numbers)
    {
        // For each active Number it writes the index of its first active image; two digits showing
        // images 2 and 0 read as "20". A digit with no active image gives -1.
        return string.Concat(numbers.transform.GetComponentsInChildren<Number>().Where(n => n.gameObject.activeSelf)
            .Select(n => n.numbers.FindIndex(i => i.gameObject.activeSelf)));
    }

    static PlayerObject Hero(int id)
    {
        Arena.Build();
        Props.SkillEffects();
        PlayerObject hero = Arena.Spawn(id, 1, Vector3.zero);
        // One frame lets the spawned role finish setting up before the skill fires.
        Engine.Frame();
        return hero;
    }

    /// <summary>
    /// Positions are read from the player root, which is the part that moves during a skill.
    /// </summary>
    static Vector3 At(PlayerObject player) => player.playerRoot.transform.position;

    [Fact]
    public void TheSkillButtonShowsEnergyAgainstCostAndWhenFullATapSpendsItOnThePandasHopAndBlast()
    {
        Arena.Build();
        Props.SkillEffects();
        PlayerObject panda = Arena.Spawn(1002, 1, Vector3.zero);
        // The near player stands 3 units away and the far one 12, so only the near one is inside
        // the blast.
        PlayerObject near = Arena.Spawn(1001, 2, new Vector3(3f, 0f, 0f), true);
        PlayerObject far = Arena.Spawn(1001, 3, new Vector3(12f, 0f, 0f), true);
        SkillButton button = Button();
        Activate(button);
        PlayerData data = panda.GetPlayerData();
        Engine.Frame();
        // Counter n2 shows current energy, and n3 shows the cost.
        Assert.Equal("0", Shown(button.n2));
        data.AddEnergy(5);
        Engine.Frame();

        // 5 of a cost of 20 fills a quarter of the bar.
        Assert.Equal(5f / 20f, button.progressBar.fillAmount);
        Assert.Equal("5", Shown(button.n2));
        Assert.Equal("20", Shown(button.n3));
        Assert.True(button.idleIcons[1].gameObject.activeSelf);
        // A tap below the cost spends nothing.
        Click(button.self);
        Assert.Equal(5, data.GetCurrentEnergy());

        // Adding 15 reaches the full 20, which swaps the idle icon for the angry one.
        data.AddEnergy(15);
        Engine.Frame();
        Assert.Equal(1f, button.progressBar.fillAmount);
        Assert.True(button.angerIcons[1].gameObject.activeSelf);
        Assert.False(button.idleIcons[1].gameObject.activeSelf);
        Engine.Seconds(0.5f);

        Click(button.self);
        // A tap at full energy spends all 20.
        Assert.Equal(0, data.GetCurrentEnergy());
        Engine.Seconds(0.2f);
        Assert.Equal(1f, button.back3.color.a);
        Assert.Equal(Player.PlayerState.SkillFocus, panda.playerState);
        // Mid-hop the panda is more than 1.5 above standing height, and the near player is not yet
        // hit.
        Assert.True(At(panda).y > Arena.Stand + 1.5f);
        Assert.False(near.APRController.stopped);

        Engine.Seconds(0.3f);
        // After 0.5 s the panda has landed; the blast stops the near player, pushes it along +x,
        // paralyses it and credits faction 1, the panda's faction.
        Assert.Equal(Arena.Stand, At(panda).y, 2);
        Assert.Equal(Player.PlayerState.Normal, panda.playerState);
        Assert.True(near.APRController.stopped);
        Assert.True(near.playerRoot.rb.velocity.x > 0f);
        Assert.NotNull(near.playerRoot.GetComponent<ParalysisEffect>());
        Assert.Equal(1, near.playerRoot.attackerFaction);
        Assert.False(far.APRController.stopped);
        // The blast takes exactly one effect from the pool.
        Assert.True(SceneObjectPool<FXObjectPool, FXObject>.Instance.all.Single().gameObject.activeSelf);
        Engine.Frame();
        // Once the energy is spent, the next frame shows the idle icon again.
        Assert.True(button.idleIcons[1].gameObject.activeSelf);
    }

    [Fact]
    public void TheDogDashesAtTheNearestPlayerAheadWithThreeMorePowerUntilTheDashEnds()
    {
        PlayerObject dog = Hero(1001);
        PlayerObject ahead = Arena.Spawn(1002, 2, new Vector3(3f, 0f, 6f), true);
        int power = dog.GetData().GetPower(0);

        dog.PlaySkill(1001);
        Engine.Frame();
        // During the dash, power is 3 higher and the second renderer is red.
        Assert.Equal(power + 3, dog.GetData().GetPower(0));
        Assert.Equal(Color.red, dog.meshRenderers[1].material.color);

        Engine.Seconds(0.9f);
        // The direction runs from the dog's start at standing height toward the player ahead.
        Vector3 way = (At(ahead) - Vector3.up * Arena.Stand).normalized;
        // After 0.9 s the dog has gone 12.5 from its start along that direction, and power and
        // colour are back to normal.
        Assert.Equal(12.5f, Vector3.Distance(Vector3.up * Arena.Stand, At(dog)), 1);
        Assert.Equal(way.x * 12.5f, At(dog).x, 1);
        Assert.Equal(power, dog.GetData().GetPower(0));
        Assert.Equal(Color.white, dog.meshRenderers[1].material.color);
        Assert.Equal(Player.PlayerState.Normal, dog.playerState);
    }

    [Fact]
    public void TheEagleFliesAheadAndHisEggBombBlowsAwayEnemiesWhereHeTookOff()
    {
        PlayerObject eagle = Hero(1003);
        Props.Fx("FX_CloudExplosionYellow", FXObject.FXType.Bomb);
        // The enemy stands 2 units behind the eagle's take-off point.
        PlayerObject enemy = Arena.Spawn(1002, 2, new Vector3(0f, 0f, -2f), true);

        eagle.PlaySkill(1003);
        Engine.Seconds(0.5f);
        // At 0.5 s the eagle is above 5; at 1.1 s it is at z 10 near the ground, and the enemy is
        // not yet hit.
        Assert.True(At(eagle).y > 5f);
        Engine.Seconds(0.6f);
        Assert.Equal(10f, At(eagle).z, 1);
        Assert.True(At(eagle).y < 2f);
        Assert.False(enemy.APRController.stopped);

        Engine.Seconds(1.2f);
        // 1.2 s later the egg bomb at the take-off point stops the enemy and credits faction 1,
        // while the eagle itself is not stopped.
        Assert.True(enemy.APRController.stopped);
        Assert.Equal(1, enemy.playerRoot.attackerFaction);
        Assert.False(eagle.APRController.stopped);
    }

    [Fact]
    public void TheMonkeyLeapsFifteenAheadRaisingDustWhereHeLeavesAndLands()
    {
        PlayerObject monkey = Hero(1004);

        monkey.PlaySkill(1004);
        Engine.Frame();
        FXObject dust = SceneObjectPool<FXObjectPool, FXObject>.Instance.all.Single();
        // The first dust appears at the take-off point, z 0.
        Assert.Equal(0f, dust.transform.position.z, 1);
        Engine.Seconds(0.5f);
        Assert.True(At(monkey).y > 10f);
        Engine.Seconds(0.6f);
        Assert.Equal(15f, At(monkey).z, 1);
        // The same pooled effect is used again and moved to the landing at z 15.
        Assert.Same(dust, SceneObjectPool<FXObjectPool, FXObject>.Instance.all.Single());
        Assert.True(dust.gameObject.activeSelf);
        Assert.Equal(15f, dust.transform.position.z, 1);
        Assert.Equal(Player.PlayerState.Normal, monkey.playerState);
    }

    [Fact]
    public void TheHorseGetsThreePowerAndMoreSpeedForItsFocusTime()
    {
        PlayerObject horse = Hero(1005);
        int power = horse.GetData().GetPower(0);
        Transform redCircle = Arena.Get<Transform>(horse, "redCircle");

        horse.PlaySkill(1005);
        Engine.Frame();
        Assert.Equal(power + 3, horse.GetData().GetPower(0));
        // During focus, moveSpeed is 2, the red circle shows and the skill material replaces the
        // normal one.
        Assert.Equal(2f, horse.APRController.moveSpeed);
        Assert.True(redCircle.gameObject.activeSelf);
        Assert.Same(horse.playerRoot.releaseSkillMat, horse.meshRenderers[0].material);
        Assert.Equal(Player.PlayerState.Normal, horse.playerState);

        // Still boosted at 7.8 s and back to normal by 8.1 s, so the focus time ends between the
        // two.
        Engine.Seconds(7.8f);
        Assert.Equal(power + 3, horse.GetData().GetPower(0));
        Engine.Seconds(0.3f);
        Assert.Equal(power, horse.GetData().GetPower(0));
        Assert.Equal(0f, horse.APRController.moveSpeed);
        Assert.False(redCircle.gameObject.activeSelf);
        Assert.Same(horse.playerRoot.OriginMat, horse.meshRenderers[0].material);
    }

    [Fact]
    public void TheHippoMarksHisLandingLeapsThirteenAheadAndBlastsWhoStandsThere()
    {
        PlayerObject hippo = Hero(1006);
        // The mark template removes itself 2 s after it is spawned.
        GameObject sign = new GameObject("TargetSign");
        sign.SetActive(false);
        sign.AddComponent<LifeTimeBehaviour>().lifeTime = 2f;
        Engine.Register("TargetSign", sign);
        // The enemy stands about 2.2 units from the landing point at z 13.
        PlayerObject enemy = Arena.Spawn(1002, 2, new Vector3(2f, 0f, 14f), true);

        hippo.PlaySkill(1006);
        Engine.Frame();
        GameObject mark = GameObject.Find("TargetSign(Clone)");
        // On the first frame the mark is placed 13 straight ahead, at standing height.
        Assert.Equal(new Vector3(0f, Arena.Stand, 13f), mark.transform.position);

        Engine.Seconds(1.1f);
        Assert.Equal(13f, At(hippo).z, 1);
        Assert.True(enemy.APRController.stopped);
        Assert.Equal(1, enemy.playerRoot.attackerFaction);
        Engine.Seconds(1f);
        // At 2.1 s the mark's 2 s lifetime has passed; it has been destroyed, so Unity's bool test
        // on it is false.
        Assert.False(mark);
    }

    [Fact]
    public void TheUnicornsFlashPanicsEveryoneWithinThirteenForThreeSeconds()
    {
        PlayerObject unicorn = Hero(1007);
        // The near player is about 11.3 away, inside 13; the far one is 14 away, outside.
        PlayerObject near = Arena.Spawn(1002, 2, new Vector3(-8f, 0f, -8f), true);
        PlayerObject far = Arena.Spawn(1002, 3, new Vector3(14f, 0f, 0f), true);
        float speed = near.GetPlayerData().Character.GetActualVelocity();

        unicorn.PlaySkill(1007);
        Engine.Seconds(0.3f);
        // Panic stops attacks, starts a random walk, shows the stun image, lowers speed and
        // credits faction 1.
        Assert.False(near.canAttack);
        Assert.True(near.randomWalk);
        Assert.True(near.playerRoot.stunImg.gameObject.activeSelf);
        Assert.True(near.GetPlayerData().Character.GetActualVelocity() < speed);
        Assert.Equal(1, near.playerRoot.attackerFaction);
        Assert.True(far.canAttack);

        // After three more seconds, attacking, the stun image and the first speed all return.
        Engine.Seconds(3f);
        Assert.True(near.canAttack);
        Assert.False(near.playerRoot.stunImg.gameObject.activeSelf);
        Assert.Equal(speed, near.GetPlayerData().Character.GetActualVelocity());
    }
}
