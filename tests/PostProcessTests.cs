/*
 * Checks how CustomBlackWhiteFlash, an override added to a fresh VolumeProfile, is switched on and
 * put back by EffectGlobalSettings, and how a timeline track of post-process clips drives it.
 * MakeVolume leaves the override inactive with extent 0.1, so a test can see whether anything
 * changed it. PlayFlashTimeline places a flash clip inside a longer plain clip. Run advances the
 * shared engine in frames of 0.25 s.
 */
using CustomTimeline;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using Xunit;

public class PostProcessTests : SceneTest
{
    CustomBlackWhiteFlash MakeVolume(bool withManager = true)
    {
        var volume = Make("Global Volume").AddComponent<Volume>();
        volume.profile = new VolumeProfile();
        var flash = volume.profile.Add<CustomBlackWhiteFlash>();
        flash.active = false;
        flash.extent.value = 0.1f;
        // Without URP_VolumeManager on the volume, the track is expected to leave the override
        // alone, as the last test checks.
        if (withManager)
        {
            volume.gameObject.AddComponent<URP_VolumeManager>();
        }
        return flash;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void EffectGlobalSettingsActivateTheFlashAndRestoreIt(bool isOverride)
    {
        var flash = MakeVolume();
        var settings = Make("Settings").AddComponent<EffectGlobalSettings>();
        settings.isOverrideBlackWhiteFlash = isOverride;
        settings.blackWhiteFlashSettings = new EffectGlobalSettings.BlackWhiteFlashSettings(0.8f, 0.3f, 0.4f, 0.6f, 1.5f, 2f);
        Run(1);
        Assert.True(flash.active);
        // Only an override copies the settings' extent of 0.8 and gives scale 1; otherwise extent
        // stays at the volume's 0.1 and scale at 0. Disabling the settings must bring back
        // inactive, 0.1 and 0 in either case.
        Assert.Equal(isOverride ? 0.8f : 0.1f, flash.extent.value);
        Assert.Equal(isOverride ? 1f : 0f, flash.scale.value);
        settings.enabled = false;
        Assert.False(flash.active);
        Assert.Equal(0.1f, flash.extent.value);
        Assert.Equal(0f, flash.scale.value);
    }

    /// <summary>
    /// A curve-mode MinMaxCurve is worth multiplier × curve(t). With flat-tangent keys the curve
    /// goes from 'from' to 'to' along s²(3 − 2s).
    /// </summary>
    static ParticleSystem.MinMaxCurve Curve(float multiplier, float from, float to) =>
        new ParticleSystem.MinMaxCurve(multiplier, new AnimationCurve(new Keyframe(0, from), new Keyframe(1, to)));

    void PlayFlashTimeline()
    {
        var track = new PostProcessTrackAsset();
        var plain = track.CreateClip<PostProcessClipAsset>();
        plain.duration = 3;
        var clip = track.CreateClip<BlackWhiteFlashClipAsset>();
        // The flash clip runs from 0.5 s to 1.5 s inside the plain clip's span of 0 to 3 s.
        clip.start = 0.5;
        clip.duration = 1;
        var settings = new BlackWhiteFlashTrackBehaviour.BlackWhiteFlashSettings(0, 0, 0.3f, 0.7f);
        settings.extent = Curve(1, 0, 1);
        settings.threshold = Curve(1, 1, 0.5f);
        settings.scaleCurve = Curve(0.5f, 0, 1);
        settings.speedCurve = Curve(4, 0, 1);
        ((BlackWhiteFlashClipAsset)clip.asset).trackBehaviour = new BlackWhiteFlashTrackBehaviour { settings = settings };
        Make("Timeline").AddComponent<PlayableDirector>().playableAsset = track;
    }

    [Fact]
    public void PostProcessTrackPlaysABlackWhiteFlashClipAlongItsCurves()
    {
        var flash = MakeVolume();
        PlayFlashTimeline();
        Run(1);
        Assert.False(flash.active);
        Run(1);
        Assert.True(flash.active);
        // Each value is its multiplier times its curve a quarter of the way through the clip,
        // where s²(3 − 2s) = 0.15625. That gives extent 1 × 0.15625, threshold 1 − 0.5 × 0.15625 =
        // 0.921875, scale 0.5 × 0.15625 = 0.078125 and speed 4 × 0.15625 = 0.625.
        Assert.Equal(0.15625f, flash.extent.value, 4);
        Assert.Equal(0.921875f, flash.threshold.value, 4);
        Assert.Equal(0.078125f, flash.scale.value, 4);
        Assert.Equal(0.625f, flash.speed.value, 4);
        Assert.Equal(0.3f, flash.centerX.value);
        Assert.Equal(0.7f, flash.centerY.value);
        Run(4);
        // After six frames the override is switched off, yet extent keeps the curve's final value
        // of 1 rather than the volume's 0.1.
        Assert.False(flash.active);
        Assert.Equal(1f, flash.extent.value, 4);
    }

    [Fact]
    public void PostProcessTrackWithoutVolumeManagerPlaysWithoutEffect()
    {
        var flash = MakeVolume(withManager: false);
        PlayFlashTimeline();
        Run(6);
        Assert.False(flash.active);
        Assert.Equal(0.1f, flash.extent.value);
    }
}
