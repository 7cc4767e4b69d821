/*
 * Runs a scene in which each of three TV slots, indexed 0 to 2, builds an alternate world layer
 * (ground and sky, floating bubbles, or a pillared temple) behind a sphere that grows and later
 * shrinks away. Turning a slot on seeds the random generator and runs a generation coroutine over
 * a few frames. Update then grows the slot's sphere and, once it is nearly full, sets shared
 * material values and records the slot's bit in mainMaskValue. Turning a slot off reverts the
 * materials at once, lets Update shrink the sphere, and then runs a teardown coroutine that clears
 * the content and tells the television the eject is done. The slot-indexed arrays, the shared
 * count and currentPosition fields, and the material assets are state that all these paths share.
 */
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections;
using System.Collections.Generic;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; other scripts reach the controller through it, so only one instance should
    /// exist per scene.
    /// </summary>
    public static GameController instance;
    /// <summary>
    /// Copied into Random.seed by TurnOnSphere, so the same value gives the generation coroutine
    /// the same sequence of random draws.
    /// </summary>
    public int currentTapeSeed;

    AudioSource myAudioSource;

    int spheresActive;

    Vector3 playerPosition;

    /// <summary>
    /// Loop counter shared by Start, Update and GeneratePillar. Each loop resets it to zero first,
    /// and all of them run on the main thread, so no loop is interrupted by another.
    /// </summary>
    int count;

    [Header("Sphere Generation")]
    public float growSpeedMin;
    public float growSpeedMax;
    public float shrinkSpeedMin;
    public float shrinkSpeedMax;

    /// <summary>
    /// These arrays, like televisions, TVRenderers and AltTVRenderers, are indexed by slot: 0
    /// ground, 1 bubbles, 2 temple, matching the switches in StartGen, CompleteGen, StartDeGen and
    /// CompleteDeGen.
    /// </summary>
    public GameObject[] sphere = new GameObject[3];
    /// <summary>
    /// Scale each sphere moves toward in Update: 1 while its world is being shown, 0 while it is
    /// being removed.
    /// </summary>
    public float[] sphereTarget = new float[3];
    public float[] sphereScale = new float[3];
    public Television[] televisions = new Television[3];

    /// <summary>
    /// One bit per slot. mainMaskValue gains a slot's bit when its sphere finishes growing, so 14
    /// (2 + 4 + 8) means all three worlds are complete. Materials also receive a bit plus 128, for
    /// example 4 + 128 = 132 for the bubble slot.
    /// </summary>
    int[] maskValues = { 2, 4, 8 };

    public int mainMaskValue;

    /// <summary>
    /// True while a slot's sphere is growing or shrinking in Update; TurnOffSphere reads it to tell
    /// whether the slot's bit was ever added.
    /// </summary>
    public bool[] sphereTransitioning = new bool[3];

    Vector4 materialVector4;

    [Header("Alt Sky")]
    public Renderer skyRenderer;
    public Material altSkyMaterial;

    [Header("Alt Ground")]
    public Renderer altSkyRenderer;
    public Material altGroundMaterial;
    public Renderer altGroundRenderer;

    public Renderer[] TVRenderers;
    public Renderer[] AltTVRenderers;
    public Material[] AlterTVMaterials;

    [Header("Bubble Generation")]
    public Bubble centreBubble;
    public Bubble[] mirrorBubbles;
    public Bubble[] TVBubbles;

    Vector3 currentPosition;
    float TVBubbleDistance;
    float bubbleSize;

    public float minCentreBubbleSize;
    public float maxCentreBubbleSize;

    public float minTVBubbleSize;
    public float maxTVBubbleSize;

    public float minMirrorBubbleSize;
    public float maxMirrorBubbleSize;

    public Material bubbleMirrorMaterial;
    public Material bubbleCentreMaterial;
    public Material bubbleTVMaterial;

    [Header("Temple Generation")]
    public Material templeMaterial;

    /// <summary>
    /// Parallel queues: each pooled part is enqueued together with its part index, so
    /// DeGenerateTemple can return every object to the pool under the index it was taken from.
    /// </summary>
    Queue<GameObject> templeParts = new Queue<GameObject>();
    Queue<int> templePartsNum = new Queue<int>();


    GameObject currentPart;

    int numberOfTempleParts;
    int currentPartNum;

    public int minNumPillars;
    public int maxNumPillars;
    public int numPillars;

    public float minPillarDistance;
    public float maxPillarDistance;
    float pillarDistance;
    float unevenDistanceChance;

    public float minPillarScale;
    public float maxPillarScale;
    float pillarScale;

    public float minPillarSpacing;
    public float maxPillarSpacing;
    float pillarSpacing;
    float unevenSpacingChance;

    public int minPillarPieces;
    public int maxPillarPieces;
    int pillarPieces;

    public float minTempleDistance;
    public float maxTempleDistance;
    float templeDistance;

    public int minTempleWings;
    public int maxTempleWings;
    int templeWings;

    public float minTempleWingDistance;
    public float maxTempleWingDistance;
    float templeWingDistance;

    void Awake()
    {
        instance = this;

        myAudioSource = GetComponent<AudioSource>();
    }

    void Start()
    {
        // Cached once; GeneratePillar picks part indices from 0 to this count minus one.
        numberOfTempleParts = Pooler.instance.templeParts.Length;

        Shader.WarmupAllShaders();

        MusicController.instance.FadeSoundOut(0);

        count = 0;
        // Gives each alternate TV material its slot bit as _Mask and the bit plus 128 as
        // _WriteValue. TurnOffSphere restores these same values, and Update sets them to 0 and 128
        // when a slot finishes growing.
        while(count < 3)
        {
            AlterTVMaterials[count].SetInt("_Mask", maskValues[count]);
            AlterTVMaterials[count].SetInt("_WriteValue", maskValues[count] + 128);
            count++;
        }

        // All bubbles start hidden; PlaceBubbles shows them only while slot 1 is generated.
        centreBubble.TurnOff();

        foreach(Bubble b in TVBubbles)
        {
            b.TurnOff();
        }
        foreach(Bubble b in mirrorBubbles)
        {
            b.TurnOff();
        }

        // The alternate sky and ground start hidden and carry slot 0's bit. GenerateGround enables
        // their renderers, and CompleteGen clears their masks.
        altSkyMaterial.SetInt("_Mask", maskValues[0]);
        altSkyRenderer.enabled = false;
        skyRenderer.enabled = true;

        altGroundMaterial.SetInt("_Mask", maskValues[0]);
        altGroundMaterial.SetInt("_ReadMask", maskValues[0] + 128);
        altGroundRenderer.enabled = false;

        // Grows the shared mesh's bounds by 10 units on each axis around the same centre. Unity
        // culls renderers by these bounds, so the larger box keeps the ground drawn in more camera
        // views. The change applies to every renderer that shares this mesh.
        altGroundRenderer.gameObject.GetComponent<MeshFilter>().sharedMesh.bounds = new Bounds(altGroundRenderer.gameObject.GetComponent<MeshFilter>().sharedMesh.bounds.center, altGroundRenderer.gameObject.GetComponent<MeshFilter>().sharedMesh.bounds.size + new Vector3(10, 10, 10));

        // Update stays off until a sphere starts moving; GenComplete and TurnOffSphere switch it
        // back on.
        enabled = false;

        StartCoroutine(StartSequence());
    }

    IEnumerator StartSequence()
    {
        Player.instance.Initialize();
        VideoGenerator.instance.FillArrays();
        VideoGenerator.instance.PlaceVideos();
        // WaitForSeconds counts scaled time, so at twenty times speed the two game seconds pass in
        // about a tenth of a real second. The scale must be back to 1 before the menu starts.
        Time.timeScale = 20;
        yield return new WaitForSeconds(2.0f);
        Time.timeScale = 1;
        MusicController.instance.MenuSoundOn(2.0f);
        MenuBackgroundController.instance.SetupBackground();
        MenuController.instance.LoadSettings();
        Player.instance.Pause();
        MenuController.instance.StartMenu();
    }

    public void TurnOnSphere(int sphereNum)
    {
        MusicController.instance.TVSoundOn(0.25f);

        // Reseeding before every generation means one tape seed, with the same inspector ranges,
        // always produces the same world.
        Random.seed = currentTapeSeed;

        // Checked before this slot's bit is added. With the other two slots complete, for example
        // 2 + 8 = 10, adding the bubble bit 4 gives 14, so the apparition appears as the last
        // world starts generating.
        if (mainMaskValue + maskValues[sphereNum] == 14)
        {
            Apparition.instance.TurnOn();
        }

        StartGen(sphereNum);
    }

    public void TurnOffSphere(int sphereNum)
    {
        // StartDeGen reverts the slot's material values and stops its track right away, before the
        // sphere has shrunk.
        StartDeGen(sphereNum);
        TVRenderers[sphereNum].enabled = true;

        // Tested before the bit is removed, so the apparition turns off as soon as any slot leaves
        // the full set of 14.
        if (mainMaskValue == 14)
        {
            Apparition.instance.TurnOff();
        }

        // A slot that is still transitioning never reached the 0.95 point in Update, so its bit
        // was never added and must not be subtracted. For example, ejecting slot 2 mid-growth with
        // the mask at 6 leaves the mask at 6.
        if (!sphereTransitioning[sphereNum])
        {
            mainMaskValue -= maskValues[sphereNum];
        }

        // The TV sound turns off once no slot's bit remains.
        if (mainMaskValue == 0)
        {
            MusicController.instance.TVSoundOff(0.25f);
        }

        AlterTVMaterials[sphereNum].SetInt("_Mask", maskValues[sphereNum]);
        AlterTVMaterials[sphereNum].SetInt("_WriteValue", maskValues[sphereNum] + 128);

        sphereTransitioning[sphereNum] = true;
        sphere[sphereNum].SetActive(true);
        televisions[sphereNum].DoEject();
        sphereTarget[sphereNum] = 0;

        // Shrinking starts from at most a quarter size: a finished sphere at 1 jumps to 0.25 and
        // shrinks from there, while a smaller sphere keeps its current scale.
        if (sphereScale[sphereNum] > 0.25f)
        {
            sphereScale[sphereNum] = 0.25f;
        }

        if (!enabled)
        {
            enabled = true;
        }
    }

    void Update()
    {
        // Each frame moves every transitioning sphere toward its target. The step is the min and
        // max speed lerped by the current scale, with the scale clamped to 0 to 1, and it is
        // applied per frame rather than per second.
        spheresActive = 0;
        count = 0;
        while (count < 3)
        {
            if (sphereTransitioning[count])
            {
                if (sphereScale[count] > sphereTarget[count])
                {
                    // Example: shrink speeds of 0.01 and 0.05 at scale 0.25 give a first step of
                    // 0.02, and the step keeps shrinking as the scale falls.
                    sphereScale[count] = Mathf.MoveTowards(sphereScale[count], sphereTarget[count], Mathf.Lerp(shrinkSpeedMin, shrinkSpeedMax, sphereScale[count]));
                    sphere[count].transform.localScale = Vector3.one * sphereScale[count];

                    // MoveTowards may stop just short of zero, so a small threshold ends the
                    // shrink, and the snap to zero keeps it from ending twice.
                    if (sphereScale[count] < 0.001f)
                    {
                        CompleteDeGen(count);
                        sphereScale[count] = 0;
                    }
                }
                else if (sphereScale[count] < sphereTarget[count])
                {
                    sphereScale[count] = Mathf.MoveTowards(sphereScale[count], sphereTarget[count], Mathf.Lerp(growSpeedMin, growSpeedMax, sphereScale[count]));
                    sphere[count].transform.localScale = Vector3.one * sphereScale[count];
                    // Growth ends past 0.95 and snaps to 1. The sphere is hidden, the plain TV
                    // renderer is turned off, and the alternate TV material is cleared to 0 and
                    // 128. Only then is the slot's bit added to mainMaskValue.
                    if (sphereScale[count] > 0.95f)
                    {
                        CompleteGen(count);
                        sphereScale[count] = 1;
                        sphereTarget[count] = 1;
                        sphere[count].SetActive(false);
                        sphereTransitioning[count] = false;
                        TVRenderers[count].enabled = false;
                        AlterTVMaterials[count].SetInt("_Mask", 0);
                        AlterTVMaterials[count].SetInt("_WriteValue", 128);
                        mainMaskValue += maskValues[count];
                    }
                }
            }
            if (sphereScale[count] > 0)
            {
                spheresActive++;
            }
            count++;
        }
    }

    void StartGen(int genType)
    {
        // Picks the generation coroutine by slot index; an index outside 0 to 2 starts nothing.
        switch (genType)
        {
            // Ground Generator
            case 0:
                StartCoroutine(GenerateGround(genType));
                break;

            // Bubble Generator
            case 1:
                StartCoroutine(GenerateBubbles(genType));
                break;

            // Temple Generator
            case 2:
                StartCoroutine(GenerateTemple(genType));
                break;
        }
    }

    /// <summary>
    /// Called from Update when a sphere reaches full size; sets the shared materials to their
    /// finished values. Ground and sky get mask 0 and read mask 128. Bubbles get read mask 128 and
    /// reference 0. The temple gets reference 0 and keeps read mask 136.
    /// </summary>
    void CompleteGen(int genType)
    {
        switch (genType)
        {
            // Ground Generator
            case 0:
                altGroundMaterial.SetInt("_Mask", 0);
                altGroundMaterial.SetInt("_ReadMask", 128);
                altSkyMaterial.SetInt("_Mask", 0);
                skyRenderer.enabled = false;
                break;

            // Bubble Generator
            case 1:
                bubbleCentreMaterial.SetInt("_ReadMask", 128);
                bubbleTVMaterial.SetInt("_ReadMask", 128);
                bubbleMirrorMaterial.SetInt("_ReadMask", 128);
                bubbleCentreMaterial.SetInt("_RefValue", 0);
                bubbleTVMaterial.SetInt("_RefValue", 0);
                bubbleMirrorMaterial.SetInt("_RefValue", 0);
                break;

            // Temple Generator
            case 2:
                templeMaterial.SetInt("_RefValue", 0);
                templeMaterial.SetInt("_ReadMask", 136);
                break;
        }
    }

    /// <summary>
    /// Called from TurnOffSphere. Restores the values the generation coroutines set during growth
    /// (the slot bit, or the bit plus 128), so the content reverts while the sphere is still
    /// shrinking, and stops that slot's music track.
    /// </summary>
    void StartDeGen(int genType)
    {
        switch (genType)
        {
            // Ground Generator
            case 0:
                MusicController.instance.StopTrack(0);
                altGroundMaterial.SetInt("_Mask", maskValues[genType]);
                altGroundMaterial.SetInt("_ReadMask", maskValues[genType] + 128);
                altSkyMaterial.SetInt("_Mask", maskValues[genType]);
                skyRenderer.enabled = true;
                break;

            // Bubble Generator
            case 1:
                MusicController.instance.StopTrack(1);
                bubbleCentreMaterial.SetInt("_ReadMask", 132);
                bubbleTVMaterial.SetInt("_ReadMask", 132);
                bubbleMirrorMaterial.SetInt("_ReadMask", 132);
                bubbleCentreMaterial.SetInt("_RefValue", 4);
                bubbleTVMaterial.SetInt("_RefValue", 4);
                bubbleMirrorMaterial.SetInt("_RefValue", 4);
                break;

            // Temple Generator
            case 2:
                MusicController.instance.StopTrack(2);
                templeMaterial.SetInt("_RefValue", 8);
                templeMaterial.SetInt("_ReadMask", 136);
                break;
        }
    }

    /// <summary>
    /// Called from Update once the shrink is done. Each teardown coroutine ends in DeGenComplete,
    /// which resets the slot and notifies the television.
    /// </summary>
    void CompleteDeGen(int genType)
    {
        switch (genType)
        {
            // Ground Generator
            case 0:
                StartCoroutine(DeGenerateGround(genType));
                break;

            // Bubble Generator
            case 1:
                StartCoroutine(DeGenerateBubbles(genType));
                break;

            // Temple Generator
            case 2:
                StartCoroutine(DeGenerateTemple(genType));
                break;
        }
    }

    /// <summary>
    /// Materials are generated before the renderers appear. The one-frame yield spreads out the
    /// work before the track starts and GenComplete hands the sphere to Update.
    /// </summary>
    IEnumerator GenerateGround(int sNum)
    {
        MaterialController.instance.GenerateGroundMaterials();
        altGroundRenderer.enabled = true;
        altSkyRenderer.enabled = true;
        yield return null;
        MusicController.instance.StartTrack(0);
        GenComplete(sNum);
    }

    IEnumerator DeGenerateGround(int sNum)
    {
        // Hides the alternate layers, then waits a frame before resetting the slot.
        altGroundRenderer.enabled = false;
        altSkyRenderer.enabled = false;
        yield return null;
        DeGenComplete(sNum);
    }

    /// <summary>
    /// Builds one pillar as a vertical stack of mirrored pairs at z = +pillarDistance and z =
    /// -pillarDistance. It uses between minPillarPieces and maxPillarPieces minus one pieces,
    /// because the int overload of Random.Range excludes its upper bound and returns the min when
    /// both bounds are equal. It keeps pos.x and leaves currentPosition at the top of the stack;
    /// GenerateTemple relies on the x value only.
    /// </summary>
    void GeneratePillar(Vector3 pos)
    {
        // Select how many pieces in this pillar
        pillarPieces = Random.Range(minPillarPieces, maxPillarPieces);

        // Set initial Position to position choosen at start
        currentPosition = pos;

        // Set initial y level to somewhere between -2 and 2
        currentPosition.y = Random.Range(-2f, 2f);

        // Each level draws a new part index and a new scale, and the two mirrored parts of that
        // level share both.
        count = 0;
        while (count < pillarPieces)
        {
            // Pick a shape of the pillar part
            currentPartNum = Random.Range(0, numberOfTempleParts);

            // Choose pillar scale, so all pieces are the same scale
            pillarScale = Random.Range(minPillarScale, maxPillarScale);

            // Create first side of pilllar

            // Get specific part of pillar
            currentPart = Pooler.instance.GetPart(currentPartNum);
            templeParts.Enqueue(currentPart);
            templePartsNum.Enqueue(currentPartNum);

            // Set part pzosition to initial position, with distance between pillars decided
            currentPosition.z = pillarDistance;
            currentPart.transform.position = currentPosition;

            // Set pillar part scale
            currentPart.transform.localScale = Vector3.one * pillarScale;

            // Create the second side of pillar (Same process as above, but at a mirror point of centre)

            currentPart = Pooler.instance.GetPart(currentPartNum);
            templeParts.Enqueue(currentPart);
            templePartsNum.Enqueue(currentPartNum);
            currentPosition.z = -pillarDistance;
            currentPart.transform.position = currentPosition;
            currentPart.transform.localScale = Vector3.one * pillarScale;
            // The next level rises by a random amount up to this level's scale; for example, scale
            // 1.5 puts it 0 to 1.5 units higher.
            currentPosition.y += Random.Range(0, pillarScale);
            count++;
        }
    }

    /// <summary>
    /// Lays out the temple along x: a pillar at the origin, a narrow pillar (halves 0.5 to 1 apart)
    /// at a random negative x, a row stepping toward +x from that point, a row stepping toward -x
    /// from the origin, and wing pillars at random +x offsets. Every draw follows the seed set in
    /// TurnOnSphere, and the yields split the work across frames.
    /// </summary>
    IEnumerator GenerateTemple(int sNum)
    {
        // These are the same values StartDeGen sets for slot 2; CompleteGen changes the reference
        // to 0 once the sphere is full.
        templeMaterial.SetInt("_RefValue", 8);
        templeMaterial.SetInt("_ReadMask", 136);

        MaterialController.instance.GenerateTempleMaterials();
        yield return null;

        // Generate Pillars

        // Set Pillar Start Positon
        currentPosition = Vector3.zero;

        // Set Circle Distance
        pillarDistance = Random.Range(minPillarDistance, maxPillarDistance);

        // Generate first pillar here
        GeneratePillar(currentPosition);

        // Reset Positon
        currentPosition = Vector3.zero;
        currentPosition.x -= Random.Range(minPillarDistance, maxPillarDistance);

        pillarDistance = Random.Range(0.5f, 1f);
        // GeneratePillar leaves x untouched, so the first row continues from this negative x. For
        // example, an offset of 4 and a spacing of 2 place the next pillars at -2, 0, 2 and so on.
        GeneratePillar(currentPosition);

        pillarSpacing = Random.Range(minPillarSpacing, maxPillarSpacing);

        numPillars = Random.Range(minNumPillars, maxNumPillars);
        while (numPillars > 0)
        {
            pillarDistance = Random.Range(minPillarDistance, maxPillarDistance);
            currentPosition.x += pillarSpacing;

            GeneratePillar(currentPosition);

            numPillars--;
        }
        yield return null;

        // Generate to other side
        // Reset Positon
        currentPosition = Vector3.zero;

        pillarSpacing = Random.Range(minPillarSpacing, maxPillarSpacing);
        numPillars = Random.Range(minNumPillars, maxNumPillars);
        while (numPillars > 0)
        {
            pillarDistance = Random.Range(minPillarDistance, maxPillarDistance);
            currentPosition.x -= pillarSpacing;

            GeneratePillar(currentPosition);

            numPillars--;
        }
        yield return null;

        // Start generating wings
        templeWings = Random.Range(minTempleWings, maxTempleWings);
        // Each wing resets to the origin and picks its own x, so wings do not build on each
        // other's positions.
        while (templeWings > 0)
        {
            // Reset position
            currentPosition = Vector3.zero;
            currentPosition.x += Random.Range(minTempleDistance, maxTempleDistance);
            // Set Pillar distance from centre
            pillarDistance = Random.Range(minTempleWingDistance, maxTempleWingDistance);

            // Generate wing here!
            GeneratePillar(currentPosition);
            templeWings--;
        }
        yield return null;

        MusicController.instance.StartTrack(2);
        GenComplete(sNum);
    }

    IEnumerator DeGenerateTemple(int sNum)
    {
        // Remove pillars and parts
        while(templeParts.Count > 0)
        {
            // Dequeuing both queues together keeps each part matched with its pool index; when the
            // queue is empty, the loop is skipped.
            Pooler.instance.ReturnPart(templeParts.Dequeue(), templePartsNum.Dequeue());
        }
        yield return null;
        DeGenComplete(sNum);
    }

    IEnumerator GenerateBubbles(int sNum)
    {
        // Renders the bubble texture and generates the materials a frame apart before placing
        // bubbles, because PlaceBubbles reads each material's _Scale.
        TextureCam.instance.RenderBubbleTexture(false);
        yield return null;
        MaterialController.instance.GenerateBubbleMaterials();
        yield return null;

        // These are the values StartDeGen restores; CompleteGen later changes them to 128 and 0.
        bubbleCentreMaterial.SetInt("_ReadMask", 132);
        bubbleTVMaterial.SetInt("_ReadMask", 132);
        bubbleMirrorMaterial.SetInt("_ReadMask", 132);

        bubbleCentreMaterial.SetInt("_RefValue", 4);
        bubbleTVMaterial.SetInt("_RefValue", 4);
        bubbleMirrorMaterial.SetInt("_RefValue", 4);

        PlaceBubbles();
        yield return null;
        MusicController.instance.StartTrack(1);
        GenComplete(sNum);
    }

    IEnumerator DeGenerateBubbles(int sNum)
    {
        PutAwayBubbles();
        yield return null;
        DeGenComplete(sNum);
    }

    /// <summary>
    /// Shared end of all three generation coroutines. Marks the slot as moving toward 1, shows its
    /// alternate TV renderer, and re-enables Update so growth begins on the next frame.
    /// </summary>
    void GenComplete(int i)
    {
        sphereTransitioning[i] = true;
        sphere[i].SetActive(true);
        sphereTarget[i] = 1;
        AltTVRenderers[i].enabled = true;

        if (!enabled)
        {
            enabled = true;
        }
    }

    /// <summary>
    /// Shared end of the teardown coroutines. Zeroes and hides the sphere and clears transitioning,
    /// returning the slot to its idle state before EjectDone notifies the television.
    /// </summary>
    void DeGenComplete(int i)
    {
        sphereScale[i] = 0;
        sphereTarget[i] = 0;
        sphere[i].transform.localScale = Vector3.zero;
        sphereTransitioning[i] = false;
        sphere[i].SetActive(false);
        AltTVRenderers[i].enabled = false;

        televisions[i].EjectDone();
    }

    void PlaceBubbles()
    {
        bubbleSize = bubbleCentreMaterial.GetFloat("_Scale");

        // The centre bubble goes above or below with equal odds. With a _Scale of 2, above gives a
        // height from 2 to 3 and below a height from -1 to -2.
        if (Random.value < 0.5f)
        {
            currentPosition = Vector3.up * (Random.Range(1 + bubbleSize * 0.5f, 1 + bubbleSize));
        }
        else
        {
            currentPosition = Vector3.up * (Random.Range(-bubbleSize * 0.5f, -bubbleSize));
        }

        centreBubble.TurnOn(currentPosition, bubbleSize);

        TVBubbleDistance = Random.Range(10f, 15f);
        // The three TV bubbles all receive the same point (d, y, d), with d from 10 to 15 and y
        // from -3 to 3, and the same size.
        currentPosition = Vector3.one * TVBubbleDistance;
        currentPosition.y = Random.Range(-3f, 3f);


        bubbleSize = bubbleTVMaterial.GetFloat("_Scale");

        TVBubbles[0].TurnOn(currentPosition, bubbleSize);
        TVBubbles[1].TurnOn(currentPosition, bubbleSize);
        TVBubbles[2].TurnOn(currentPosition, bubbleSize);

        // The four mirror bubbles likewise share one point, with x and z from 0 to 10 and y from
        // -5 to 5.
        currentPosition.x = Random.Range(0f, 10f);
        currentPosition.y = Random.Range(-5f, 5f);
        currentPosition.z = Random.Range(0f, 10f);


        bubbleSize = bubbleMirrorMaterial.GetFloat("_Scale");

        mirrorBubbles[0].TurnOn(currentPosition, bubbleSize);
        mirrorBubbles[1].TurnOn(currentPosition, bubbleSize);
        mirrorBubbles[2].TurnOn(currentPosition, bubbleSize);
        mirrorBubbles[3].TurnOn(currentPosition, bubbleSize);
    }


    void PutAwayBubbles()
    {
        centreBubble.TurnOff();
        TVBubbles[0].TurnOff();
        TVBubbles[1].TurnOff();
        TVBubbles[2].TurnOff();
        mirrorBubbles[0].TurnOff();
        mirrorBubbles[1].TurnOff();
        mirrorBubbles[2].TurnOff();
        mirrorBubbles[3].TurnOff();
    }

    public void PlayTapeSound()
    {
        myAudioSource.Play();
    }

    /// <summary>
    /// Passes a push from mirror bubble b on to the other three; a value of b outside 0 to 3 pushes
    /// none.
    /// </summary>
    public void BubblePush(int b, Vector3 v)
    {
        switch(b)
        {
            case 0:
                mirrorBubbles[1].Push(v);
                mirrorBubbles[2].Push(v);
                mirrorBubbles[3].Push(v);
                break;
            case 1:
                mirrorBubbles[0].Push(v);
                mirrorBubbles[2].Push(v);
                mirrorBubbles[3].Push(v);
                break;
            case 2:
                mirrorBubbles[1].Push(v);
                mirrorBubbles[0].Push(v);
                mirrorBubbles[3].Push(v);
                break;
            case 3:
                mirrorBubbles[1].Push(v);
                mirrorBubbles[2].Push(v);
                mirrorBubbles[0].Push(v);
                break;
        }
    }
}
