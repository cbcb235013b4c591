using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class ScratchTests : GameTest
{
    readonly ITestOutputHelper output;
    public ScratchTests(ITestOutputHelper output) { this.output = output; }

    [Fact]
    public void Scratch()
    {
        Arena.Build();
        Props.Plungers();
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        Arena.Spawn(1001, 2, new Vector3(0f, 0f, 12f), true);
        var w = SceneObjectPool<MeleeWeaponPool, MeleeWeapon>.Instance.Get("Plungers/SeveredLimb", MeleeWeapon.MeleeWeaponType.SeveredLimb);
        w.transform.position = new Vector3(0f, 0.5f, 0.3f);
        Engine.Seconds(0.7f);
        GameObject go = new GameObject("Hammer");
        go.SetActive(false);
        go.AddComponent<BoxCollider>().isTrigger = true;
        Arena.Set(go.AddComponent<HammerHead>(), "attackPower", 450f);
        go.transform.position = human.playerRoot.transform.position;
        go.SetActive(true);
        for (int i = 0; i < 40; i++)
        {
            Engine.Frame();
            output.WriteLine($"{i} brute {human.bruteForceThrowMode} launching {human.isLaunchingWeapon} has {human.hasEquipment} target {human.target} stopped {human.APRController.stopped} pos {human.playerRoot.transform.position} power {human.GetData().PowerLevel} grounded {human.IsGrounded()} gotHit {human.playerRoot.gotHit}");
        }
        output.WriteLine("errors " + string.Join("\n", Engine.Errors));
        Engine.Errors.Clear();
    }
}
