/*
 * Tests drive the game through Play, which loads a level with its own prefs file and runs text
 * commands that advance frames and feed input, then read game state directly from singletons such
 * as GameController.instance and Player.instance. Each test builds a new Play before touching game
 * classes, since its constructor sets up the levels and resets input and the quit flag. The
 * assembly disables parallel tests because all tests share this static engine state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on.</summary>
public class RuleTests
{
    [Fact]
    public void ATitleComesBackFromItsSeedAndFitsTheTape()
    {
        new Play();
        // int.MinValue is added as an extreme seed, and the titles are computed twice so that
        // equal lists prove a title depends only on its seed.
        int[] seeds = Enumerable.Range(0, 300).Append(int.MinValue).ToArray();
        string[] titles = seeds.Select(VideoGenerator.GetTitle).ToArray();
        Assert.Equal(titles, seeds.Select(VideoGenerator.GetTitle).ToArray());
        Assert.All(titles, t => Assert.InRange(t.Length, 1, VideoGenerator.maxCharsMenuTape));
        Assert.All(titles, t => Assert.Equal(t.ToUpper(), t));
        // More than three distinct titles among the 301 seeds shows the generator does not return
        // one fixed title.
        Assert.True(titles.Distinct().Count() > 3);
    }

    [Fact]
    public void SettingsStayWithinTheirBoundsAndComeBackOnTheNextStart()
    {
        string prefs = Play.NewPrefs();
        // The same prefs path is reused below, so the later Play instances read back what this one
        // saved.
        Play play = new Play(1, prefs);
        play.Do("ui ToggleOptionsMenu", "frames 30", "ui ChangeFOV 100", "ui ChangeSensitivity 20", "ui ChangeQuality -9", "ui ChangeResolution 9", "ui ToggleInvert", "ui ChangeVolume 0.2");
        MenuController menu = MenuController.instance;
        // Oversized changes stop at the upper FOV and sensitivity bounds and the lowest quality.
        Assert.Equal(new[] { "110", "10", "LOW" }, new[] { menu.FOVText.text, menu.sensitivityText.text, menu.qualityText.text });
        play.Do("ui ChangeFOV -200", "ui ChangeSensitivity -20", "ui ChangeQuality 9", "ui ApplyScreenSettings", "frames 3", "ui ToggleOptionsMenu", "frames 30");
        Assert.Equal(new[] { "50", "1", "MAX" }, new[] { menu.FOVText.text, menu.sensitivityText.text, menu.qualityText.text });
        Assert.Equal(1920, Screen.width);

        // Volume is reset first, so the check below proves the loaded level restored it rather
        // than leftover state.
        AudioListener.volume = 1;
        new Play(0, prefs).Do("frames 2");
        // The saved volume is applied on a curve: 0.2 becomes 0.2^2.5, about 0.0179.
        Assert.Equal(Mathf.Pow(0.2f, 2.5f), AudioListener.volume, 4);
        AudioListener.volume = 1;
        play = new Play(1, prefs);
        Assert.Equal(50, Player.instance.playerCamera.fieldOfView);
        // Sensitivity 1 maps to 0.5 + 4.5 * 0.1 = 0.95.
        Assert.Equal(Mathf.Lerp(0.5f, 5f, 0.1f), Player.instance.mouseSensitivity.x, 4);
        Assert.True(Player.instance.invertMouse);
        Assert.Equal(8, QualitySettings.antiAliasing);
        Assert.Equal(Mathf.Pow(0.2f, 2.5f), AudioListener.volume, 4);
    }

    [Fact]
    public void AnEjectWhileTheWorldGrowsLeavesTheMaskRightAndTheTVUsable()
    {
        Play play = new Play();
        play.StartGame();
        GameController gc = GameController.instance;
        play.Eject(0);
        Assert.Equal(0, gc.mainMaskValue);
        Assert.True(gc.televisions[0].isUseable);

        play.PickUpTape();
        play.GoTo(-4, 3.3f);
        play.Do("frames 30", "key Mouse0");
        // Steps one frame at a time, up to 200 frames, until TV 0's sphere is transitioning past
        // scale 0.3, so the eject lands mid-transition.
        for (int i = 0; i < 200 && !(gc.sphereTransitioning[0] && gc.sphereScale[0] > 0.3f); i++) play.Do("frames 1");
        Assert.True(gc.sphereTransitioning[0] && gc.sphereScale[0] < 0.95f);
        play.Do("key Mouse0");
        Assert.Equal(0, gc.mainMaskValue);
        Assert.True(gc.sphereScale[0] <= 0.25f);

        play.Do("frames 200");
        Assert.Equal(0, gc.mainMaskValue);
        Assert.True(gc.televisions[0].isUseable);
        play.GoTo(0, 0);
        play.Insert(0);
        Assert.Equal(2, gc.mainMaskValue);
    }

    [Fact]
    public void AJumpPressedJustBeforeLandingIsMadeOnLandingAndOneTooEarlyIsNot()
    {
        Play play = new Play();
        play.StartGame();
        Player p = Player.instance;
        // Falling with no jump begun, a jump pressed past the leeway of leaving the ground is not made.
        p.transform.position = new Vector3(0, 5, 0);
        // After 20 frames of falling from height 5, the press comes too late, so velocity stays
        // downward.
        play.Do("frames 20", "key Jump", "frames 2");
        Assert.True(p.myRigidbody.velocity.y < 0);

        // Both presses fall long before landing, so after landing the player rests grounded with
        // jumped still false.
        play.Do("frames 100", "key Jump", "frames 5", "key Jump", "frames 100");
        Assert.Contains("grounded=True", play.Do("frames 1"));
        Assert.True(p.transform.position.y < 0.01f && !p.jumped);

        play.Do("key Jump");
        // Waits until the player is falling below 0.3, so the next press comes just before
        // touching down.
        for (int i = 0; i < 200 && !(p.myRigidbody.velocity.y < 0 && p.transform.position.y < 0.3f); i++) play.Do("frames 1");
        play.Do("key Jump", "frames 10");
        Assert.True(p.jumped && p.transform.position.y > 0.2f);
    }
}
