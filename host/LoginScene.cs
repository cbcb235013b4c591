// The Login scene's objects, as the Unity scene would hold them, with blank art in place of the missing assets.
using System.Collections.Generic;
using Audio;
using Management;
using UnityEngine;
using UnityEngine.UI;
using View;

public static class LoginScene
{
    /// <summary>
    /// Creates the four scene objects, sets the fields they need, and only then activates them, so
    /// none of them is switched on with a field still unset. Program registers this method as the
    /// Login scene's builder.
    /// </summary>
    public static void Build()
    {
        // The controller gets an empty equipment list, so its equipment repository starts with no
        // items in this scene.
        GameController controller = Controller(new List<Equipment>());
        ManagementTools tools = Engine.Placeholder<ManagementTools>("ManagementTools");
        ToastManager toasts = Engine.Placeholder<ToastManager>("ToastManager");
        // The toast manager gets the toast object from ToastPrefab as its prefab before it is
        // switched on.
        toasts.preToast = ToastPrefab();
        LoginView login = Engine.Placeholder<LoginView>("LoginView");
        login.progressImg.fillAmount = 0f;
        // Digit sprites are added in index order, so numberSprites[d] is the sprite loaded from
        // Sprites/Numbers/d; for example, index 7 holds Sprites/Numbers/7.
        for (int digit = 0; digit < 10; digit++)
        {
            login.gameNumbers.numberSprites.Add(Resources.Load<Sprite>("Sprites/Numbers/" + digit));
        }
        // Activation comes after every field above is set, in this order: controller, tools,
        // toasts, login.
        controller.gameObject.SetActive(true);
        tools.gameObject.SetActive(true);
        toasts.gameObject.SetActive(true);
        login.gameObject.SetActive(true);
    }

    /// <summary>The GameController with its audio list and equipment repository, not yet awake.</summary>
    public static GameController Controller(List<Equipment> equipments)
    {
        GameController controller = Engine.Placeholder<GameController>("GameController");
        controller.audioManager.audios = new List<GameAudio>();
        controller.equipmentRepository.allEquipments = equipments;
        return controller;
    }

    public static GameObject ToastPrefab()
    {
        // The toast root holds the Toast and its Image background, and the Text sits on a child
        // named Text. The root is registered with Engine under "Toast".
        GameObject go = new GameObject("Toast");
        Toast toast = go.AddComponent<Toast>();
        toast.background = go.AddComponent<Image>();
        GameObject text = new GameObject("Text");
        text.transform.SetParent(go.transform);
        toast.toastStr = text.AddComponent<Text>();
        Engine.Register("Toast", go);
        return go;
    }
}
