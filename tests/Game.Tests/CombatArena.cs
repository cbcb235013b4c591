using System;
using System.Collections.Generic;
using UnityEngine;
using Utils;

/// <summary>
/// A match scene's objects that characters need to stand, fight and die: GameController, AudioController, the main
/// camera (GameCamera, ZoomCamera), a floor on the Ground layer and the joystick; characters join as
/// GameSceneController.InitPlayerObject spawns them.
/// </summary>
public static class CombatArena
{
    /// <summary>Height of a standing character's root: the floor's top is at 0.5, the root stands 0.75 above it.</summary>
    public const float StandY = 1.25f;

    /// <summary>
    /// Camera.main finds the camera tagged "MainCamera" in Build.
    /// </summary>
    public static Transform CameraView => Camera.main.transform;

    public static void Build(GameMode mode = GameMode.Normal)
    {
        GameController controller = LoginScene.Controller(new List<Equipment>());
        AudioController audio = Engine.Placeholder<AudioController>("AudioController");
        VariableJoystick joystick = Engine.Placeholder<VariableJoystick>("Joystick");

        GameObject camera = new GameObject("Main Camera");
        // Everything is built inactive and switched on at the end, with the camera last.
        camera.SetActive(false);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<GameCamera>();
        camera.AddComponent<ZoomCamera>();

        // A 1 high floor centred at 0 has its top at 0.5; 0.5 + 0.75 gives StandY 1.25. It spans x
        // and z from -20 to 20.
        Block("Floor", LayerType.Ground, new Vector3(0f, 0f, 0f), new Vector3(40f, 1f, 40f));
        Characters.Register(1002);
        Characters.Register(1006);

        controller.gameObject.SetActive(true);
        controller.GameMode = mode;
        audio.gameObject.SetActive(true);
        joystick.gameObject.SetActive(true);
        camera.SetActive(true);
    }

    /// <summary>A box collider on the layer, as the scenery's blocks, kill volumes and obstacles are.</summary>
    public static GameObject Block(string name, LayerType layer, Vector3 position, Vector3 size, bool trigger = false)
    {
        GameObject block = new GameObject(name);
        block.layer = GameLayer.GetLayer(layer);
        block.transform.position = position;
        block.transform.localScale = size;
        block.AddComponent<BoxCollider>().isTrigger = trigger;
        return block;
    }

    /// <summary>A player of role id joins the match and his character is spawned with its root at the position.</summary>
    public static PlayerObject Spawn(int id, int ally, Vector3 position)
    {
        PlayerData data = new PlayerData
        {
            ally = ally,
            nickName = "P" + ally,
            Character = Singleton<CharacterManager>.Instance.GetCharacterDataById(id)
        };
        data.InitBasic(id);
        PlayerManager.Instance.AddPlayer(data);

        // The path matches the key Characters.Register uses.
        PlayerObject player = (PlayerObject)UnityEngine.Object.Instantiate(Resources.Load<SceneObject>("SceneObject/" + id));
        player.ally = ally;
        player.SetPlayerData(data);
        data.Character.SetEquipmentBonus(player.equipmentBonus);
        player.SetSceneObjectData(data.Character);
        // The position moves the ragdoll root, not the character's own transform.
        player.playerRoot.transform.position = position;
        data.playerObject = player;
        return player;
    }

    public static Vector3 At(float x, float z)
    {
        return new Vector3(x, StandY, z);
    }

    public static Vector3 RootOf(PlayerObject player)
    {
        return player.playerRoot.transform.position;
    }

    /// <summary>Presses the pointer at from, then drags it to to.</summary>
    public static void Drag(Vector2 from, Vector2 to)
    {
        // One frame passes with the button down at from, so the press registers before the drag.
        Input.SetMousePosition(from);
        Input.SetMouseButton(0, true);
        Engine.Frame();
        // The button stays held; callers release it with SetMouseButton(0, false).
        Input.SetMousePosition(to);
    }

    /// <summary>Runs frames until the condition holds, for the seconds at most; whether it held.</summary>
    public static bool Until(float seconds, Func<bool> condition)
    {
        // Time advances in frame steps. A zero limit runs no frames and returns false.
        for (float t = 0f; t < seconds; t += Engine.FrameTime)
        {
            Engine.Frame();
            if (condition())
            {
                return true;
            }
        }
        return false;
    }
}
