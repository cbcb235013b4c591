/*
 * Checks the match rules for AI target choice, random walking off an obstacle, repeat object hits,
 * walking over ground and steps, reach, and camera zoom. Each test spawns characters on the arena
 * that the constructor built, advances frames with Engine.Frame, Frames, Seconds or Until, and
 * then asserts on targets, root positions, controller state or the camera offset. Build must run
 * before any Spawn, because Spawn loads the "SceneObject/<id>" prefab that Build registers for
 * roles 1002 and 1006.
 */
using UnityEngine;
using Xunit;
using static CombatArena;

public class CombatRuleTests : GameTest
{
    /// <summary>
    /// xUnit makes a new instance for each fact, so each test starts from its own Build.
    /// </summary>
    public CombatRuleTests()
    {
        Build();
    }

    [Fact]
    public void AIFavoursTheHumanWithinFifteenMetresElseChasesTheNearestPlayer()
    {
        // Distances from the human at the origin: near is 12 and nearFriend is about 13.3, both
        // within fifteen. Far is about 18.7 and farFriend about 20.1, both beyond fifteen, and
        // those two stand 4 apart.
        PlayerObject human = Spawn(1002, 1, At(0f, 0f));
        PlayerObject near = Spawn(1006, 2, At(-12f, 0f));
        PlayerObject far = Spawn(1006, 3, At(18f, 5f));
        PlayerObject nearFriend = Spawn(1006, 4, At(-13f, 3f));
        PlayerObject farFriend = Spawn(1006, 5, At(18f, 9f));

        Engine.Frame();

        Assert.Same(human, near.target);
        Assert.Same(human, nearFriend.target);
        // The pair beyond fifteen do not fall back to the human: each picks the other, its nearest
        // player.
        Assert.Same(farFriend, far.target);
        Assert.Same(far, farFriend.target);
    }

    [Fact]
    public void AIOnAnObstacleWalksAtRandomUntilItIsOffIt()
    {
        // The rock spans x and z from 3 to 7, and its top is at 0.6, so the hippo spawned at (5,
        // 5) starts on it.
        Block("Rock", LayerType.Obstacle, new Vector3(5f, 0.1f, 5f), new Vector3(4f, 1f, 4f));
        Spawn(1002, 1, At(-15f, -15f));
        PlayerObject hippo = Spawn(1006, 2, At(5f, 5f));

        Engine.Frames(2);
        Assert.True(hippo.randomWalk);
        Vector3 at = RootOf(hippo);
        Assert.True(Until(1f, () =>
        {
            if (hippo.randomWalk)
            {
                at = RootOf(hippo); // where the frame that ends the random walk finds him
            }
            return !hippo.randomWalk;
        }));
        // The rock's half-width is 2, so this asserts that the walk ended outside its footprint on
        // at least one axis.
        Assert.True(System.Math.Abs(at.x - 5f) > 2f || System.Math.Abs(at.z - 5f) > 2f);
    }

    [Fact]
    public void AnObjectHitsItsVictimOnceUntilHeStandsAgainAndNotDuringASkill()
    {
        PlayerObject human = Spawn(1002, 1, At(0f, 0f));
        Engine.Frame();
        Rigidbody root = human.APRController.APR_Bodies[0];

        // The second hit, ten times harder, comes while the first still holds, and root.velocity
        // shows that only the first hit took effect.
        human.playerRoot.HitWithObject(this, new Vector3(0f, 0f, 26f), 7f, 0.2f);
        human.playerRoot.HitWithObject(this, new Vector3(0f, 0f, 260f), 7f, 0.2f);
        Assert.Equal(new Vector3(0f, 0f, 26f), root.velocity);

        // Once the victim stands again, a new hit stops him again.
        Assert.True(Until(2f, () => !human.APRController.stopped));
        human.playerRoot.HitWithObject(this, new Vector3(0f, 0f, 26f), 7f, 0.2f);
        Assert.True(human.APRController.stopped);

        Assert.True(Until(2f, () => !human.APRController.stopped));
        // During SkillFocus a hit neither stops the controller nor changes the root's velocity.
        human.playerState = Player.PlayerState.SkillFocus;
        Vector3 velocity = root.velocity;
        human.playerRoot.HitWithObject(this, new Vector3(0f, 0f, 26f), 8f, 0.2f);
        Assert.False(human.APRController.stopped);
        Assert.Equal(velocity, root.velocity);
    }

    [Fact]
    public void HumanWalksOnlyOnTheGroundAndUpAStepAndNotWhileRecoveringFromAHit()
    {
        // The step's top is at 0.8, which is 0.3 above the floor's top, and it starts at z = 5.
        // The human drops from y = 6, and the pointer drag upward walks him toward +z.
        Block("Step", LayerType.Ground, new Vector3(0f, 0.3f, 20f), new Vector3(40f, 1f, 30f));
        PlayerObject human = Spawn(1002, 1, new Vector3(0f, 6f, 0f));
        Drag(new Vector2(500f, 300f), new Vector2(500f, 400f));

        Engine.Seconds(0.4f);
        // While he is still falling, the drag moves him no distance.
        Assert.Equal(0f, RootOf(human).z);
        Assert.True(Until(1f, () => RootOf(human).z > 1f));
        Assert.Equal(StandY, RootOf(human).y, 3);

        // After the hit he holds still for 0.4 s and is walking again within a further 0.3 s.
        human.APRController.Hit();
        float z = RootOf(human).z;
        Engine.Seconds(0.4f);
        Assert.Equal(z, RootOf(human).z);
        Engine.Seconds(0.3f);
        Assert.True(RootOf(human).z > z + 1f);
        Assert.True(Until(2f, () => RootOf(human).z > 6f));
        // A root past z = 6 stands on the step, so it is 0.3 higher at 1.55.
        Assert.Equal(StandY + 0.3f, RootOf(human).y, 3);
    }

    [Fact]
    public void ACharactersReachIsTheSameWhicheverWayHeIsTurned()
    {
        PlayerObject human = Spawn(1002, 1, At(0f, 0f));
        PlayerObject hippo = Spawn(1006, 2, At(2.6f, 0f));
        // The hippo is disabled, so it takes no turn of its own. Any PowerLevelCalculated event
        // from either character counts as a shove.
        hippo.enabled = false;
        int shoves = 0;
        human.playerRoot.PowerLevelCalculated += p => shoves++;
        hippo.playerRoot.PowerLevelCalculated += p => shoves++;
        foreach (float angle in new[] { 0f, 30f, 45f, 60f })
        {
            human.playerRoot.transform.rotation = hippo.playerRoot.transform.rotation = Quaternion.Euler(0f, angle, 0f);
            Engine.Frames(2);
            Assert.Equal(0, shoves);
        }

        // The distances 2.6 and 1.9 lie on either side of 2, the sum of the two radius-1 reach
        // spheres set on each root.
        hippo.playerRoot.transform.position = At(1.9f, 0f);
        Engine.Frame();
        Assert.NotEqual(0, shoves);
    }

    [Fact]
    public void ZoomCameraPullsTheCameraBackSmoothlyAndReturnsIt()
    {
        PlayerObject human = Spawn(1002, 1, At(0f, 0f));
        ZoomCamera zoom = Camera.main.GetComponent<ZoomCamera>();
        Engine.Frames(2);
        Vector3 offset = CameraView.position - RootOf(human);

        zoom.ZoomIn();
        Engine.Frame();
        Assert.Equal(offset, CameraView.position - RootOf(human));

        // The pull-back is halfway after 0.2 s and complete by 0.5 s, when the offset is exactly
        // 1.5 times the original.
        zoom.ZoomOut(human, 1.5f, 0.4f);
        Engine.Seconds(0.2f);
        float pulled = (CameraView.position - RootOf(human)).magnitude / offset.magnitude;
        Assert.InRange(pulled, 1.05f, 1.45f);
        Engine.Seconds(0.3f);
        Assert.Equal(offset * 1.5f, CameraView.position - RootOf(human));

        zoom.ZoomIn();
        Engine.Seconds(0.5f);
        Assert.Equal(offset, CameraView.position - RootOf(human));

        zoom.ZoomOut(human, 1.5f, 0.4f);
        // The human is destroyed while the camera is pulled back, yet the zoom factor still
        // returns to 1.
        Object.Destroy(human.gameObject);
        Engine.Seconds(0.5f);
        Assert.Equal(1f, GameCamera.instance.ZoomFactor);
    }
}
