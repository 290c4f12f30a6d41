/*
 * Checks AudioMenu against four volumes set before Setup (70, 40, 10 and 0). Source reads the
 * AudioSource on child i; the asserts pair children 0 to 3 with master, music, effects and voice.
 * Mixer reads a named level back from that source's mixer.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class AudioMenuTests : EngineTest
{
    readonly GameManager gm;
    readonly AudioMenu audio;

    public AudioMenuTests()
    {
        gm = NewGameManager();
        gm.masterVolume = 70; gm.musicVolume = 40; gm.soundEffectVolume = 10; gm.voiceVolume = 0;
        audio = MenuObjects.Audio(new GameObject("Manager").transform);
        audio.Setup(gm);
    }

    AudioSource Source(int i) => audio.transform.GetChild(i).GetComponent<AudioSource>();

    static float Mixer(AudioSource source, string name)
    {
        source.outputAudioMixerGroup.audioMixer.GetFloat(name, out float dB);
        return dB;
    }

    [Fact]
    public void PlaySfxPlaysTheNamedClipOnTheEffectsSource()
    {
        audio.PlaySFX("Cancel");
        audio.PlaySFX("Navigate");
        audio.PlaySFX("Confirm");
        audio.PlaySFX("Jump");
        // Jump matches none of the effect names, so only three clips play, all on source 2 and in
        // call order.
        Assert.Equal(new[] { audio.cancelSFX, audio.navigateSFX, audio.confirmSFX }, Source(2).clipsPlayed);
        Assert.Empty(new[] { 0, 1, 3 }.SelectMany(i => Source(i).clipsPlayed));
    }

    [Fact]
    public void SetupAppliesGmVolumesToTheSourcesAndTheMixer()
    {
        // The expected levels fit dB = 0.8 × (volume − 100), so 70 gives −24 and 0 gives −80,
        // while each source takes volume / 100.
        Assert.Equal(new[] { 0.7f, 0.4f, 0.1f, 0f }, new[] { Source(0).volume, Source(1).volume, Source(2).volume, Source(3).volume });
        Assert.Equal(-24f, Mixer(Source(0), "MasterVolume"), 4);
        Assert.Equal(-48f, Mixer(Source(1), "MusicVolume"), 4);
        Assert.Equal(-72f, Mixer(Source(2), "SoundEffectsVolume"), 4);
        Assert.Equal(-80f, Mixer(Source(3), "VoicesVolume"), 4);
    }

    [Fact]
    public void NamedUpdateTouchesOnlyThatChannel()
    {
        gm.masterVolume = 50; gm.musicVolume = 100;
        audio.VolumeUpdate("Music");
        // Master stays at 0.7 although gm now says 50, until its own update below gives −40 dB.
        Assert.Equal((0.7f, 1f), (Source(0).volume, Source(1).volume));
        Assert.Equal(0f, Mixer(Source(1), "MusicVolume"), 4);
        audio.VolumeUpdate("Master");
        Assert.Equal(-40f, Mixer(Source(0), "MasterVolume"), 4);
    }
}
