/*
 * Creates every object both levels need in code and fills the fields their scripts read. Setup
 * runs once first: it sets the layer collision rules and the screen's resolution list, opens the
 * prefs file, and registers Splash and Game as levels 0 and 1 for Engine. Game builds the floor,
 * player, three televisions, worlds, tape generator, music, menu and apparition in that order,
 * handing the television array to the builders that need its positions. Obj, UI, Label, Box and
 * Shape make the bare objects, while Clip, Blank, Tone and Data make animation clips, audio clips
 * and text assets.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Builds the game's two levels in code, with the objects and field values that the scripts read,
/// as the game's scenes would hold them. The art is a blank placeholder: box meshes whose vertices
/// carry colours, blank audio clips (the music's samples hold a plain tone) and materials with no
/// shader.
/// </summary>
public static class Levels
{
    /// <summary>
    /// Layers 8 to 15 serve as bit numbers in the masks below: 1 &lt;&lt; TVLayer is 512 and 1
    /// &lt;&lt; TapeLayer is 1024.
    /// </summary>
    public const int PlayerLayer = 8, TVLayer = 9, TapeLayer = 10, MenuTapeLayer = 11, MenuVolumeLayer = 12, HeldTapeLayer = 13, TriggerLayer = 14, BubbleLayer = 15;

    /// <summary>
    /// Set by Setup; Host reads it to print the saved settings.
    /// </summary>
    public static string PrefsFile { get; private set; }

    /// <summary>The layers set apart, the screen's resolutions, the saved settings and the levels.</summary>
    public static void Setup(string prefsFile)
    {
        // Runs over all 32 layers, so each listed layer is set against every layer, itself
        // included.
        for (int layer = 0; layer < 32; layer++)
        {
            // Only the player sets off the TV and apparition triggers and pushes bubbles; only menu
            // tapes meet the menu volume.
            Physics.IgnoreLayerCollision(TriggerLayer, layer, layer != PlayerLayer);
            Physics.IgnoreLayerCollision(BubbleLayer, layer, layer != PlayerLayer);
            Physics.IgnoreLayerCollision(MenuTapeLayer, layer, layer != MenuVolumeLayer);
            Physics.IgnoreLayerCollision(MenuVolumeLayer, layer, layer != MenuTapeLayer);
        }
        // Tapes on the held layer pass through the player's capsule.
        Physics.IgnoreLayerCollision(HeldTapeLayer, PlayerLayer);
        // The first entry, 1280x720 windowed, is also the starting resolution.
        Screen.resolutions = new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 } };
        Screen.SetResolution(1280, 720, false);
        PrefsFile = prefsFile;
        // Open reads key=value lines from the file if it exists, so earlier saved settings come
        // back; without it, every read gets its default.
        PlayerPrefs.Open(prefsFile);
        // Index 0 is the splash, which Program loads first; index 1 is the game.
        Engine.levels = new Action[] { Splash, Game };
    }

    public static void Splash()
    {
        GameObject splash = Obj("Splash", Vector3.zero);
        SplashScreen s = splash.AddComponent<SplashScreen>();
        s.fade = 1;
        s.fadeMaterial = new Material("Fade");
        // The entry clip starts on the animator's first step and, after 3 seconds of game time,
        // sends LoadNextScene to the splash object.
        splash.AddComponent<Animator>().entry = Clip(3f, "LoadNextScene");
    }

    public static void Game()
    {
        // A 200 by 200 slab on layer 0 whose top face is at y 0; layer 0 is the 1 bit in the
        // player's groundedMask.
        Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 200), 0);

        // The televisions must exist before BuildWorlds and BuildVideoGenerator, which read their
        // positions and transforms.
        Player player = BuildPlayer();
        Television[] tvs = new Television[3];
        for (int i = 0; i < 3; i++) tvs[i] = BuildTelevision(i);
        BuildWorlds(tvs);
        BuildVideoGenerator(tvs);
        BuildMusic();
        BuildMenu();
        BuildApparition();
        // The held copy of a tape is built last and kept inactive, on layer 0.
        player.replaceTape = MenuTapeObject("ReplaceTape", 0);
        player.replaceTape.SetActive(false);
    }

    static Player BuildPlayer()
    {
        GameObject g = Obj("Player", Vector3.zero, null, PlayerLayer);
        Rigidbody body = g.AddComponent<Rigidbody>();
        // Physics cannot rotate the body, so collisions never tip the capsule over.
        body.constraints = RigidbodyConstraints.FreezeRotation;
        CapsuleCollider capsule = g.AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0, 1, 0);
        capsule.material = new PhysicMaterial();
        // The head sits 1.6 above the player's origin and carries the camera, whose forward Status
        // reports as look.
        Transform head = Obj("Head", new Vector3(0, 1.6f, 0), g.transform, PlayerLayer).transform;
        GameObject cam = Obj("PlayerCamera", Vector3.zero, head, PlayerLayer);

        Player p = g.AddComponent<Player>();
        p.playerCamera = cam.AddComponent<Camera>();
        p.playerHeadTransform = head;
        p.playerCameraTransform = cam.transform;
        // The player keeps the capsule's own physic material instance.
        p.playerPhysicMaterial = capsule.material;
        p.mouseLookLimit = 80;
        p.mouseSmoothing = 0.5f;
        p.moveForce = 40;
        p.moveSmoothing = 0.5f;
        p.moveDrag = 0.25f;
        p.duckHeight = 0.9f;
        p.duckSmooth = 0.2f;
        p.jumpForce = 5;
        p.jumpTimeLeeway = 0.2f;
        p.outlineMaterial = new Material("Outline");
        // Parked at the same point as Host.OutOfTheWay, which Status reads as no outline.
        p.tapeOutline = Shape("TapeOutline", new Vector3(-999, -999, -999), p.outlineMaterial).transform;
        // Grab checks hit tapes and TV bodies: (1<<10)|(1<<9) is 1536. The ground mask adds the
        // default layer's bit, giving 1537.
        p.tapeMask = (1 << TapeLayer) | (1 << TVLayer);
        p.groundedMask = 1 | (1 << TVLayer) | (1 << TapeLayer);
        p.grabDistance = 3;
        p.grabRadiusSmall = 0.05f;
        p.grabRadiusBig = 0.2f;
        p.canGrab = true;
        // The hold point is a child of the camera, 0.7 ahead of it and 0.15 below, so it follows
        // the view.
        p.holdPosition = Obj("HoldPosition", new Vector3(0, -0.15f, 0.7f), cam.transform, PlayerLayer).transform;
        p.throwForce = 300;
        p.throwSpin = 5;
        p.holdSmoothing1 = 0.8f;
        p.holdSmoothing2 = 0.3f;
        p.rotSmoothing1 = 0.8f;
        p.rotSmoothing2 = 0.3f;
        p.tapePhysics = new PhysicMaterial();
        p.holdPhysics = new PhysicMaterial { staticFriction = 0, dynamicFriction = 0 };
        p.zoomFOV = 30;
        p.zoomSpeed = 2;
        return p;
    }

    static Television BuildTelevision(int i)
    {
        // TVs stand at x -4, 0 and 4 for i 0 to 2, at z 6 and y 1. The root is on the trigger
        // layer, so its box detects only the player.
        GameObject g = Obj("TV" + i, new Vector3(-4 + 4 * i, 1, 6), null, TriggerLayer);
        BoxCollider trigger = g.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        // The trigger is offset 2 toward -z, the player's starting side: in world space it spans z
        // 2.5 to 5.5 and x ±1.5 around the TV.
        trigger.center = new Vector3(0, 0, -2);
        trigger.size = new Vector3(3, 4, 3);
        // The solid body is a separate root object at the same position on TVLayer, tagged TV, so
        // grab and ground masks reach it while the trigger stays out of them.
        Box("TV" + i + "Body", g.transform.position, new Vector3(1.6f, 1.2f, 1), TVLayer).gameObject.tag = "TV";

        Television tv = g.AddComponent<Television>();
        tv.sphereNum = i;
        // The slot sits 0.9 in front of the centre, just outside the body's front face at 0.5, and
        // the inside point 0.3 in front, within the body.
        tv.tapeInsertPos = Obj("TV" + i + "Slot", new Vector3(0, -0.35f, -0.9f), g.transform).transform;
        tv.tapeInsertedPos = Obj("TV" + i + "Inside", new Vector3(0, -0.35f, -0.3f), g.transform).transform;
        tv.tvMask = 1 << TVLayer;
        tv.sinSpeed = 4;
        tv.sinAmount = 0.05f;
        tv.facingTolerance = 0.8f;
        tv.tvOnRenderer = Shape("TV" + i + "On", Vector3.zero, new Material("TVOn"), g.transform);
        tv.tvOffRenderer = Shape("TV" + i + "Off", Vector3.zero, new Material("TVOff"), g.transform);
        return tv;
    }

    /// <summary>The three spheres and worlds: ground and sky, bubbles, and the temple's pool.</summary>
    static void BuildWorlds(Television[] tvs)
    {
        GameObject g = Obj("GameController", Vector3.zero);
        // A half-second blank clip: 22050 samples at 44100 Hz.
        g.AddComponent<AudioSource>().clip = Blank("TapeSound", 22050);
        GameController gc = g.AddComponent<GameController>();
        gc.televisions = tvs;
        gc.growSpeedMin = 0.005f;
        gc.growSpeedMax = 0.03f;
        gc.shrinkSpeedMin = 0.005f;
        gc.shrinkSpeedMax = 0.03f;
        gc.TVRenderers = new Renderer[3];
        gc.AltTVRenderers = new Renderer[3];
        gc.AlterTVMaterials = new Material[3];
        for (int i = 0; i < 3; i++)
        {
            // Each sphere starts at its TV's position, scaled to zero and inactive.
            gc.sphere[i] = Shape("Sphere" + i, tvs[i].transform.position, new Material("Sphere")).gameObject;
            gc.sphere[i].transform.localScale = Vector3.zero;
            gc.sphere[i].SetActive(false);
            // Each TV has its own numbered stencil material, worn by its screen renderer.
            gc.AlterTVMaterials[i] = new Material("TVStencil" + i);
            gc.TVRenderers[i] = Shape("TV" + i + "Screen", Vector3.zero, gc.AlterTVMaterials[i], tvs[i].transform);
            gc.AltTVRenderers[i] = Shape("TV" + i + "AltScreen", Vector3.zero, new Material("AltScreen"), tvs[i].transform);
        }
        gc.skyRenderer = Shape("Sky", Vector3.zero, new Material("Sky"));
        gc.altSkyMaterial = new Material("AltSky");
        gc.altSkyRenderer = Shape("AltSky", Vector3.zero, gc.altSkyMaterial);
        gc.altGroundMaterial = new Material("AltGround");
        gc.altGroundRenderer = Shape("AltGround", Vector3.zero, gc.altGroundMaterial);
        // The alternate ground starts hidden.
        gc.altGroundRenderer.enabled = false;

        gc.bubbleCentreMaterial = new Material("BubbleCentre");
        gc.bubbleTVMaterial = new Material("BubbleTV");
        gc.bubbleMirrorMaterial = new Material("BubbleMirror");
        gc.centreBubble = BuildBubble("CentreBubble", gc.bubbleCentreMaterial, new Vector3(1, 1, 1), false, 0);
        // Signs for the x and z reflections; the three TV bubbles take the first three, and the
        // four mirror bubbles take all four.
        Vector3[] mirrors = { new Vector3(1, 1, 1), new Vector3(-1, 1, 1), new Vector3(1, 1, -1), new Vector3(-1, 1, -1) };
        gc.TVBubbles = new Bubble[3];
        gc.mirrorBubbles = new Bubble[4];
        for (int i = 0; i < 4; i++)
        {
            if (i < 3) gc.TVBubbles[i] = BuildBubble("TVBubble" + i, gc.bubbleTVMaterial, mirrors[i], false, i);
            gc.mirrorBubbles[i] = BuildBubble("MirrorBubble" + i, gc.bubbleMirrorMaterial, mirrors[i], true, i);
        }

        gc.templeMaterial = new Material("Temple");
        gc.minNumPillars = 2;
        gc.maxNumPillars = 5;
        gc.minPillarDistance = 3;
        gc.maxPillarDistance = 6;
        gc.minPillarScale = 0.5f;
        gc.maxPillarScale = 1.5f;
        gc.minPillarSpacing = 2;
        gc.maxPillarSpacing = 4;
        gc.minPillarPieces = 2;
        gc.maxPillarPieces = 5;
        gc.minTempleDistance = 8;
        gc.maxTempleDistance = 12;
        gc.minTempleWings = 1;
        gc.maxTempleWings = 3;
        gc.minTempleWingDistance = 2;
        gc.maxTempleWingDistance = 5;

        MaterialController mc = Obj("MaterialController", Vector3.zero).AddComponent<MaterialController>();
        mc.groundMaterial = gc.altGroundMaterial;
        mc.skyMaterial = gc.altSkyMaterial;
        mc.templeMaterial = gc.templeMaterial;
        mc.bubbleMaterials = new[] { gc.bubbleCentreMaterial, gc.bubbleTVMaterial, gc.bubbleMirrorMaterial };
        // Reflection walks every public field of MaterialController: float fields whose names
        // start with min get 0.5, all other float fields get 2, and fields of other types are left
        // alone.
        foreach (System.Reflection.FieldInfo f in typeof(MaterialController).GetFields())
        {
            // Every blend rate runs from 0.5 to 2.
            if (f.FieldType == typeof(float)) f.SetValue(mc, f.Name.StartsWith("min") ? 0.5f : 2f);
        }

        // TextureCam and both of its texture positions sit below the floor, at y -50 and -60.
        TextureCam tc = Obj("TextureCam", new Vector3(0, -50, 0)).AddComponent<TextureCam>();
        tc.gameObject.AddComponent<Camera>();
        tc.templeTexPos = new Vector3(0, -50, 0);
        tc.bubbleTexPos = new Vector3(0, -60, 0);
        tc.templeTex = new RenderTexture(512, 512, 24);
        // One temple texture and two bubble textures, each 512 square with a 24-bit depth buffer.
        tc.bubbleTex = new[] { new RenderTexture(512, 512, 24), new RenderTexture(512, 512, 24) };
        tc.templeGenTex = new Material("TempleGen");
        tc.templeGenTex2 = new Material("TempleGen2");

        Pooler pooler = Obj("Pooler", Vector3.zero).AddComponent<Pooler>();
        pooler.poolSize = 20;
        pooler.templeParts = new GameObject[3];
        string[] parts = { "Column", "Block", "Arch" };
        for (int i = 0; i < 3; i++)
        {
            pooler.templeParts[i] = Shape(parts[i], Vector3.zero, gc.templeMaterial).gameObject;
            Engine.MakePrefab(pooler.templeParts[i]);
        }
    }

    static Bubble BuildBubble(string name, Material m, Vector3 mirror, bool isMirror, int number)
    {
        GameObject g = Shape(name, Vector3.zero, m).gameObject;
        // The layer is set after Shape, which builds on layer 0; the bubble layer meets only the
        // player layer.
        g.layer = BubbleLayer;
        // The bubble's shader draws it at its material's scale; its collider is half of that.
        g.transform.localScale = Vector3.one * 0.5f;
        g.AddComponent<Rigidbody>().useGravity = false;
        g.AddComponent<SphereCollider>();
        Bubble b = g.AddComponent<Bubble>();
        b.mirror = mirror;
        b.isMirror = isMirror;
        b.mirrorBubbleNum = number;
        return b;
    }

    static void BuildVideoGenerator(Television[] tvs)
    {
        VideoGenerator v = Obj("VideoGenerator", Vector3.zero).AddComponent<VideoGenerator>();
        // Word lists come from the Data folder beside the program; a missing file throws while the
        // level builds.
        v.nouns = Data("nouns.txt");
        v.verbs = Data("verbs.txt");
        v.adjectives = Data("adjectives.txt");
        v.maximumCharsMenuTape = 22;
        v.tapeMaterial = new Material("Tape");
        GameObject tape = Shape("Tape", Vector3.zero, v.tapeMaterial).gameObject;
        tape.layer = TapeLayer;
        tape.AddComponent<Rigidbody>();
        // The same collider size as the menu tape prefab in BuildMenu.
        tape.AddComponent<BoxCollider>().size = new Vector3(0.19f, 0.03f, 0.11f);
        Engine.MakePrefab(tape);
        v.tapePrefab = tape;
        v.numberOfTapes = 200;
        v.minPileDistance = 9;
        v.maxPileDistance = 20;
        v.newPileChance = 0.08f;
        v.tidyPileChance = 0.6f;
        v.messyPileSpread = 0.3f;
        v.pileTwistChance = 0.3f;
        v.pileTwistAmount = 40;
        v.verticalSeperation = 0.04f;
        v.tvDistance = 4;
        v.televisionPositions = new[] { tvs[0].transform, tvs[1].transform, tvs[2].transform };
        // The label rig sits at y -100, below the floor, with its text and camera as children; the
        // camera renders into a 128 by 128 texture.
        v.tapeLabel = Shape("LabelRig", new Vector3(0, -100, 0), new Material("Label"));
        v.tapeText = Obj("LabelText", Vector3.zero, v.tapeLabel.transform).AddComponent<TextMesh>();
        v.labelCamera = Obj("LabelCamera", Vector3.zero, v.tapeLabel.transform).AddComponent<Camera>();
        v.labelCamera.targetTexture = new RenderTexture(128, 128, 24);
    }

    static void BuildMusic()
    {
        MusicController m = Obj("MusicController", Vector3.zero).AddComponent<MusicController>();
        // All three snapshots point at this one mixer; Status prints the mixer's current snapshot
        // name.
        m.mixer = new AudioMixer { name = "Mixer" };
        m.MenuSnapshot = new AudioMixerSnapshot { name = "Menu", audioMixer = m.mixer };
        m.TVSnapshot = new AudioMixerSnapshot { name = "TV", audioMixer = m.mixer };
        m.OffSnapshot = new AudioMixerSnapshot { name = "Off", audioMixer = m.mixer };
        m.audioSources = new AudioSource[3];
        m.audioClips = new AudioClip[3];
        for (int i = 0; i < 3; i++)
        {
            m.audioSources[i] = Obj("Track" + i, Vector3.zero, m.transform).AddComponent<AudioSource>();
            // Each track's clip is 88200 samples of tone at 44100 Hz, 2 seconds long.
            m.audioClips[i] = Tone("Sample" + i, 88200);
        }
        m.numberOfNotes = 32;
        m.loopTime = 8;
        m.numOutputSamples = 256;
        m.minPitch = 0.5f;
        m.maxPitch = 1.5f;
        m.minSampleLength = 1000;
        m.maxSampleLength = 8000;
        m.minVolume = 0.3f;
        m.maxVolume = 0.8f;
        m.noteChance = 0.4f;
    }

    static void BuildMenu()
    {
        GameObject g = Obj("Menu", Vector3.zero);
        Animator animator = g.AddComponent<Animator>();
        // Each trigger plays a clip whose events go to the Menu object when it ends: StartGame
        // sends GameStarted after 1 second, while StartMenu sends nothing. A trigger name not
        // listed here plays nothing and cancels any clip already running.
        animator.triggers["StartMenu"] = Clip(1f);
        animator.triggers["StartGame"] = Clip(1f, "GameStarted");
        animator.triggers["ToggleOptionsMenu"] = Clip(0.5f, "SwitchMenus");
        animator.triggers["ShowGameMenu"] = Clip(0.5f, "ShowGameMenu");
        animator.triggers["QuitGame"] = Clip(1f, "ApplicationQuit");
        g.AddComponent<AudioSource>();
        MenuController menu = g.AddComponent<MenuController>();
        menu.click = Blank("Click", 4410);
        menu.clickVolume = 0.5f;
        menu.menuCamera = g.AddComponent<Camera>();
        menu.menuBackgroundCamera = Obj("MenuBackgroundCamera", new Vector3(0, 200, -30)).AddComponent<Camera>();

        Transform canvas = UI("Canvas", null);
        menu.mainMenuCanvasGroup = UI("MainMenu", canvas).gameObject.AddComponent<CanvasGroup>();
        menu.optionsMenuCanvasGroup = UI("OptionsMenu", canvas).gameObject.AddComponent<CanvasGroup>();
        // The options menu starts invisible, blocking no raycasts and not interactable, so
        // Host.Control refuses the options controls until the group becomes interactable.
        menu.optionsMenuCanvasGroup.alpha = 0;
        menu.optionsMenuCanvasGroup.blocksRaycasts = false;
        menu.optionsMenuCanvasGroup.interactable = false;
        menu.blankerCanvasGroup = UI("Blanker", canvas).gameObject.AddComponent<CanvasGroup>();
        // The start button is a UI child of the main menu and holds the START label.
        menu.startText = Label("StartText", UI("StartButton", menu.mainMenuCanvasGroup.transform), "1. START");
        Transform options = menu.optionsMenuCanvasGroup.transform;
        // The option labels start empty.
        menu.qualityText = Label("QualityText", options, "");
        menu.FOVText = Label("FOVText", options, "");
        menu.sensitivityText = Label("SensitivityText", options, "");
        menu.invertText = Label("InvertText", options, "");
        menu.volumeText = Label("VolumeText", options, "");
        menu.fullscreenText = Label("FullscreenText", options, "");
        menu.volumeSlider = UI("VolumeSlider", options).gameObject.AddComponent<Slider>();
        menu.defaultFOV = 70;
        menu.minFOV = 50;
        menu.maxFOV = 110;
        menu.defaultSensitivity = 5;
        menu.minSensitivity = 0.5f;
        menu.maxSensitivity = 5;

        // The menu background sits at y 200, high above the game floor, near the background
        // camera.
        MenuBackgroundController background = Obj("MenuBackground", new Vector3(0, 200, 0)).AddComponent<MenuBackgroundController>();
        // The menu tape prefab is on MenuTapeLayer, the one layer that meets the menu volume.
        background.tapePrefab = MenuTapeObject("MenuTape", MenuTapeLayer);
        Rigidbody fall = background.tapePrefab.AddComponent<Rigidbody>();
        fall.useGravity = false;
        background.tapePrefab.AddComponent<BoxCollider>().size = new Vector3(0.19f, 0.03f, 0.11f);
        Engine.MakePrefab(background.tapePrefab);
        background.numberOfTapes = 30;
        background.generatePosition = new Vector3(0, 10, 0);
        background.removePos = new Vector3(0, -10, 0);
        background.regenDistance = 3;
        background.minSpeed = 2;
        background.maxSpeed = 5;
        // The volume reaches past both ends by the tapes' widest spread, so every tape falls out of it.
        BoxCollider volume = Box("MenuVolume", new Vector3(0, 200, 0), new Vector3(30, 32, 30), MenuVolumeLayer);
        // As a trigger on MenuVolumeLayer, it detects only tapes on MenuTapeLayer.
        volume.isTrigger = true;
    }

    static void BuildApparition()
    {
        GameObject g = Shape("Apparition", Vector3.zero, new Material("Apparition")).gameObject;
        // On the trigger layer, so the sphere of radius 4 detects only the player.
        g.layer = TriggerLayer;
        SphereCollider trigger = g.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 4;
        g.AddComponent<AudioSource>();
        Apparition a = g.AddComponent<Apparition>();
        // The same material instance that Shape put on the apparition's renderer.
        a.apparitionMaterial = g.GetComponent<Renderer>().sharedMaterial;
        a.figureMaterial = new Material("Figure");
        a.figureRenderer = Shape("Figure", Vector3.zero, a.figureMaterial, g.transform);
        a.figure = a.figureRenderer.gameObject;
        // Three voice clips of 11025 samples each, a quarter second at 44100 Hz.
        a.voiceClips = new[] { Blank("Voice0", 11025), Blank("Voice1", 11025), Blank("Voice2", 11025) };
        a.talkAsset = Data("talk.txt");
        a.startFadeInDistance = 30;
        a.endFadeInDistance = 6;
        a.minScale = 0.1f;
        a.maxScale = 1;
        a.figureStartFade = 8;
        a.figureEndFade = 4;
        a.minRepelForce = 200;
        a.maxRepelForce = 20;
        a.minRepelDistance = 1;
        a.maxRepelDistance = 4;
        a.maxFaceAngle = 45;
        a.faceFadeTime = 0.5f;
        a.subsCamera = Obj("SubtitleCamera", Vector3.zero).AddComponent<Camera>();
        // The subtitle text sits on its own root canvas; Status quotes it while the Apparition is
        // enabled.
        a.subText = Label("Subtitle", UI("SubtitleCanvas", null), "");
        a.minPhraseSectionLength = 3;
        a.maxPhraseSectionLength = 7;
        a.minPhraseSections = 2;
        a.maxPhraseSections = 4;
        a.maxSectionLength = 32;
        a.timePerChar = 0.05f;
    }

    /// <summary>A tape with a label and a title, as the menu's falling tapes and the held copy are.</summary>
    static GameObject MenuTapeObject(string name, int layer)
    {
        // No collider or body here: BuildMenu adds both to its prefab, and the replacement tape
        // gets neither.
        GameObject g = Obj(name, Vector3.zero, null, layer);
        MenuTape t = g.AddComponent<MenuTape>();
        t.label = Shape(name + "Label", Vector3.zero, new Material("Label"), g.transform);
        t.tapeText = Obj(name + "Title", Vector3.zero, g.transform).AddComponent<TextMesh>();
        return g;
    }

    static GameObject Obj(string name, Vector3 localPosition, Transform parent = null, int layer = 0)
    {
        GameObject g = new GameObject(name) { layer = layer };
        // The parent is set before localPosition, so the position is relative to the parent, or in
        // world space when parent is null.
        g.transform.parent = parent;
        g.transform.localPosition = localPosition;
        return g;
    }

    static Transform UI(string name, Transform parent)
    {
        GameObject g = new GameObject(name);
        g.AddComponent<RectTransform>();
        g.transform.parent = parent;
        return g.transform;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text t = UI(name, parent).gameObject.AddComponent<Text>();
        t.text = text;
        return t;
    }

    static BoxCollider Box(string name, Vector3 position, Vector3 size, int layer)
    {
        // A collider only, with no mesh or renderer.
        BoxCollider box = Obj(name, position, null, layer).AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    /// <summary>An object with a box mesh whose vertices carry colours, and a renderer.</summary>
    static MeshRenderer Shape(string name, Vector3 localPosition, Material material, Transform parent = null)
    {
        GameObject g = Obj(name, localPosition, parent);
        // The bounds match the unit cube; no triangles are set.
        Mesh mesh = new Mesh { name = name, bounds = new Bounds(Vector3.zero, Vector3.one) };
        List<Vector3> corners = new List<Vector3>();
        // Bits 0, 1 and 2 of i pick the x, y and z sign, giving the eight corners of a unit cube
        // centred on the origin: i = 5, binary 101, gives (0.5, -0.5, 0.5).
        for (int i = 0; i < 8; i++) corners.Add(new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2 & 1) - 0.5f));
        mesh.vertices = corners.ToArray();
        mesh.colors = new Color[8];
        // Every vertex colour is opaque white.
        for (int i = 0; i < 8; i++) mesh.colors[i] = new Color(1, 1, 1, 1);
        g.AddComponent<MeshFilter>().sharedMesh = mesh;
        MeshRenderer r = g.AddComponent<MeshRenderer>();
        r.sharedMaterial = material;
        return r;
    }

    static AnimationClip Clip(float length, params string[] events)
    {
        // The clip holds only a length and the messages sent when it ends.
        return new AnimationClip { length = length, events = events };
    }

    static AudioClip Blank(string name, int samples)
    {
        // Mono, 44100 Hz, not streamed; the samples start at zero.
        return AudioClip.Create(name, samples, 1, 44100, false);
    }

    /// <summary>A plain sine tone, so that a playing track has a loudness.</summary>
    static AudioClip Tone(string name, int samples)
    {
        AudioClip clip = Blank(name, samples);
        float[] tone = new float[samples];
        // A 440 Hz sine: sample i is sin(2π·440·i/44100), so one cycle takes about 100 samples and
        // i = 25 lands near the peak of 1.
        for (int i = 0; i < samples; i++) tone[i] = Mathf.Sin(2 * Mathf.PI * 440 * i / clip.frequency);
        clip.SetData(tone, 0);
        return clip;
    }

    static TextAsset Data(string file)
    {
        // Reads from the Data folder under the program's base directory; the asset takes the file
        // name as its name.
        return new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", file))) { name = file };
    }
}
