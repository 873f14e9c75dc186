/*
 * Tests PellaViaGame_SoundEffect, which plays clips on pooled AudioSource children of its object.
 * One static host object is shared by all the tests, so the constructor stops and resets its
 * sources, steps six seconds so that expired sources are recycled, and resets Delay and Volume.
 * Clips are registered in Resources by name and length, and Playing filters the host's sources by
 * clip name and playing state.
 */
using System.IO;
using System.Linq;
using sound;
using UnityEngine;
using Xunit;

public class SoundTests : EngineScene
{
    static readonly GameObject host = new GameObject("sound-host", typeof(PellaViaGame_SoundEffect));
    static PellaViaGame_SoundEffect Effect => host.GetComponent<PellaViaGame_SoundEffect>();
    static AudioSource[] Sources => host.GetComponentsInChildren<AudioSource>();
    static AudioSource[] Playing(string clip) => Sources.Where(s => s.isPlaying && s.clip.name == clip).ToArray();

    public SoundTests()
    {
        foreach (var s in Sources) { s.Stop(); s.volume = 1; }
        // Sixty frames of 0.1 s give the sources left by earlier tests time to expire.
        Step(60, 0.1f);
        Effect.Delay = 0;
        Effect.Volume = 1;
        Resources.Add("hit", new AudioClip("hit", 1.5f));
        Resources.Add("tick", new AudioClip("tick", 0.2f));
    }

    [Fact]
    public void PlayFromResourcesUsesVolumeLoopAndDelayAndHoldsTheSourceForTheClip()
    {
        Effect.Volume = 0.4f;
        Effect.Play("hit", true);
        var source = Assert.Single(Playing("hit"));
        Assert.Equal((0.4f, true, AudioRolloffMode.Linear, false), (source.volume, source.loop, source.rolloffMode, source.playOnAwake));
        // After 1.8 s the looped hit is still playing, so CloseAudio mutes it. Once the source has
        // stopped and a frame has passed, it is no longer held for hit, and CloseAudio leaves its
        // volume alone.
        Step(1, 1.8f);
        PellaViaGame_SoundEffect.CloseAudio("hit");
        Assert.Equal(0, source.volume);
        source.volume = 1;
        source.Stop();
        Step(1, 0.1f);
        PellaViaGame_SoundEffect.CloseAudio("hit");
        Assert.Equal(1, source.volume);

        source.Stop();
        // A delay of 0.5 s holds playback back by that much, and an unknown clip name starts
        // nothing.
        Effect.Delay = 0.5f;
        Effect.Play("hit");
        Assert.Empty(Playing("hit"));
        Step(1, 0.5f);
        Assert.Single(Playing("hit"));
        Effect.Play("nothing");
        Assert.Single(Sources.Where(s => s.isPlaying));
        // A second sound effect component now exists, yet the static CloseAudio still mutes the
        // host's hit, which is still playing 0.9 s into its 1.5 s length.
        Make("second", null, typeof(PellaViaGame_SoundEffect));
        Step(1, 0.9f);
        PellaViaGame_SoundEffect.CloseAudio("hit");
        Assert.Equal(0, Assert.Single(Playing("hit")).volume);
    }

    [Fact]
    public void PlayFromStreamingAssetsLoadsOnALaterFrameAndDropsTheReference()
    {
        Directory.CreateDirectory(Application.streamingAssetsPath);
        File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, "boom_hd.ogg"), new byte[88200]);
        // SUF_NAME is appended to the requested name, so "boom" loads boom_hd; the finally block
        // resets it for the other tests.
        ClientDefine.SUF_NAME = "_hd";
        try
        {
            Effect.Play("boom");
            Assert.Empty(Playing("boom_hd"));
            // The load finishes on the next frame. Two requests made in the same frame each start
            // their own source after one frame.
            Step();
            Assert.Equal(1f, Assert.Single(Playing("boom_hd")).clip.length);
            Step(1, 1.1f);
            Effect.Play("boom");
            Effect.Play("boom");
            Assert.Empty(Playing("boom_hd"));
            Step();
            Assert.Equal(2, Playing("boom_hd").Length);
        }
        finally { ClientDefine.SUF_NAME = ""; }
    }

    [Fact]
    public void UpdateRecyclesOneExpiredSourcePerFrameAndPlayReusesIt()
    {
        int n = Sources.Length;
        for (int i = 0; i < n + 2; i++) Effect.Play("");
        Assert.Equal(n + 2, Sources.Length);
        Assert.DoesNotContain(Sources, s => s.isPlaying);
        // No source is free after 2.9 s, so Play adds one. After another 0.2 s one source has been
        // recycled and is reused, but a second Play in the same frame has to add a new source,
        // because only one is recycled per frame.
        Step(1, 2.9f);
        Effect.Play("");
        Assert.Equal(n + 3, Sources.Length);
        Step(1, 0.2f);
        Effect.Play("");
        Assert.Equal(n + 3, Sources.Length);
        Effect.Play("");
        Assert.Equal(n + 4, Sources.Length);
    }

    [Fact]
    public void PlayLoopPlaysRoundsApart()
    {
        // Three rounds of the 0.2 s tick, 0.5 s apart, sampled every 0.3 s, play at 0, 0.6 and 1.2
        // s and are silent in between and afterwards.
        Effect.PlayLoop("tick", 3, 0.5f);
        var playing = new[] { Playing("tick").Length }.Concat(Enumerable.Range(0, 6).Select(i => { Step(1, 0.3f); return Playing("tick").Length; }));
        Assert.Equal(new[] { 1, 0, 1, 0, 1, 0, 0 }, playing);
    }

    [Fact]
    public void StopCloseAndDestroySilenceTheSourcesInUse()
    {
        Effect.Play("hit", true);
        Effect.Play("tick", true);
        AudioSource hit = Playing("hit")[0], tick = Playing("tick")[0];
        // CloseAudio mutes only the named clip, CloseAllAudio mutes the rest, and Stop halts every
        // host source.
        PellaViaGame_SoundEffect.CloseAudio("hit");
        Assert.Equal((0f, 1f), (hit.volume, tick.volume));
        PellaViaGame_SoundEffect.CloseAllAudio();
        Assert.Equal(0f, tick.volume);
        Effect.Stop();
        Assert.Empty(Sources.Where(s => s.isPlaying));

        Effect.Play("hit", true);
        var other = Make("other", null, typeof(PellaViaGame_SoundEffect)).GetComponent<PellaViaGame_SoundEffect>();
        // The second component plays more ticks than the host has sources. Destroying its object
        // is expected to leave none of the host's sources playing, including the looped hit.
        for (int i = Sources.Length; i >= 0; i--) other.Play("tick");
        Object.Destroy(other.gameObject);
        Step();
        Assert.Empty(Sources.Where(s => s.isPlaying));
        // After four more seconds every host source is free again, so total + 1 plays reuse all of
        // them and add exactly one new source.
        Step(40, 0.1f);
        int total = Sources.Length;
        for (int i = 0; i <= total; i++) Effect.Play("tick");
        Assert.Equal((total + 1, total + 1), (Sources.Length, Playing("tick").Length));
    }
}
