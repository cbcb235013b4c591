using Audio;
using UnityEngine;
using Xunit;
using static SdkScenes;

public class AudioTests : GameTest
{
    static AudioSource Copy()
    {
        // Unity names an instantiated copy of "source" this way. The null-conditional makes this
        // return null when no copy exists.
        return GameObject.Find("source(Clone)")?.GetComponent<AudioSource>();
    }

    [Fact]
    public void PlayLoopsACopyOfTheSoundUntilItsLoopsAreOver()
    {
        AudioManager audio = AudioWith("KillLeader");

        audio.Play("KillLeader", 3);
        AudioSource copy = Copy();
        Assert.True(copy.isPlaying);
        Assert.True(copy.loop);
        // The copy must still exist at 2.96 s and be gone one frame later, which pins its lifetime
        // to the end of the three loops.
        Engine.Seconds(2.96f);
        // Unity's bool conversion of an object is false once it has been destroyed.
        Assert.True(copy);
        Engine.Frame();

        Assert.False(copy);
        Assert.False(audio.audios[0].source.isPlaying);
    }

    [Fact]
    public void UnknownSoundPlaysNothingAndOnePlayDoesNotLoop()
    {
        AudioManager audio = AudioWith("GetGold");

        audio.Play("Nothing", 2);
        Assert.Null(Copy());

        audio.Play("GetGold", 1);
        AudioSource copy = Copy();
        Assert.False(copy.loop);
        Engine.Seconds(1f);
        Assert.False(copy);
    }

    [Fact]
    public void AudioControllerKeepsTheSoundsOfTheEffectsShown()
    {
        AudioController controller = Engine.Placeholder<AudioController>();
        Activate(controller);
        RegisterFx("FX/Bomb", FXObject.FXType.Bomb, true);
        RegisterFx("FX/Rainbow", FXObject.FXType.Rainbow, false);

        FXObject bomb = FXObjectPool.Instance.Get("FX/Bomb", FXObject.FXType.Bomb);
        Engine.Seconds(1.04f);
        Assert.False(bomb.gameObject.activeSelf);
        // The pool hands back the same, now inactive, bomb instead of making a new one.
        Assert.Same(bomb, FXObjectPool.Instance.Get("FX/Bomb", FXObject.FXType.Bomb));
        FXObjectPool.Instance.Get("FX/Rainbow", FXObject.FXType.Rainbow);

        Assert.Same(controller, AudioController.instance);
        Assert.Equal(new[] { bomb.audioSource }, controller.sfxs);
        Assert.True(bomb.audioSource.isPlaying);
    }
}
