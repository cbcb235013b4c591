using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the sound effects that the scene objects play (FX, thrown objects, death sounds)
/// </summary>
public class AudioController : MonoBehaviour
{
    public static AudioController instance;

    private List<AudioSource> sfxs = new List<AudioSource>();

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Takes in a sound effect; a null one is ignored, one already kept is not added twice
    /// </summary>
    public void AddSfx(AudioSource sfx)
    {
        if (sfx == null)
        {
            return;
        }

        // pooled objects add their sounds each time they are shown; drop the destroyed ones
        sfxs.RemoveAll(x => x == null);

        if (!sfxs.Contains(sfx))
        {
            sfxs.Add(sfx);
        }
    }
}
