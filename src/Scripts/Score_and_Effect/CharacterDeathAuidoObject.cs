using System.Collections;
using UnityEngine;

/// <summary>
/// A character's death sound, kept by CharacterDeathAuidoObjectPool (loaded from CharacterDeathAudio/modelId)
/// </summary>
public class CharacterDeathAuidoObject : MonoBehaviour
{
    public int modelId;

    public AudioSource audioSource;

    // shown by the pool (new or taken from the cache)
    private void OnEnable()
    {
        AudioController.instance.AddSfx(audioSource);
        audioSource.Play();
        // Recycles itself once the clip has played, so the clip must be set.
        StartCoroutine(RecycleWhenOver());
    }

    private IEnumerator RecycleWhenOver()
    {
        // WaitForSeconds counts scaled time, so a zero timeScale delays recycling.
        yield return new WaitForSeconds(audioSource.clip.length);

        SceneObjectPool<CharacterDeathAuidoObjectPool, CharacterDeathAuidoObject>.Instance.Recycle(this);
    }
}
