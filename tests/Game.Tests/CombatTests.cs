/*
 * Covers the core fight loop on the arena: spawning and camera follow, joystick walking, punches
 * and knockback, ragdoll hits, falling into a death trigger, AI chasing, back attacks, paralysis,
 * the punch sequence, and the ForceTest probe. Each test spawns roles 1002 and 1006, or uses bare
 * objects, advances frames, and asserts on roots, joints, controller flags and PlayerManager
 * state. Positions come from At, so roots start at StandY on the floor.
 */
using System.Linq;
using UnityEngine;
using Utils;
using Xunit;
using static CombatArena;

public class CombatTests : GameTest
{
    public CombatTests()
    {
        Build();
    }

    /// <summary>
    /// True only when every transform under the character is on the layer. Characters builds all of
    /// them on SceneObject, so a MajorPlayer result shows the whole hierarchy was moved.
    /// </summary>
    static bool OnLayer(PlayerObject player, LayerType layer)
    {
        return player.GetComponentsInChildren<Transform>().All(t => t.gameObject.layer == GameLayer.GetLayer(layer));
    }

    [Fact]
    public void SpawnedHumanIsTheMajorPlayerAndTheCameraFollowsHim()
    {
        PlayerObject human = Spawn(1002, 1, At(0f, 0f));
        PlayerObject ai = Spawn(1006, 2, At(5f, 0f));
        Engine.Frames(2);

        Assert.Equal(1, human.playerRoot.ally);
        Assert.Equal(2, ai.playerRoot.ally);
        Assert.True(OnLayer(human, LayerType.MajorPlayer));
        Assert.True(OnLayer(ai, LayerType.SceneObject));
        Vector3 offset = CameraView.position - RootOf(human);
        // The camera sits more than 5 above and more than 5 behind the human.
        Assert.True(offset.y > 5f && offset.z < -5f);

        human.playerRoot.transform.position = At(3f, 4f);
        Engine.Frame();
        // After the root is moved, one frame is enough for the camera to keep the same offset.
        Assert.Equal(offset, CameraView.position - RootOf(human));
    }

    [Fact]
    public void HeldDraggedPointerWalksTheHumanTheJoysticksWayUntilReleased()
    {
        PlayerObject human = Spawn(1002, 1, At(0f, 0f));
        Engine.Frame();
        float speed = human.GetData().GetActualVelocity();

        // A drag to the right, from 500 to 560 on x with y unchanged, is meant to walk the human
        // along +x.
        Drag(new Vector2(500f, 300f), new Vector2(560f, 300f));
        Engine.Seconds(1f);
        Vector3 walked = RootOf(human);
        // After one second he has covered about speed units, so GetActualVelocity reads as units
        // per second.
        Assert.InRange(walked.x, speed - 1f, speed + 1f);
        Assert.InRange(walked.z, -0.01f, 0.01f);
        Assert.InRange(human.playerRoot.transform.forward.x, 0.99f, 1.01f);

        Input.SetMouseButton(0, false);
        Engine.Seconds(0.5f);
        // Releasing the button stops him exactly where he was.
        Assert.Equal(walked, RootOf(human));
    }

    [Fact]
    public void EnemyInReachIsPunchedAndKnockedBackByThePowerAgainstHisWeight()
    {
        PlayerObject human = Spawn(1002, 1, At(0f, 0f));
        // The hippo stands 3 ahead along +z, within punching reach.
        PlayerObject hippo = Spawn(1006, 2, At(0f, 3f));
        int power = 0;
        human.playerRoot.PowerLevelCalculated += p => power = p;
        Quaternion stand = human.APRController.GetJoints()[3].targetRotation;

        Engine.Frame();
        // Within the first frame, joint 3 already leaves its standing target, which marks the
        // start of a punch.
        Assert.NotEqual(stand, human.APRController.GetJoints()[3].targetRotation);

        Engine.Seconds(0.4f);
        // The test expects this fixed power level for a panda punching a hippo.
        Assert.Equal(196, power);
        Assert.Equal(1, hippo.playerRoot.attackerFaction);
        Assert.Same(human.playerRoot, hippo.playerRoot.attacker);
        Assert.True(hippo.APRController.InHitRecover());
        // The hippo is pushed back from z = 3 to beyond 3.5.
        Assert.True(RootOf(hippo).z > 3.5f);
    }

    [Fact]
    public void HitByAnObjectTheRagdollFliesLimpThenStandsUpOnTheGround()
    {
        PlayerObject human = Spawn(1002, 1, At(0f, 0f));
        Engine.Frame();

        // The hit launches the human up and forward at 78 on both y and z.
        human.playerRoot.HitWithObject(this, new Vector3(0f, 78f, 78f), 7f, 0.5f);
        Engine.Seconds(0.4f);
        // While the human is limp, every joint is Free. Once he recovers, every joint is back to
        // the Limited that Characters set.
        Assert.All(human.APRController.GetJoints(), j => Assert.Equal(ConfigurableJointMotion.Free, j.angularXMotion));
        Assert.True(human.APRController.stopped);
        Assert.True(RootOf(human).y > StandY + 1f);

        Engine.Seconds(2f);
        Assert.All(human.APRController.GetJoints(), j => Assert.Equal(ConfigurableJointMotion.Limited, j.angularXMotion));
        Assert.False(human.APRController.stopped);
        Assert.Equal(StandY, RootOf(human).y, 3);
        Assert.True(RootOf(human).z > 2f);
    }

    [Fact]
    public void KnockedOffTheFloorAnEnemyFallsIntoTheDeathTriggerAndLeavesTheNormalMatch()
    {
        // Death-audio prefab for model 1006, which is looked up under "CharacterDeathAudio/1006"
        // when a hippo dies.
        GameObject prefab = new GameObject("Death");
        prefab.SetActive(false);
        CharacterDeathAuidoObject sound = prefab.AddComponent<CharacterDeathAuidoObject>();
        sound.modelId = 1006;
        sound.audioSource = prefab.AddComponent<AudioSource>();
        sound.audioSource.clip = Resources.Load<AudioClip>("Audio/HippoDeath");
        Engine.Register("CharacterDeathAudio/1006", prefab);
        // The kill volume spans y from -7 to -5 across 100 by 100, which is wider than the 40 by
        // 40 floor, so anything knocked off falls into it.
        Block("KillVolume", LayerType.DeathTrigger, new Vector3(0f, -6f, 0f), new Vector3(100f, 2f, 100f), true);
        // The floor's edge is at x = 20, so the hippo at 19.5 is punched over it. The third,
        // stopped AI is far away and stays in the match.
        PlayerObject human = Spawn(1002, 1, At(17f, 0f));
        PlayerObject hippo = Spawn(1006, 2, At(19.5f, 0f));
        Spawn(1006, 3, At(-15f, -15f)).APRController.stopped = true;
        human.equipmentBonus.KillEnergyGain = 2;

        // `hippo &&` uses Unity's object test, so the condition stays false instead of throwing
        // once the hippo is destroyed.
        Assert.True(Until(1f, () => hippo && RootOf(hippo).x > 20f && RootOf(hippo).y < StandY - 1f));
        Assert.True(Until(1f, () => hippo == null));
        Assert.Null(PlayerManager.Instance.GetPlayer(2));
        // Two players remain, the human and the stopped AI. The human's energy is the 2 set as
        // KillEnergyGain.
        Assert.Equal(2, PlayerManager.Instance.GetPlayers().Count);
        Assert.Equal(2, PlayerManager.Instance.GetMajor().GetCurrentEnergy());
        CharacterDeathAuidoObject played = GameController.instance.characterDeathAudioCollection.transform.GetComponentsInChildren<CharacterDeathAuidoObject>().Single();
        Assert.Equal(1006, played.modelId);
        Assert.True(played.audioSource.isPlaying);

        Engine.Seconds(1f);
        // One second later the death-audio object has been deactivated.
        Assert.False(played.gameObject.activeSelf);
    }

    [Fact]
    public void AIChasesTheHumanWithItsAgentAndPunchesInReach()
    {
        PlayerObject human = Spawn(1002, 1, At(0f, 0f));
        PlayerObject hippo = Spawn(1006, 2, At(9f, 0f));
        Quaternion stand = hippo.APRController.GetJoints()[3].targetRotation;

        // Within 0.6 s the hippo, starting 9 away, must have an agent path, have closed to x < 5,
        // and have started a punch.
        Assert.True(Until(0.6f, () => hippo.GetAgent().hasPath && RootOf(hippo).x < 5f && !hippo.APRController.GetJoints()[3].targetRotation.Equals(stand)));
        Assert.Same(human, hippo.target);
        // It chases along the straight line, so z stays near 0.
        Assert.InRange(RootOf(hippo).z, -0.1f, 0.1f);
    }

    [Fact]
    public void PlayerBehindAnotherIsFavouredAndPushesWithoutBeingPushed()
    {
        PlayerObject human = Spawn(1002, 1, At(0f, 0f));
        // The hippo starts 2.4 behind the human's back.
        PlayerObject hippo = Spawn(1006, 2, At(0f, -2.4f));

        // The attacker from behind is favoured, while the one hit is the one that recovers.
        Assert.True(Until(0.3f, () => hippo.playerRoot.IsFavorable && human.APRController.InHitRecover()));
        Assert.False(human.playerRoot.IsFavorable);
        Engine.Seconds(0.2f);
        Assert.Equal(2, human.playerRoot.attackerFaction);
        Assert.False(hippo.APRController.InHitRecover());
        // The hippo moves forward past -2 and is not knocked back, while the human is pushed
        // beyond z = 1.
        Assert.True(RootOf(hippo).z > -2f);
        Assert.True(RootOf(human).z > 1f);
    }

    [Fact]
    public void ParalysisStopsAnActiveControllerForItsTimeThenFreesIt()
    {
        PlayerObject human = Spawn(1002, 1, At(0f, 0f));
        Engine.Frame();
        ParalysisEffect effect = human.playerRoot.gameObject.AddComponent<ParalysisEffect>();
        // Paralysis is applied before the drag, so the whole 0.9 s passes without movement.
        effect.Apply(human);

        Drag(new Vector2(500f, 300f), new Vector2(500f, 400f));
        Engine.Seconds(0.9f);
        Assert.Equal(0f, RootOf(human).z);
        Assert.True(human.APRController.stopped);

        Engine.Seconds(0.5f);
        Assert.False(human.APRController.stopped);
        // `effect == null` uses Unity's equality, so it is true once the component has destroyed
        // itself after its time.
        Assert.True(effect == null);
        Assert.True(RootOf(human).z > 3f);

        // On an inactive player, Apply leaves the controller running.
        human.gameObject.SetActive(false);
        human.playerRoot.gameObject.AddComponent<ParalysisEffect>().Apply(human);
        Assert.False(human.APRController.stopped);
    }

    [Fact]
    public void CommonPunchSequencePlaysEachActionOnTheJointsForItsDuration()
    {
        ConfigurableJoint[] joints = Spawn(1002, 1, At(0f, 0f)).APRController.GetJoints();
        CommonPunchSequence sequence = new GameObject("PunchSequence").AddComponent<CommonPunchSequence>();
        sequence.CreateActions();
        Quaternion first = new Quaternion(0.7f, -0.5f, 0.3f, 1f);
        void PlayFor(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Frame();
                // Play comes after each frame, so the sequence's clock includes that frame.
                sequence.Play(joints);
            }
        }

        // The first action holds through frame 10, the second shows at frame 13, and by frame 24
        // the first pose is back, so the sequence loops.
        PlayFor(1);
        Assert.Equal(first, joints[3].targetRotation);
        Assert.Equal(new Quaternion(-0.15f, 0f, -0.27f, 1f), joints[6].targetRotation);
        PlayFor(9);
        Assert.Equal(first, joints[3].targetRotation);
        PlayFor(3);
        Assert.Equal(new Quaternion(-0.7f, 0.4f, -0.3f, 1f), joints[3].targetRotation);
        PlayFor(11);
        Assert.Equal(first, joints[3].targetRotation);
    }

    [Fact]
    public void ForceTestReadsVelocityAccelerationAndForceAndAddsTheForceOnce()
    {
        Rigidbody body = new GameObject("Crate").AddComponent<Rigidbody>();
        // A mass of 2 and a one-off force of 10 along z give a velocity of 5 in the first frame.
        body.mass = 2f;
        ForceTest probe = body.gameObject.AddComponent<ForceTest>();
        probe.body = body;
        probe.addingForce = new Vector3(0f, 0f, 10f);
        probe.addForce = true;

        Engine.Frame();
        Assert.False(probe.addForce);
        Assert.Equal(new Vector3(0f, 0f, 5f), probe.currentVelocity);
        // 250 is the change of 5 over one step, which fits a 0.02 s step. 500 is that acceleration
        // times the mass of 2.
        Assert.Equal(new Vector3(0f, 0f, 250f), probe.acceleration);
        Assert.Equal(new Vector3(0f, 0f, 500f), probe.force);

        Engine.Frame();
        Assert.Equal(new Vector3(0f, 0f, 5f), probe.currentVelocity);
        Assert.Equal(5f, probe.currentVelocityMagnitude);
        // With the velocity unchanged in the second frame, the acceleration and therefore the
        // force read zero.
        Assert.Equal(Vector3.zero, probe.force);
    }
}
