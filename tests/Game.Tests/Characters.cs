using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Character prefabs as the game's SceneObject/&lt;id&gt; prefabs hold them: PlayerObject and APRController on the
/// root, a 13-part ragdoll in APR order under "APR_Root" (limited joints; PlayerAPRRoot with its reach trigger and
/// the NavMeshAgent that steers it), a SideBackTrigger (a kinematic trigger body of its own), blank art, everything
/// on the SceneObject layer.
/// </summary>
public static class Characters
{
    public static readonly string[] Parts =
    {
        "APR_Root", "APR_Body", "APR_Head", "APR_UpperRightArm", "APR_LowerRightArm", "APR_UpperLeftArm", "APR_LowerLeftArm",
        "APR_UpperRightLeg", "APR_LowerRightLeg", "APR_UpperLeftLeg", "APR_LowerLeftLeg", "APR_RightFoot", "APR_LeftFoot"
    };

    /// <summary>Registers the prefab of role id under SceneObject/id and returns it.</summary>
    public static PlayerObject Register(int id)
    {
        // The prefab stays inactive, so the components added below do not start while it is being
        // assembled.
        GameObject go = new GameObject(id.ToString());
        go.SetActive(false);
        PlayerObject player = go.AddComponent<PlayerObject>();
        APRController apr = go.AddComponent<APRController>();
        Rigidbody[] bodies = new Rigidbody[Parts.Length];
        for (int i = 0; i < Parts.Length; i++)
        {
            GameObject part = new GameObject(Parts[i]);
            // Index 0 is APR_Root under the character, and every other part hangs under it, so
            // bodies[0] must exist first.
            part.transform.SetParent(i == 0 ? go.transform : bodies[0].transform);
            // The root sits 1 above the character's origin; the other parts sit on the root.
            part.transform.localPosition = new Vector3(0f, i == 0 ? 1f : 0f, 0f);
            bodies[i] = part.AddComponent<Rigidbody>();
            ConfigurableJoint joint = part.AddComponent<ConfigurableJoint>();
            joint.angularXMotion = ConfigurableJointMotion.Limited;
            joint.angularZMotion = ConfigurableJointMotion.Limited;
            // The root's box is disabled, so its only collider is the reach sphere trigger added
            // below.
            part.AddComponent<BoxCollider>().enabled = i != 0;
        }
        GameObject root = bodies[0].gameObject;
        SphereCollider reach = root.AddComponent<SphereCollider>();
        reach.isTrigger = true;
        reach.radius = 1f;
        player.SetAgent(root.AddComponent<NavMeshAgent>());
        player.playerRoot = root.AddComponent<PlayerAPRRoot>();
        player.playerRoot.playerObject = player;
        // Index 2 is APR_Head in the Parts order.
        player.playerRoot.head = bodies[2].transform;
        GameObject buffFx = new GameObject("BuffFX");
        buffFx.transform.SetParent(root.transform);
        GameObject eatBuff = new GameObject("EatBuffFX");
        eatBuff.transform.SetParent(buffFx.transform);
        player.playerRoot.eatBuffFX = eatBuff.AddComponent<ParticleSystem>();
        GameObject back = new GameObject("SideBackTrigger");
        back.transform.SetParent(root.transform);
        back.AddComponent<Rigidbody>().isKinematic = true;
        back.AddComponent<BoxCollider>().isTrigger = true;
        back.AddComponent<SideBackTrigger>().player = player.playerRoot;
        player.holdPosition = Point(bodies[1], "HoldPosition", new Vector3(0f, 1.5f, 0.5f));
        player.launchPosition = Point(bodies[1], "LaunchPosition", new Vector3(0f, 0f, 1f));
        player.weaponPosition = Point(bodies[1], "WeaponPosition", new Vector3(0.5f, 0.2f, 0.5f));
        apr.APR_Bodies = bodies;
        player.APRController = apr;
        player.meshRenderers = new System.Collections.Generic.List<Renderer> { bodies[1].gameObject.AddComponent<MeshRenderer>(), bodies[2].gameObject.AddComponent<MeshRenderer>() };
        GameObject run = new GameObject("RunEffect");
        run.transform.SetParent(root.transform);
        run.AddComponent<ParticleSystem>();
        // These private fields are found by name at run time. A renamed field makes GetField
        // return null and SetValue throw.
        typeof(PlayerObject).GetField("runEffect", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(player, run.AddComponent<FXObject>());
        run.GetComponent<FXObject>().fXType = FXObject.FXType.DogSkill; // its own kind: no pool hands it out
        AudioSource[] sfx = { bodies[1].gameObject.AddComponent<AudioSource>() };
        typeof(PlayerObject).GetField("punchSfx", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(player, sfx);
        player.hitSfx = sfx;
        foreach (SceneObject so in player.GetComponentsInChildren<SceneObject>())
        {
            Engine.Fill(so);
        }
        // a character holds no weapon until he picks one up: the blank one the fill made stays hidden
        player.playerRoot.weapon.gameObject.SetActive(false);
        player.playerRoot.weapon = null;
        Engine.Fill(player);
        // Layers are set after the fill, so the nodes it added are covered too.
        foreach (Transform node in player.GetComponentsInChildren<Transform>())
        {
            node.gameObject.layer = GameLayer.GetLayer(LayerType.SceneObject);
        }
        // The key must match the Resources.Load path in CombatArena.Spawn.
        Engine.Register("SceneObject/" + id, go);
        return player;
    }

    /// <summary>A point of the hands on the body, so that it goes where the ragdoll goes.</summary>
    static Transform Point(Rigidbody body, string name, Vector3 local)
    {
        Transform point = new GameObject(name).transform;
        point.SetParent(body.transform);
        point.localPosition = local;
        return point;
    }

    /// <summary>Registers the prefabs of every role CharacterManager defines.</summary>
    public static void RegisterAll()
    {
        foreach (int id in new[] { 1001, 1002, 1003, 1004, 1006, 1007 })
        {
            Register(id);
        }
    }
}
