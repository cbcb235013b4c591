using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the sound effects that the scene objects play (FX, thrown objects, death sounds)
/// </summary>
public class AudioController : MonoBehaviour
{
    public static AudioController instance;

    public List<AudioSource> sfxs = new List<AudioSource>();

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Takes in a sound effect; a null one is ignored, one already kept (a pooled object shown again) is not added twice
    /// </summary>
    public void AddSfx(AudioSource sfx)
    {
        if (sfx != null && !sfxs.Contains(sfx))
        {
            sfxs.Add(sfx);
        }
    }
}
