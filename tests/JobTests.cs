using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

/// <summary>One test for each job of the game, run from the start as a player runs it.</summary>
public class JobTests
{
    /// <summary>
    /// Objects parked at this point count as hidden: the tests compare against it, and TempleParts
    /// drops parts placed here.
    /// </summary>
    static readonly Vector3 OutOfTheWay = new Vector3(-999, -999, -999);

    [Fact]
    public void StartUpShowsTheSplashThenBootsTheGameToItsMenu()
    {
        // Cursor and volume are set to the opposite of what start-up should leave, so the checks
        // after two frames show start-up changed them.
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        AudioListener.volume = 1;
        Play play = new Play(0);
        play.Do("frames 2");
        Assert.False(Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // The stored volume of 0.75 (shown as "75%" in the options) is raised to the power 2.5,
        // giving about 0.487.
        Assert.Equal(Mathf.Pow(0.75f, 2.5f), AudioListener.volume, 4);

        string status = play.Do("frames 160");
        Assert.Contains("level 1", play.Log.ToString());
        Assert.Contains("trigger StartMenu", play.Log.ToString());
        Assert.Contains("menu=True cursor=visible", status);
        Assert.Contains("sound=Menu", status);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(130, GameController.instance.AlterTVMaterials[0].GetFloat("_WriteValue"));
        Assert.Equal(OutOfTheWay, GameController.instance.centreBubble.transform.position);
        Assert.True(Player.instance.myRigidbody.isKinematic);

        var tapes = Play.Tapes();
        // A tape's name is its seed (see int.Parse(tape.name) below), so 200 distinct names mean
        // 200 different seeds.
        Assert.Equal(200, tapes.Select(t => t.name).Distinct().Count());
        foreach (Television tv in GameController.instance.televisions)
        {
            // No tape may lie within 3 units of any television.
            Assert.All(tapes, t => Assert.True(Vector3.Distance(t.position, tv.transform.position) > 3));
        }
    }

    [Fact]
    public void MenuTapesFallAndComeBackWithNewTitles()
    {
        Play play = new Play();
        var menuTapes = Engine.Objects.Where(g => g.name == "MenuTape").ToList();
        Assert.Equal(30, menuTapes.Count);
        Assert.All(menuTapes, g => Assert.NotEqual("", g.GetComponent<MenuTape>().tapeText.text));

        // The lowest tape above 185 is watched until its title changes; by then it must be back
        // above 205, so it fell and came back with a new title.
        GameObject lowest = menuTapes.Where(g => g.transform.position.y > 185).OrderBy(g => g.transform.position.y).First();
        TextMesh title = lowest.GetComponent<MenuTape>().tapeText;
        string before = title.text;
        // Capped at 1000 frames so the test ends even if the title never changes.
        for (int i = 0; i < 1000 && title.text == before; i++) play.Do("frames 1");
        Assert.NotEqual(before, title.text);
        Assert.True(lowest.transform.position.y > 205);

        // Starting the game hides the menu tapes, and Escape back to the menu shows them again.
        play.StartGame();
        Assert.All(menuTapes, g => Assert.False(g.activeSelf));
        play.Do("key Escape", "frames 30");
        Assert.All(menuTapes, g => Assert.True(g.activeSelf));
    }

    [Fact]
    public void StartGamePlaysAndEscapePauses()
    {
        Play play = new Play();
        play.Do("ui StartGame");
        // The cursor is hidden as soon as StartGame is pressed, before any frame runs.
        Assert.False(Cursor.visible);
        string status = play.Do("frames 55");
        Assert.Contains("menu=False cursor=hidden", status);
        Assert.Equal("1. CONTINUE", MenuController.instance.startText.text);
        Assert.True(Player.instance.playerCamera.enabled);
        Assert.False(Player.instance.myRigidbody.isKinematic);

        status = play.Do("key Escape", "frames 30");
        Assert.Contains("trigger ShowGameMenu", play.Log.ToString());
        Assert.Contains("menu=True cursor=visible", status);
        Assert.True(Player.instance.myRigidbody.isKinematic);
        Assert.True(MenuController.instance.mainMenuCanvasGroup.interactable);

        Assert.Contains("menu=False", play.Do("ui StartGame", "frames 55"));
        // TogglePause must flip the body to kinematic and back again.
        Player.instance.TogglePause();
        Assert.True(Player.instance.myRigidbody.isKinematic);
        Player.instance.TogglePause();
        Assert.False(Player.instance.myRigidbody.isKinematic);
    }

    [Fact]
    public void OptionsChangeShowAndApplyEachSetting()
    {
        Play play = new Play();
        play.Do("ui ToggleOptionsMenu", "frames 30");
        MenuController menu = MenuController.instance;
        Assert.True(menu.optionsMenuCanvasGroup.interactable);
        Assert.Equal(new[] { "70", "5", "MEDIUM", "WINDOWED", "NORMAL", "75%" },
            new[] { menu.FOVText.text, menu.sensitivityText.text, menu.qualityText.text, menu.fullscreenText.text, menu.invertText.text, menu.volumeText.text });

        // Each step moves one setting from the defaults checked above: FOV 70+5, sensitivity 5-1,
        // quality MEDIUM up one, volume 0.4.
        play.Do("ui ChangeFOV 5", "ui ChangeQuality 1", "ui ChangeSensitivity -1", "ui ToggleInvert", "ui ChangeVolume 0.4", "ui ToggleFullscreen", "ui ChangeResolution 1", "ui ApplyScreenSettings", "frames 3");
        Assert.Equal(new[] { "75", "4", "HIGH", "FULLSCREEN", "INVERTED", "40%" },
            new[] { menu.FOVText.text, menu.sensitivityText.text, menu.qualityText.text, menu.fullscreenText.text, menu.invertText.text, menu.volumeText.text });
        Assert.Equal(75, Player.instance.playerCamera.fieldOfView);
        // Sensitivity s maps to Lerp(0.5, 5, s/10): 4 gives 0.5 + 4.5 × 0.4 = 2.3.
        Assert.Equal(Mathf.Lerp(0.5f, 5f, 0.4f), Player.instance.mouseSensitivity.x, 4);
        Assert.True(Player.instance.invertMouse);
        // HIGH quality gives antialiasing 4; MAX gives 8 in RuleTests.
        Assert.Equal(4, QualitySettings.antiAliasing);
        // 0.4 raised to 2.5 is about 0.101.
        Assert.Equal(Mathf.Pow(0.4f, 2.5f), AudioListener.volume, 4);
        Assert.Equal((1600, 900, true), (Screen.width, Screen.height, Screen.fullScreen));

        play.Do("ui PlayClick", "ui ToggleOptionsMenu", "frames 30");
        Assert.True(menu.mainMenuCanvasGroup.interactable);
        Assert.False(menu.optionsMenuCanvasGroup.interactable);
    }

    [Fact]
    public void MenuQuitFadesOutAndQuits()
    {
        Play play = new Play();
        // MenuQuit turns sound off and hides the cursor at once; the quit itself follows within 60
        // frames.
        Assert.Contains("sound=Off", play.Do("ui MenuQuit"));
        Assert.False(Cursor.visible);
        play.Do("frames 60");
        Assert.True(Engine.quit);
        // The newline makes "quit" match only at the start of a log line.
        Assert.Contains("\nquit", play.Log.ToString());
    }

    [Fact]
    public void ThePlayerWalksLooksJumpsDucksZoomsAndTakesScreenshots()
    {
        Play play = new Play();
        play.StartGame();
        Player p = Player.instance;
        play.Do("axis Vertical 1", "axis Mouse X 1", "frames 30", "axis Vertical 0", "axis Mouse X 0", "frames 20");
        Assert.True(p.transform.position.z > 0.5f);
        Assert.True(p.playerCameraTransform.forward.x > 0.1f);

        play.Do("axis Mouse Y -10", "frames 50", "axis Mouse Y 0", "frames 20");
        // Holding the look down for 50 frames pins the pitch at its limit: forward.y = -sin(80°) ≈
        // -0.985.
        Assert.Equal(-Mathf.Sin(80 * Mathf.PI / 180), p.playerCameraTransform.forward.y, 3);

        play.Do("key Jump", "frames 5");
        Assert.True(p.transform.position.y > 0.1f);
        Assert.Contains("grounded=True", play.Do("frames 100"));

        play.Do("hold Duck", "frames 30");
        Assert.Equal(0.9f, p.playerHeadTransform.localPosition.y, 2);
        play.Do("release Duck", "frames 30");
        Assert.Equal(1.6f, p.playerHeadTransform.localPosition.y, 2);

        Assert.Contains("fov=30.0", play.Do("hold Mouse2", "frames 40"));
        Assert.Contains("fov=70.0", play.Do("release Mouse2", "frames 40"));

        play.Do("key R");
        Assert.Contains("screenshot Tapes", play.Log.ToString());
    }

    [Fact]
    public void ATapeIsOutlinedPickedUpHeldAndThrown()
    {
        Play play = new Play();
        play.StartGame();
        Rigidbody tape = play.LookAtTape();
        // The outline is placed on the tape looked at.
        Assert.Equal(tape.position, Player.instance.tapeOutline.position);

        string status = play.Do("key Mouse0");
        int seed = int.Parse(tape.name);
        Assert.Equal(seed, GameController.instance.currentTapeSeed);
        Assert.Contains("held=" + seed + ":\"" + VideoGenerator.GetTitle(seed) + "\"", status);
        Assert.Contains("outline=-", status);

        // The tape follows the hold point while the view turns, ending within 0.2 of it.
        play.Do("axis Mouse Y 1", "frames 18", "axis Mouse Y 0", "frames 20");
        Assert.True(Vector3.Distance(tape.position, Player.instance.holdPosition.position) < 0.2f);

        Assert.Contains("held=-", play.Do("key Mouse0", "frames 50"));
        Assert.False(tape.isKinematic);
        // A thrown tape is on the same layer 10 as a dropped one after an eject.
        Assert.Equal(10, tape.gameObject.layer);
        Assert.True(tape.position.z > 2);
    }

    [Fact]
    public void ATapeInTheTempleTVOpensTheSameTempleEachTime()
    {
        Play play = new Play();
        play.StartGame();
        Rigidbody tape = play.PickUpTape();
        play.GoTo(4, 3.3f);
        play.Do("frames 30");
        // The held tape eases into the slot over the distance from the hold point to the slot.
        Assert.Equal(Vector3.Distance(Player.instance.holdPosition.position, GameController.instance.televisions[2].tapeInsertPos.position), Player.grabDist, 1);
        play.Do("key Mouse0", "frames 200");
        // The worlds values seen here fit a mask with TV i adding 2^(i+1): TV 1 alone gives 4, TV
        // 2 alone gives 8, all three give 2+4+8 = 14.
        Assert.Contains("worlds=8", play.Do("frames 1"));
        Assert.True(GameController.instance.televisions[2].tvOnRenderer.enabled);
        Assert.Equal(0, GameController.instance.templeMaterial.GetFloat("_RefValue"));
        var parts = TempleParts();
        Assert.NotEmpty(parts);

        play.Eject(2);
        Assert.Empty(TempleParts());
        play.GoTo(0, 0);
        play.PickUpTape(tape);
        Random.Range(0f, 1f); // as a throw's spin draws in play
        // The same tape must rebuild the same temple even after an extra random draw, so the
        // layout follows the tape's seed.
        play.InsertHeld(2);
        Assert.Equal(parts, TempleParts());

        play.Eject(2);
        play.GoTo(0, 0);
        play.Insert(2, Play.Tapes().First(t => t != tape));
        // A different tape must give a different temple.
        Assert.NotEqual(parts, TempleParts());
    }

    static Vector3[] TempleParts()
    {
        // Sorted by x, y, then z so the comparison does not depend on object order.
        return Engine.Objects.Where(g => g.name == "Column" || g.name == "Block" || g.name == "Arch")
            .Select(g => g.transform.position).Where(p => p != OutOfTheWay).OrderBy(p => p.x).ThenBy(p => p.y).ThenBy(p => p.z).ToArray();
    }
}

public class WorldJobTests
{
    static readonly Vector3 OutOfTheWay = new Vector3(-999, -999, -999);

    [Fact]
    public void EjectingATapeClosesItsWorldAndDropsTheTape()
    {
        Play play = new Play();
        play.StartGame();
        Rigidbody tape = play.Insert(1);
        GameController gc = GameController.instance;
        Assert.Contains("worlds=4", play.Do("frames 1"));
        Vector3 centre = gc.centreBubble.transform.position;
        Assert.NotEqual(OutOfTheWay, centre);
        // With a world open, the texture camera sits at bubbleTexPos.
        Assert.Equal(TextureCam.instance.bubbleTexPos, TextureCam.instance.transform.position);

        play.Eject(1);
        string status = play.Do("frames 1");
        Assert.Contains("worlds=0 spheres=0.00,0.00,0.00 sound=Menu", status);
        Assert.Equal(OutOfTheWay, gc.mirrorBubbles[3].transform.position);
        Assert.False(MusicController.instance.audioSources[1].isPlaying);
        Assert.False(tape.isKinematic);
        Assert.Equal(10, tape.gameObject.layer);
        Assert.True(gc.televisions[1].isUseable);
        Assert.False(gc.televisions[1].tvOnRenderer.enabled);

        play.GoTo(0, 0);
        play.Insert(1, tape);
        // Reinserting the same tape puts the centre bubble back where it was.
        Assert.Equal(centre, gc.centreBubble.transform.position);
        float size = gc.centreBubble.GetComponent<SphereCollider>().radius / 0.8f;
        // size = radius / 0.8; with radius 0.8 the size is 1, so the centre must be at y ≥ 1.5 or
        // y ≤ -0.5.
        Assert.True(centre.y >= 1 + size / 2 || centre.y <= -size / 2);
    }

    [Fact]
    public void EachPlayingTrackPlaysNotesAndDrivesItsWorld()
    {
        Play play = new Play();
        play.StartGame();
        play.Insert(0);
        AudioSource source = MusicController.instance.audioSources[0];
        var looks = new HashSet<string>();
        bool played = false, flipped = false;
        for (int i = 0; i < 400; i++)
        {
            int before = source.timeSamples;
            float pitch = source.pitch;
            play.Do("frames 1");
            // A note counts as played when the sample position moves while the source plays.
            played |= source.isPlaying && source.timeSamples != before;
            // A note that starts comes in at volume 0; one that plays on turns back at its window's end.
            flipped |= source.isPlaying && source.volume > 0 && source.pitch == -pitch;
            looks.Add(string.Join(" ", MaterialController.instance.groundMaterial.Properties));
        }
        Assert.True(played && flipped);
        // More than one set of ground properties means the track changes the look.
        Assert.True(looks.Count > 1);
        Assert.Contains("sound=TV", play.Do("frames 1"));

        MusicController.instance.FadeSoundOut(0);
        // A zero-time fade out and back must leave the TV sound playing.
        MusicController.instance.FadeBackToGame(0);
        Assert.Contains("sound=TV", play.Do("frames 1"));
    }

    [Fact]
    public void AHitMirrorBubblePushesTheOtherThreeMirrored()
    {
        Play play = new Play();
        play.StartGame();
        play.Insert(1);
        Bubble[] mirror = GameController.instance.mirrorBubbles;
        play.GoTo(30, -30);
        // The player runs at +5 in z from z = -30 into mirror 0, placed just ahead at -29.4 plus
        // half its collider radius.
        mirror[0].transform.position = new Vector3(30, 1, -29.4f + mirror[0].GetComponent<SphereCollider>().radius * 0.5f);
        Player.instance.myRigidbody.velocity = new Vector3(0, 0, 5);
        play.Do("frames 10");
        Vector3 v1 = mirror[1].GetComponent<Rigidbody>().velocity, v2 = mirror[2].GetComponent<Rigidbody>().velocity;
        Assert.True(v1.magnitude > 0.1f);
        // Mirror 2 moves as mirror 1 reflected through the y axis: x and z negated, y kept.
        Assert.Equal(Vector3.Scale(v1, new Vector3(-1, 1, -1)), v2);
    }

    [Fact]
    public void TheApparitionComesWithTheThirdWorldAndLeavesOnAnEject()
    {
        Play play = new Play();
        play.StartGame();
        for (int tv = 0; tv < 3; tv++) play.Insert(tv);
        Apparition a = Apparition.instance;
        Assert.Contains("worlds=14", play.Do("frames 1"));
        Assert.True(GameController.instance.altGroundRenderer.enabled);
        Assert.NotEqual(OutOfTheWay, GameController.instance.TVBubbles[0].transform.position);
        Assert.True(a.enabled);
        Assert.InRange(a.transform.position.x, 10, 16);
        string[] talk = a.talkAsset.text.ToUpper().Split(' ');
        // Every subtitle word must come from the talk text, compared in upper case.
        Assert.All(a.subText.text.Split(' '), word => Assert.Contains(word, talk));
        Assert.Contains(a.GetComponent<AudioSource>().clip, a.voiceClips);
        play.GoTo(0, 0);
        play.PickUpTape();
        // The scale is read 25 units off in x, then close up, where the held tape is dropped and
        // the figure shows.
        play.GoTo(a.transform.position.x - 25, 0);
        play.Do("frames 2");
        float far = a.apparitionMaterial.GetFloat("_Scale");
        play.GoTo(a.transform.position.x, -6);
        Assert.Contains("held=-", play.Do("frames 5"));
        Assert.True(a.apparitionMaterial.GetFloat("_Scale") > far);
        Assert.True(a.figureRenderer.enabled);
        play.Do("frames 60");
        Vector3 toPlayer = Player.instance.transform.position - a.figure.transform.position;
        // Only the heading is compared, so the height difference is removed.
        toPlayer.y = 0;
        Assert.True(Vector3.Angle(a.figure.transform.forward, toPlayer) < a.maxFaceAngle);

        play.GoTo(a.transform.position.x - 25, 0);
        play.Do("frames 2");
        Assert.True(Player.instance.canGrab);
        play.GoTo(a.transform.position.x, -2);
        play.Do("frames 20");
        Assert.False(Player.instance.canGrab);
        // Close up, grabbing is blocked and the player is pushed back past z = -2.5.
        Assert.True(Player.instance.transform.position.z < -2.5f);

        // The voice clips of a subtitle start one after another within its reading time.
        AudioSource voice = a.GetComponent<AudioSource>();
        string subtitle = a.subText.text;
        // Waits for the next subtitle so the timing starts at its first frame.
        for (int i = 0; i < 200 && a.subText.text == subtitle; i++) play.Do("frames 1");
        subtitle = a.subText.text;
        float shown = Time.time;
        var starts = new List<float> { shown };
        for (AudioClip clip = voice.clip; a.subText.text == subtitle; clip = voice.clip)
        {
            bool playing = voice.isPlaying;
            play.Do("frames 1");
            // A start is counted when playback begins or the clip changes while the same subtitle
            // shows.
            if (a.subText.text == subtitle && voice.isPlaying && (!playing || voice.clip != clip)) starts.Add(Time.time);
        }
        // The first entry is the subtitle's own start, so at least one clip follows, and there are
        // fewer starts than words.
        Assert.InRange(starts.Count, 2, subtitle.Split(' ').Length - 1);
        // With 40 characters at 0.05 per character, the subtitle must last from 2.0 to 2.03
        // seconds.
        Assert.InRange(Time.time - shown, subtitle.Length * a.timePerChar, subtitle.Length * a.timePerChar + 0.03f);

        // A subtitle that no second word fits into is shown alone, and talking goes on.
        a.maxSectionLength = 1;
        // Run on a task with a 20-second limit so endless talking fails the test instead of
        // stalling it.
        Assert.True(Task.Run(() => play.Do("frames 100")).Wait(20000));
        Assert.DoesNotContain(" ", a.subText.text);

        // Ejected while the figure shows (placed where TurnOn may put it), it gives grabbing back.
        a.transform.position = new Vector3(10, 2.5f, 0);
        play.Eject(2);
        Assert.True(Player.instance.canGrab);
        Assert.False(a.subsCamera.enabled);
        Assert.False(a.enabled);
        Assert.Contains("subtitle=-", play.Do("frames 1"));
    }
}
