/*
 * Covers audio, the kleshas counter, the error screen and visual effects. Each test loads the
 * scene without its script, calls a controller found by name, advances play time and checks source
 * volumes, mixer decibels, UI text and colours, material colours and post-processing values.
 * Private fields such as the mixer are read with Play.Field.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

public class AudioTests
{
    static AudioController Audio => Play.Get<AudioController>("AudioController");
    static AudioSource Music => Play.Get<AudioSource>("MusicSource");
    static AudioMixer Mixer => Play.Field<AudioMixer>(Audio, "audioMixer");

    static float Decibels(string name)
    {
        Mixer.GetFloat(name, out float value);
        return value;
    }

    [Fact]
    public void MusicStartsWithOrWithoutFadeInAndNotPastTheList()
    {
        Play.Load(script: false);
        // With true and a fade of 0, track 0 ("theme") plays at once at the given volume.
        Audio.StartMusic(0, true, 1, 0.5f, 0);
        Assert.True(Music.isPlaying);
        Assert.Equal("theme", Music.clip.name);
        Assert.Equal(0.5f, Music.volume);

        // With false and a 2 s fade, the volume starts at 0 and rises evenly: about 0.5 at 1 s and
        // 1 by 2.1 s. By 20 s the clip has stopped.
        Audio.StartMusic(1, false, 1, 1, 2);
        Assert.Equal(0, Music.volume);
        Play.Seconds(1);
        Assert.InRange(Music.volume, 0.4f, 0.6f);
        Play.Seconds(1.1f);
        Assert.Equal(1, Music.volume);
        Play.Seconds(18);
        Assert.False(Music.isPlaying);

        // An index past the music list plays nothing, but the volume is still set.
        Audio.StartMusic(5, true, 1, 0.3f, 0);
        Assert.False(Music.isPlaying);
        Assert.Equal(0.3f, Music.volume);
    }

    [Fact]
    public void MixerFadesRunInDecibelsClampedAtMinus80()
    {
        Play.Load(script: false);
        // The check at the midpoint fits a fade in linear volume written as 20·log10(v) decibels:
        // 0.5 gives about -6.02 dB and 1 gives 0 dB.
        Audio.ChangeMasterVolume(1, 1);
        Play.Seconds(0.5f);
        Assert.InRange(Decibels("Master"), -7f, -5f);
        Play.Seconds(0.6f);
        Assert.Equal(0, Decibels("Master"));

        // A volume of 0 has no finite logarithm and is written as -80 dB, while 0.5 gives
        // 20·log10(0.5) ≈ -6.02 dB.
        Audio.ChangeMasterVolume(0, 0);
        Audio.ChangeSoundEffectVolume(0.5f, 0);
        PlayerLoop.Frame();
        Assert.Equal(-80, Decibels("Master"));
        Assert.Equal(-6.02f, Decibels("SoundEffect"), 2);
    }

    [Fact]
    public void MuteAndUnmuteRestoreAndAnyOneSourceFades()
    {
        Play.Load(script: false);
        Audio.StartMusic(0, true, 1, 0.7f, 0);
        Audio.ChangeMasterVolume(1, 0);
        PlayerLoop.Frame();
        // Muting sets the music volume to 0 and both mixer groups to -80 dB. Unmuting restores the
        // earlier values: 0.7, 0 dB and 0 dB.
        Audio.MuteMusic();
        Audio.MuteSoundEffect();
        Audio.MuteMaster();
        Assert.Equal(0, Music.volume);
        Assert.Equal(-80, Decibels("SoundEffect"));
        Assert.Equal(-80, Decibels("Master"));
        Audio.UnmuteMusic();
        Audio.UnmuteSoundEffect();
        Audio.UnmuteMaster();
        Assert.Equal(0.7f, Music.volume);
        Assert.Equal(0, Decibels("SoundEffect"));
        Assert.Equal(0, Decibels("Master"));

        // Any AudioSource can be faded; this one reaches 0.3 once its 1 s fade is over.
        Audio.ChangeAudioSourceVolume(Play.Get<AudioSource>("Log"), 0.3f, 1);
        Play.Seconds(1.1f);
        Assert.Equal(0.3f, Play.Get<AudioSource>("Log").volume);
    }
}

public class CounterTests
{
    [Fact]
    public void CounterSlidesDownAndSquaresUntilItOverflowsIntoTheError()
    {
        Play.Load(script: false);
        var counter = Play.Get<CounterController>("KleshasCounter");
        Text count = Play.Get<Text>("CounterText");
        // The panel slides in over 2 s and comes to rest at y -10.
        counter.OpenCounter(2);
        Play.Seconds(2.1f);
        Assert.Equal(-10, Play.Get<RectTransform>("CounterPanel").anchoredPosition.y);

        // 11,664 is 108 squared, so the count starts at 108. During the 1 s run the text is red
        // and lies between 109 and 11,663; at the end it turns green and is shown with thousands
        // separators.
        counter.SquaredKleshas(1);
        Play.Seconds(0.5f);
        Assert.Equal(Color.red, count.color);
        Assert.InRange(int.Parse(count.text.Replace(",", "")), 109, 11663);
        Play.Seconds(0.6f);
        Assert.Equal("11,664", count.text);
        Assert.Equal(Color.green, count.color);
        Assert.Equal(Color.white, Play.Get<Image>("CounterImage").color);
        Assert.Equal(Color.white, Play.Get<Text>("CounterDescription").color);

        // 11,664 squared is 136,048,896. Squaring that gives about 1.85e16, which overflows, and
        // System.OverflowException appears on the error canvas.
        counter.SquaredKleshas(1);
        Play.Seconds(1.1f);
        Assert.Equal("136,048,896", count.text);
        counter.SquaredKleshas(1);
        Play.Seconds(1.1f);
        Assert.True(Play.Find("ErrorCanvas").activeInHierarchy);
        Assert.Equal("System.OverflowException", Play.Get<Text>("ErrorName").text);
    }
}

public class ErrorTests
{
    [Fact]
    public void DisplayErrorShowsPausesAndMutesAndCloseErrorUndoesIt()
    {
        Play.Load(script: false);
        var game = Play.Get<GameController>("GameController");
        var audio = Play.Get<AudioController>("AudioController");
        audio.StartMusic(0, true, 1, 0.8f, 0);
        audio.StartEnvSounds(0, true, 1, 0.5f, 0);
        // DisplayError shows the exception's type name and message, sets the time scale to 0 and
        // silences both sources. CloseError restores 0.8, 0.5, a time scale of 1 and the unpaused
        // state.
        game.DisplayError(new InvalidOperationException("the bell is cracked"));
        Assert.True(Play.Find("ErrorCanvas").activeInHierarchy);
        Assert.Equal("System.InvalidOperationException", Play.Get<Text>("ErrorName").text);
        Assert.Equal("the bell is cracked", Play.Get<Text>("ErrorMessage").text);
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(0, Play.Get<AudioSource>("MusicSource").volume);
        Assert.Equal(0, Play.Get<AudioSource>("EnvSoundSource").volume);

        game.CloseError();
        Assert.False(Play.Find("ErrorCanvas").activeInHierarchy);
        Assert.False(game.GetPause());
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0.8f, Play.Get<AudioSource>("MusicSource").volume);
        Assert.Equal(0.5f, Play.Get<AudioSource>("EnvSoundSource").volume);
    }
}

public class EffectTests
{
    [Fact]
    public void EmissionReachesTheTargetTimesTwoToTheIntensityEased()
    {
        Play.Load(script: false);
        var glow = Play.Get<MaterialController>("MaterialController");
        GameObject[] parts = { Play.Find("BellMain"), Play.Find("BellPiece") };
        // The target colour is scaled by 2 to the power of the intensity, here 1, so (0.5, 0.25,
        // 1) ends as (1, 0.5, 2). With easing, red at a quarter of the time stays below the
        // even-pace value of 0.25.
        glow.ChangeEmissionColor(parts, new Color(0.5f, 0.25f, 1), 1, 1, true);
        Play.Seconds(0.25f);
        Assert.InRange(parts[0].GetComponent<Renderer>().material.GetColor("_EmissionColor").r, 0.05f, 0.2f);
        Play.Seconds(1);
        foreach (GameObject part in parts) Assert.Equal(new Color(1, 0.5f, 2), part.GetComponent<Renderer>().material.GetColor("_EmissionColor"));

        // With time 0 the colour applies within one frame, and black times 2⁰ stays black.
        glow.ChangeEmissionColor(parts, Color.black, 1, 0, false);
        PlayerLoop.Frame();
        Assert.Equal(Color.black, parts[1].GetComponent<Renderer>().material.GetColor("_EmissionColor"));
    }

    [Fact]
    public void ExposureFollowsBrightnessAndTheLensWobbleFades()
    {
        Play.Load(script: false);
        var post = Play.Get<PostProcessVolumeController>("PostProcessVolume");
        PostProcessProfile profile = Play.Get<PostProcessVolume>("PostProcessVolume").profile;
        var lens = (LensDistortion)profile.settings[1];
        // A brightness of 0.4 gives a post exposure of 2 on the next frame, and a distortion with
        // time 0 leaves the lens intensity at 0.
        post.brightness = 0.4f;
        post.SoundWaveDistortion(4, 20, 0);
        PlayerLoop.Frame();
        Assert.Equal(2, ((ColorGrading)profile.settings[0]).postExposure.value);
        Assert.Equal(0, lens.intensity.value);

        // With time 1 the lens intensity is nonzero after 0.1 s and back to 0 by 1.1 s.
        post.SoundWaveDistortion(4, 20, 1);
        Play.Seconds(0.1f);
        Assert.InRange(Math.Abs(lens.intensity.value), 1f, 20f);
        Play.Seconds(1);
        Assert.Equal(0, lens.intensity.value);
    }

    [Fact]
    public void ShockwaveRingRisesHoldsFallsAndHides()
    {
        Play.Load(script: false);
        GameObject ring = Play.Find("ShockwaveRing");
        CanvasGroup canvas = Play.Get<CanvasGroup>("ShockwaveCanvas");
        // The ring appears at once. The checks land at 0.15 s while the alpha rises, at 0.65 s at
        // full alpha, at 2.65 s while it falls with the ring grown past 2000 toward 3840, and at
        // 4.15 s after the ring is hidden.
        Play.Get<ShockwaveController>("ShockwaveController").Shockwave(Play.Find("BellCenter"), 256, 3840, 0.3f, 0.7f, 3);
        Assert.True(ring.activeInHierarchy);
        Play.Seconds(0.15f);
        Assert.InRange(canvas.alpha, 0.3f, 0.7f);
        Assert.Equal(0, ring.transform.localPosition.x, 1);
        Play.Seconds(0.5f);
        Assert.Equal(1, canvas.alpha);
        Play.Seconds(2);
        Assert.InRange(canvas.alpha, 0.1f, 0.9f);
        Assert.InRange(Play.Get<RectTransform>("ShockwaveRing").sizeDelta.x, 2000, 3840);
        Play.Seconds(1.5f);
        Assert.False(ring.activeInHierarchy);
    }
}
