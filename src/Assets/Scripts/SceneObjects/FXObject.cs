/*
 * Pooled visual effect that plays its sound when enabled. When its particle system stops, it
 * returns to the FX pool, or is destroyed if no pool exists.
 */
using UnityEngine;

public class FXObject : SceneObject
{
    public AudioSource audioSource;
    
    ParticleSystem particle;

    public FXType fXType;

    public enum FXType
    {
        Bomb,
        PandaSkill,
        MonkeySkill,
        DogSkill,
        UnicornSkill,
        Rainbow
    }

    private void Awake()
    {
        particle = GetComponent<ParticleSystem>();
        var main = particle.main;
        // The Callback stop action makes Unity call OnParticleSystemStopped when the system
        // finishes.
        main.stopAction = ParticleSystemStopAction.Callback;
    }

    private void OnEnable()
    {
        AudioController.instance.AddSfx(audioSource);
        if(audioSource)
        {
            audioSource.Play();
        }
    }

    protected virtual void OnParticleSystemStopped()
    {
        if(SceneObjectPool<FXObjectPool, FXObject>.Instance != null)
        {
            SceneObjectPool<FXObjectPool, FXObject>.Instance.Recycle(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
