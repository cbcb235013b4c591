using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Audio;
using UnityEngine;
using View;

/// <summary>
/// Scenes for the SDK, toast and audio tests: the Login scene as the host builds it, a lone AudioManager,
/// an FX prefab, and a reading of the toasts on screen and of the game's log.
/// </summary>
public static class SdkScenes
{
    public static LoginView OpenLogin()
    {
        // The builder must be registered before the scene can be opened.
        Engine.RegisterScene("Login", LoginScene.Build);
        Engine.OpenScene("Login");
        return GameObject.Find("LoginView").GetComponent<LoginView>();
    }

    /// <summary>The texts of the toasts on the canvas, oldest first.</summary>
    public static string[] ShownToasts()
    {
        return ToastManager.Instance.showCanvas.GetComponentsInChildren<Toast>().Select(t => t.toastStr.text).ToArray();
    }

    /// <summary>An AudioManager whose GameAudio of that id plays a one-second clip.</summary>
    public static AudioManager AudioWith(string id)
    {
        GameAudio audio = Engine.Placeholder<GameAudio>(id);
        audio.id = id;
        audio.source.clip = Resources.Load<AudioClip>("Audio/" + id);
        AudioManager manager = Engine.Placeholder<AudioManager>("AudioManager");
        manager.audios = new List<GameAudio> { audio };
        // Activated only after the audio list is wired, so the manager wakes with its audios in
        // place.
        audio.gameObject.SetActive(true);
        manager.gameObject.SetActive(true);
        return manager;
    }

    /// <summary>Registers an effect prefab at that path: a particle system and, when asked, its sound.</summary>
    public static void RegisterFx(string path, FXObject.FXType type, bool withSound)
    {
        GameObject go = new GameObject("FX");
        go.AddComponent<ParticleSystem>();
        FXObject fx = go.AddComponent<FXObject>();
        fx.fXType = type;
        if (withSound)
        {
            GameObject sound = new GameObject("Sound");
            sound.transform.SetParent(go.transform);
            fx.audioSource = sound.AddComponent<AudioSource>();
        }
        Engine.Register(path, go);
    }
}

/// <summary>Keeps what the game writes to the log while it lives.</summary>
public sealed class LogCapture : IDisposable
{
    /// <summary>
    /// Captured when constructed and restored in Dispose, so output goes back to the console once
    /// the capture ends.
    /// </summary>
    readonly TextWriter original = Console.Out;
    readonly StringWriter writer = new StringWriter();

    public LogCapture()
    {
        Console.SetOut(writer);
    }

    /// <summary>
    /// With a trailing newline, the last element is an empty string.
    /// </summary>
    public string[] Lines => writer.ToString().Split(Environment.NewLine);

    public void Dispose()
    {
        Console.SetOut(original);
    }
}
