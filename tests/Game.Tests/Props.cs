using UnityEngine;

/// <summary>
/// The prefabs the pools load by path, as the game's Resources hold them (blank art): throwables, weapons, buffs,
/// effects. Each is registered under its path and its component returned.
/// </summary>
public static class Props
{
    /// <summary>
    /// Prefabs start inactive, so components added next do not wake on the template itself, since
    /// Unity runs Awake and OnEnable only on active objects.
    /// </summary>
    static GameObject Root(string name, string tag = "item")
    {
        GameObject go = new GameObject(name) { tag = tag };
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Fill runs before Register, so the prefab is complete by the time it is registered under its
    /// path.
    /// </summary>
    static T Done<T>(T component, string path) where T : Component
    {
        Engine.Fill(component);
        Engine.Register(path, component.gameObject);
        return component;
    }

    /// <summary>
    /// Shared by the box and the bombs: a trigger sphere on the root plus a solid child named
    /// "Body". Bomb looks that child up by name, so the name must stay "Body".
    /// </summary>
    static Rigidbody Throwable(MapObject m, MapObject.MapObjectType type, float launchSpeed)
    {
        GameObject go = m.gameObject;
        Rigidbody rb = go.AddComponent<Rigidbody>();
        rb.mass = 20f;
        go.AddComponent<SphereCollider>().isTrigger = true;
        BoxCollider body = Arena.Child<BoxCollider>(go, "Body", Vector3.zero);
        Arena.Set(m, "center", go.transform);
        Arena.Set(m, "triggerBody", rb);
        Arena.Set(m, "physicsBody", body.gameObject);
        Arena.Set(m, "launchSpeed", launchSpeed);
        m.mapObjectType = type;
        return rb;
    }

    /// <summary>A box ("Pickable").</summary>
    public static MapObject Box(string path = "Pickable")
    {
        MapObject box = Root(path).AddComponent<MapObject>();
        // The box launches at 200, ten times the bomb's 20.
        Throwable(box, MapObject.MapObjectType.Pickable, 200f);
        return Done(box, path);
    }

    /// <summary>A bomb ("Bomb", or the eagle's "EggBomb", which nobody picks up) with a blast trigger of that radius.</summary>
    public static Bomb Bomb(string path = "Bomb", float blastRadius = 4f)
    {
        GameObject go = Root(path);
        Bomb bomb = go.AddComponent<Bomb>();
        // Only the path "EggBomb" gives the egg bomb type; every other path is a plain bomb.
        Throwable(bomb, path == "EggBomb" ? MapObject.MapObjectType.EggBomb : MapObject.MapObjectType.Bomb, 20f);
        // Relies on the "Body" child that Throwable has just created.
        Arena.Set(bomb, "boxCollider", go.transform.Find("Body").GetComponent<BoxCollider>());
        bomb.meshRenderer = go.AddComponent<MeshRenderer>();
        SphereCollider blast = Arena.Child<SphereCollider>(go, "Blast", Vector3.zero);
        blast.isTrigger = true;
        blast.radius = blastRadius;
        bomb.bombTrigger = blast.gameObject.AddComponent<BombTrigger>();
        Arena.Set(bomb.bombTrigger, "theBomb", bomb);
        // Filled only after theBomb is set, so Fill finds that field already given.
        Engine.Fill(bomb.bombTrigger);
        // Set before Done so Fill sees it set.
        bomb.detectionTrigger = blast;
        Done(bomb, path);
        // The egg bomb has it cleared only after registration, so the registered egg bomb ends
        // with no detection trigger.
        bomb.detectionTrigger = path == "EggBomb" ? null : blast;
        return bomb;
    }

    /// <summary>A missile ("Missile") with its explosion and contact detectors and its aiming laser.</summary>
    public static Missile Missile()
    {
        GameObject go = Root("Missile");
        Missile missile = go.AddComponent<Missile>();
        // The missile does not use Throwable, so it has no "Body" child; its solid box sits on the
        // root.
        go.AddComponent<Rigidbody>();
        Arena.Set(missile, "boxCollider", go.AddComponent<BoxCollider>());
        CapsuleCollider pick = go.AddComponent<CapsuleCollider>();
        pick.isTrigger = true;
        Arena.Set(missile, "pickTrigger", pick);
        SphereCollider blast = Arena.Child<SphereCollider>(go, "Explosion", Vector3.zero);
        blast.isTrigger = true;
        blast.radius = 3f;
        Arena.Set(missile, "explosionDetector", blast.gameObject.AddComponent<TriggerDetector>());
        BoxCollider nose = Arena.Child<BoxCollider>(go, "Collision", Vector3.zero);
        nose.isTrigger = true;
        Arena.Set(missile, "collisionDetector", nose.gameObject.AddComponent<TriggerDetector>());
        AimingLaser laser = Arena.Child<AimingLaser>(go, "Laser", Vector3.zero);
        laser.gameObject.AddComponent<LineRenderer>();
        Engine.Fill(laser);
        Arena.Set(missile, "laser", laser.gameObject);
        // Held 0.3 up and 1 ahead of the hold point, at unit scale.
        Arena.Set(missile, "holdPosition", new EquipmentTransformData { position = new Vector3(0f, 0.3f, 1f), scale = Vector3.one });
        Arena.Set(missile, "launchSpeed", 10f);
        missile.mapObjectType = MapObject.MapObjectType.Missile;
        return Done(missile, "Missile");
    }

    /// <summary>An effect of that type: a particle system and its sound.</summary>
    public static FXObject Fx(string path, FXObject.FXType type)
    {
        GameObject go = Root(path, "Untagged");
        go.AddComponent<ParticleSystem>();
        FXObject fx = go.AddComponent<FXObject>();
        fx.audioSource = go.AddComponent<AudioSource>();
        fx.fXType = type;
        return Done(fx, path);
    }

    /// <summary>
    /// Common melee setup. It registers nothing, so every caller must finish with Done.
    /// </summary>
    static T Weapon<T>(string path, MeleeWeapon.MeleeWeaponType type) where T : MeleeWeapon
    {
        GameObject go = Root(path);
        T weapon = go.AddComponent<T>();
        Arena.Set(weapon, "triggerBody", go.AddComponent<Rigidbody>());
        go.AddComponent<SphereCollider>().isTrigger = true;
        Arena.Set(weapon, "pivot", go.transform);
        weapon.meleeWeaponType = type;
        return weapon;
    }

    /// <summary>A plunger (or a severed limb, its kind) with its handle, head and detection trigger.</summary>
    public static T Plunger<T>(string path, MeleeWeapon.MeleeWeaponType type) where T : Plunger
    {
        T plunger = Weapon<T>(path, type);
        // The detection trigger is the root sphere that Weapon added.
        Arena.Set(plunger, "detectionTrigger", plunger.GetComponent<SphereCollider>());
        Arena.Set(plunger, "handleCollider", Arena.Child<BoxCollider>(plunger.gameObject, "Handle", Vector3.zero));
        Arena.Set(plunger, "headCollider", Arena.Child<BoxCollider>(plunger.gameObject, "Head", Vector3.zero));
        Arena.Set(plunger, "launchSpeed", 25f);
        return Done(plunger, path);
    }

    /// <summary>The three plungers the pool picks from and the severed limb (+3 power while held).</summary>
    public static void Plungers()
    {
        // Registered as Plunger0, Plunger1 and Plunger2.
        for (int i = 0; i < 3; i++)
        {
            Plunger<Plunger>("Plungers/Plunger" + i, MeleeWeapon.MeleeWeaponType.Plunger);
        }
        // Built through Weapon rather than Plunger<T>, so each field Plunger<T> sets is repeated
        // here, along with the bonus.
        SeveredLimb severed = Weapon<SeveredLimb>("Plungers/SeveredLimb", MeleeWeapon.MeleeWeaponType.SeveredLimb);
        Arena.Set(severed, "bonus", new ObjectProperty { PowerLevel = 3 });
        Arena.Set(severed, "detectionTrigger", severed.GetComponent<SphereCollider>());
        Arena.Set(severed, "handleCollider", Arena.Child<BoxCollider>(severed.gameObject, "Handle", Vector3.zero));
        Arena.Set(severed, "headCollider", Arena.Child<BoxCollider>(severed.gameObject, "Head", Vector3.zero));
        Arena.Set(severed, "launchSpeed", 25f);
        Done(severed, "Plungers/SeveredLimb");
    }

    /// <summary>The gold egg ("GoldEgg"): a coin that counts three steps while held.</summary>
    public static GoldCoin GoldEgg()
    {
        GoldCoin coin = Weapon<GoldCoin>("GoldEgg", MeleeWeapon.MeleeWeaponType.GoldEgg);
        Arena.Set(coin, "mainCollider", Arena.Child<BoxCollider>(coin.gameObject, "Body", Vector3.zero));
        // One sprite for each of the three counts.
        Arena.Set(coin, "numbers", new[] { new Sprite(), new Sprite(), new Sprite() });
        return Done(coin, "GoldEgg");
    }

    /// <summary>A war hammer whose head (a trigger reaching 2 m ahead of the hand) knocks down what it meets.</summary>
    public static MeleeHammer Hammer()
    {
        // The hammer is registered under the Plunger weapon type.
        MeleeHammer hammer = Weapon<MeleeHammer>("MeleeHammer", MeleeWeapon.MeleeWeaponType.Plunger);
        // The head box is centred 1.5 ahead of the pivot.
        BoxCollider head = Arena.Child<BoxCollider>(hammer.gameObject, "HammerHead", new Vector3(0f, 0f, 1.5f));
        head.isTrigger = true;
        MeleeHammerHead hit = head.gameObject.AddComponent<MeleeHammerHead>();
        Arena.Set(hit, "attachedWeapon", hammer);
        Engine.Fill(hit);
        return Done(hammer, "MeleeHammer");
    }

    /// <summary>A buff of that type lying on the floor.</summary>
    public static T Buff<T>(string path, BuffObject.BuffType type) where T : BuffObject
    {
        GameObject go = Root(path, "Untagged");
        go.AddComponent<Rigidbody>();
        go.AddComponent<SphereCollider>().isTrigger = true;
        go.AddComponent<MeshRenderer>();
        T buff = go.AddComponent<T>();
        buff.buffType = type;
        return Done(buff, path);
    }

    /// <summary>A gold buff of that size and score.</summary>
    public static GoldBuff Gold(string path, GoldBuff.GoldType type, int score)
    {
        GoldBuff gold = Buff<GoldBuff>(path, BuffObject.BuffType.Gold);
        gold.goldType = type;
        gold.score = score;
        return gold;
    }

    /// <summary>
    /// Everything a game map drops, by the paths GameMap loads (box, bomb, missile, plungers and severed limb, gold egg,
    /// the power, speed, skill and health buffs, big and small gold), and the bomb's blast.
    /// </summary>
    public static void MapDrops()
    {
        Box();
        Bomb();
        Missile();
        Plungers();
        GoldEgg();
        // Each buff sets only the amount that matches its type.
        Buff<BuffObject>("PowerBuffObject", BuffObject.BuffType.PowerBuff).provideForce = 3;
        Buff<BuffObject>("SpeedBuffObject", BuffObject.BuffType.SpeedBuff).provideSpeed = 2;
        Buff<BuffObject>("SkillBuffObject", BuffObject.BuffType.SkillBuff).provideSkillEnergyRadio = 0.5f;
        // The path and type keep the spelling GameMap loads them by.
        Buff<HelthPointBuff>("HelthPointBuff", BuffObject.BuffType.HelthPointBuff);
        Gold("Gold_Big", GoldBuff.GoldType.Big, 5);
        Gold("Gold_Small", GoldBuff.GoldType.Small, 1);
        // The blast effect the bomb spawns.
        Fx("FX_CloudExplosionYellow", FXObject.FXType.Bomb);
    }

    /// <summary>What the roles' skills load: the panda's and the hippo's blast, the monkey's dust, the unicorn's flash, the eagle's egg bomb, the hippo's target sign.</summary>
    public static void SkillEffects()
    {
        Fx("BodySlam", FXObject.FXType.PandaSkill);
        Fx("jumpDust", FXObject.FXType.MonkeySkill);
        Fx("Flash_Gold", FXObject.FXType.UnicornSkill);
        // This path is what makes Bomb build the egg bomb type with no detection trigger.
        Bomb("EggBomb");
        // The target sign is only a LifeTimeBehaviour; the hippo test registers its own sign with
        // a set lifetime.
        Done(Root("TargetSign", "Untagged").AddComponent<LifeTimeBehaviour>(), "TargetSign");
    }
}
