using UnityEngine;
using View;
using Xunit;

public class BuffTests : GameTest
{
    static T Drop<T>(string path, BuffObject.BuffType type, PlayerObject at, GoldBuff.GoldType gold = GoldBuff.GoldType.Big) where T : BuffObject
    {
        BuffObject buff = SceneObjectPool<BuffObjectPool, BuffObject>.Instance.Get(path, type, gold);
        // 0.6 in front of the root puts the buff inside the radius 1 reach trigger of the
        // character's root.
        buff.transform.position = at.playerRoot.transform.position + new Vector3(0f, 0f, 0.6f);
        return (T)buff;
    }

    [Fact]
    public void APowerBuffRaisesPowerForItsTimeWithTheBuffLookAndBannerThenWearsOff()
    {
        Arena.Build();
        GetPropsView view = Engine.Placeholder<GetPropsView>();
        Activate(view);
        // Settings are written on the prefab before the drop, so the pooled copy carries them.
        BuffObject prefab = Props.Buff<BuffObject>("PowerBuffObject", BuffObject.BuffType.PowerBuff);
        prefab.provideForce = 3;
        prefab.effectiveTimer = 10f;
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        Engine.Frame();
        int power = human.GetData().GetPower(0);
        Material look = human.meshRenderers[0].material;

        BuffObject buff = Drop<BuffObject>("PowerBuffObject", BuffObject.BuffType.PowerBuff, human);
        Assert.Contains(buff, GameController.instance.CurrentMap.BuffObjects);
        buff.transform.position += new Vector3(3f, 0f, 0f); // first on the floor out of his reach: it stops falling
        Engine.Seconds(0.2f);
        Assert.True(buff.GetComponent<Rigidbody>().isKinematic);
        // Moved back into reach after it settled, so the pickup happens from rest.
        buff.transform.position -= new Vector3(3f, 0f, 0f);
        Engine.Frame();
        Assert.Equal(power + 3, human.GetData().GetPower(0));
        Assert.Same(human.playerRoot.getPowerBuffMat, human.meshRenderers[0].material);
        Assert.True(human.playerRoot.eatBuffHealFX.gameObject.activeSelf);
        Assert.True(view.getPowerBuffImg.gameObject.activeSelf);
        Assert.True(view.getPowerBuffItem.gameObject.activeSelf);
        Assert.False(buff.gameObject.activeSelf);
        Assert.DoesNotContain(buff, GameController.instance.CurrentMap.BuffObjects);

        // With a 10 s effect, the power still holds 9.8 s after the pickup and is gone 0.3 s
        // later. The banner image hides earlier and leaves its anchored position at zero.
        Engine.Seconds(9.8f);
        Assert.Equal(power + 3, human.GetData().GetPower(0));
        Assert.False(view.getPowerBuffImg.gameObject.activeSelf);
        Assert.Equal(Vector2.zero, view.getPowerBuffImg.rectTransform.anchoredPosition);
        Engine.Seconds(0.3f);
        Assert.Equal(power, human.GetData().GetPower(0));
        Assert.Same(look, human.meshRenderers[0].material);
        Assert.False(human.playerRoot.eatBuffHealFX.gameObject.activeSelf);
        Assert.False(view.getPowerBuffItem.gameObject.activeSelf);
    }

    [Fact]
    public void ASpeedBuffRaisesSpeedAndLastsTheWearersBuffBonusLonger()
    {
        Arena.Build();
        Activate(Engine.Placeholder<GetPropsView>());
        BuffObject prefab = Props.Buff<BuffObject>("SpeedBuffObject", BuffObject.BuffType.SpeedBuff);
        prefab.provideSpeed = 2;
        prefab.effectiveTimer = 5f;
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        // BuffBonus 2 lengthens the 5 s effect to about 7 s, so the speed is still raised at 6.8 s
        // and back to normal at 7.1 s.
        human.equipmentBonus.BuffBonus = 2;
        int velocity = human.GetData().GetVelocity();

        Drop<BuffObject>("SpeedBuffObject", BuffObject.BuffType.SpeedBuff, human);
        Engine.Frame();
        Assert.Equal(velocity + 2, human.GetData().GetVelocity());
        Assert.Same(human.playerRoot.getSpeedBuffMat, human.meshRenderers[0].material);
        Engine.Seconds(6.8f);
        Assert.Equal(velocity + 2, human.GetData().GetVelocity());
        Engine.Seconds(0.3f);
        Assert.Equal(velocity, human.GetData().GetVelocity());
    }

    [Fact]
    public void ASkillBuffCutsTheSkillCostWhileItLasts()
    {
        Arena.Build();
        Activate(Engine.Placeholder<GetPropsView>());
        BuffObject prefab = Props.Buff<BuffObject>("SkillBuffObject", BuffObject.BuffType.SkillBuff);
        prefab.provideSkillEnergyRadio = 0.5f;
        prefab.effectiveTimer = 5f;
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        int cost = human.GetPlayerData().GetSkillEnergyCost();

        Drop<BuffObject>("SkillBuffObject", BuffObject.BuffType.SkillBuff, human);
        Engine.Frame();
        // A ratio of 0.5 halves the cost. Integer division rounds an odd cost down.
        Assert.Equal(cost / 2, human.GetPlayerData().GetSkillEnergyCost());
        Assert.Same(human.playerRoot.getSkillBuffMat, human.meshRenderers[0].material);
        Engine.Seconds(5.1f);
        Assert.Equal(cost, human.GetPlayerData().GetSkillEnergyCost());
    }

    [Fact]
    public void InKnockoutAHealthBuffGivesAHeartOrExperienceWhenTheHeartsAreFullAndGoldGivesExperience()
    {
        Arena.Build();
        KnockoutLevel level = Engine.Placeholder<KnockoutLevel>();
        Props.Buff<HelthPointBuff>("HelthPointBuff", BuffObject.BuffType.HelthPointBuff);
        GoldBuff gold = Props.Buff<GoldBuff>("Gold_Big", BuffObject.BuffType.Gold);
        gold.exp = 1;
        PlayerObject human = Arena.Spawn(1002, 1, Vector3.zero);
        PlayerData data = human.GetPlayerData();
        KnockoutBonus bonus = (KnockoutBonus)data.GetPropertyAttach();
        // Gold reaches the level's experience only through this handler.
        data.onGetGold += level.OnGetGold;
        // -1 until onGetHP fires.
        int hearts = -1;
        data.onGetHP += (d, hp) => hearts = d.HelthPoint;
        // Two hearts, so the first health buff can add one and reach 3.
        data.HelthPoint = 2;

        Drop<HelthPointBuff>("HelthPointBuff", BuffObject.BuffType.HelthPointBuff, human);
        Engine.Frame();
        Assert.Equal(3, data.HelthPoint);
        Assert.Equal(3, hearts);
        Assert.Equal(0, bonus.ExpTotal);

        // With the hearts full at 3, the buff gives 2 experience instead of a heart.
        Drop<HelthPointBuff>("HelthPointBuff", BuffObject.BuffType.HelthPointBuff, human);
        Engine.Frame();
        Assert.Equal(3, data.HelthPoint);
        Assert.Equal(2, bonus.ExpTotal);

        // Gold's exp of 1 brings the total to 3, which the level reports as level 1.
        Drop<GoldBuff>("Gold_Big", BuffObject.BuffType.Gold, human);
        Engine.Frame();
        Assert.Equal(3, bonus.ExpTotal);
        Assert.Equal(1, bonus.Level);
    }
}
