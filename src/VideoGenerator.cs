/*
 * Builds label atlases for tapes and scatters tape instances in piles. PlaceVideos renders 640
 * labels, each titled and coloured from its own seed, into ten 1024×1024 atlases of 8×8 cells,
 * then instantiates tapes with an atlas material, a vertex colour that picks the cell, and the
 * seed as name. GetTitle rebuilds a title from a seed alone, so a tape's title can be recovered
 * from its name. FillArrays must run before any title is made, and NewPilePos keeps piles away
 * from three TV positions.
 */
using UnityEngine;

public class VideoGenerator : MonoBehaviour {

	public static VideoGenerator instance;

	public TextAsset nouns;
	public TextAsset verbs;
	public TextAsset adjectives;

	public static string[] nounArray;
	public static string[] verbArray;
	public static string[] adjectiveArray;

	public static string currentTitle;
	public int maximumCharsMenuTape;
	/// <summary>
	/// Static copy of the inspector value so the static GetTitle can read it.
	/// </summary>
	public static int maxCharsMenuTape;

	public GameObject tapePrefab;

	public int numberOfTapes;
	public Vector3 tapeOrigin;

	public float minPileDistance;
	public float maxPileDistance;

	public float newPileChance;
	public float tidyPileChance;

	float pileSpread;
	public float messyPileSpread;

	public float pileTwistChance;
	public float pileTwistAmount;

	public float verticalSeperation;

	public float tvDistance;
	public Transform[] televisionPositions;

	Vector3 currentPilePos;
	Vector3 currentTapePos;
	Vector3 currentRotation;

	GameObject currentPrefab;

	int count;
	int pileCount;
	int x;
	int y;

	Material[] tapeMaterials = new Material[10];
	Texture2D[] tapeTextures = new Texture2D[10];

	float pileOrientation;

	public MeshRenderer tapeLabel;
	public TextMesh tapeText;
	public Material tapeMaterial;

	public Camera labelCamera;

	RenderTexture labelRenderTex;

	/// <summary>
	/// One seed per atlas cell: 10 atlases × 64 cells.
	/// </summary>
	int[] seeds = new int[640];
	int si;

	void Awake()
	{
		instance = this;
		maxCharsMenuTape = maximumCharsMenuTape;
	}

	// Use this for initialization
	void Start()
	{
		enabled = false;
	}

	public void FillArrays()
	{
		// One entry per line; a trailing newline adds an empty last entry.
		nounArray = nouns.text.Split('\n');
		verbArray = verbs.text.Split('\n');
		adjectiveArray = adjectives.text.Split('\n');
	}

	public void PlaceVideos()
	{
		labelRenderTex = labelCamera.targetTexture;

		int thisSeed = 0;
		si = 0;
		for (count = 0; count < 10; count++)
		{
			tapeMaterials[count] = new Material(tapeMaterial);

			tapeMaterials[count].SetColor("_Color2", ColorHelper.RandomBrightColor());
			tapeMaterials[count].SetColor("_Color3", ColorHelper.RandomBrightColor());
			tapeMaterials[count].SetColor("_Color4", ColorHelper.RandomBrightColor());

			tapeTextures[count] = new Texture2D(1024, 1024, TextureFormat.RGB24, false);

			for (x = 0; x < 8; x++)
			{
				for (y = 0; y < 8; y++)
				{
					// Seeds only increase; after the first label, each increment is drawn from the
					// sequence the previous label seeded.
					thisSeed += Random.Range(1, 3000000);

					seeds[si] = thisSeed;
					si++;

					Random.seed = thisSeed;

					// GetTitle reseeds with the same value, so the title depends on the seed
					// alone.
					tapeText.text = GetTitle(thisSeed);

					tapeLabel.material.SetColor("_Color1", ColorHelper.RandomBrightColor());
					tapeLabel.material.SetColor("_Color2", ColorHelper.RandomBrightColor());
					tapeLabel.material.SetColor("_Color3", ColorHelper.RandomBrightColor());
					tapeLabel.material.SetFloat("_OffsetU", Random.value);
					tapeLabel.material.SetFloat("_OffsetV", Random.value);

					labelCamera.backgroundColor = ColorHelper.RandomBrightColor();
					labelCamera.Render();
					RenderTexture.active = labelRenderTex;
					// Cell (x, y) lands at pixel (y × 128, x × 128), filling the 1024-pixel atlas.
					tapeTextures[count].ReadPixels(new Rect(0, 0, labelRenderTex.width, labelRenderTex.height), y * 128, x * 128);
				}
			}

			tapeTextures[count].Apply();

			// Compressed only after all 64 cells are written and applied.
			tapeTextures[count].Compress(false);

			tapeMaterials[count].SetTexture("_LabelTex", tapeTextures[count]);
			tapeMaterials[count].name = "TapeMaterial" + count;
		}

		NewPilePos();

		for (count = 0; count < numberOfTapes; count++)
		{
			if (Random.value < newPileChance)
			{
				NewPilePos();
				pileCount = 0;
			}

			currentTapePos = currentPilePos + Random.insideUnitSphere * pileSpread;
			// Height comes only from the place in the pile: with separation 0.05 the third tape
			// sits at 0.15.
			currentTapePos.y = pileCount * verticalSeperation + verticalSeperation;

			currentRotation.x = Random.Range(-15f, 15f);
			if (Random.value < pileTwistChance)
				currentRotation.y = pileOrientation + Random.Range(-pileTwistAmount, pileTwistAmount);
			else
				currentRotation.y = pileOrientation + Random.Range(-5f, 5f);

			currentRotation.z = Random.Range(-15f, 15f);

			currentPrefab = Instantiate(tapePrefab, currentTapePos, Quaternion.Euler(currentRotation)) as GameObject;

			// A higher sleep threshold lets tapes come to rest sooner.
			currentPrefab.GetComponent<Rigidbody>().sleepThreshold = 1f;

			Mesh tapeMesh = currentPrefab.GetComponent<MeshFilter>().mesh;
			Vector3[] verts = tapeMesh.vertices;
			Color[] colors = new Color[verts.Length];

			for (int i = 0; i < verts.Length; i++) 
			{
				// Reads the mesh's existing vertex colours, so the prefab mesh needs one per
				// vertex.
				Color c = tapeMesh.colors[i];
				// Red holds the cell index within the atlas: tape 70 gets 6, stored as 0.065, and
				// the integer division below gives it atlas 1.
				c.r = Mathf.Repeat(count, 64f) / 100f + 0.005f;
				colors[i] = c;
			}
			tapeMesh.colors = colors;
			
			// Indexing seeds and materials this way needs numberOfTapes of at most 640.
			currentPrefab.GetComponent<MeshRenderer>().material = tapeMaterials[Mathf.FloorToInt(count / 64)];
			
			currentPrefab.name = seeds[count].ToString();

			pileCount++;
		}
	}

	void NewPilePos()
	{
		do
		{
			pileOrientation = Random.Range(0f, 360f);

			if (Random.value < tidyPileChance)
				pileSpread = 0f;
			else
				pileSpread = messyPileSpread;

			// A random horizontal direction, scaled to between minPileDistance and maxPileDistance
			// from tapeOrigin.
			currentPilePos = Random.insideUnitSphere;
			currentPilePos.y = 0f;
			currentPilePos.Normalize();
			currentPilePos = tapeOrigin + currentPilePos * Random.Range(minPileDistance, maxPileDistance);
		}
		// Retries until the pile is at least tvDistance from each of the first three television
		// positions.
		while (Vector3.Distance(currentPilePos, televisionPositions[0].position) < tvDistance
			|| Vector3.Distance(currentPilePos, televisionPositions[1].position) < tvDistance
			|| Vector3.Distance(currentPilePos, televisionPositions[2].position) < tvDistance);
	}

	public static string GetTitle(int titleSeed)
	{
		Random.seed = titleSeed;

		do
		{
			// The integer range picks one of 12 patterns.
			switch (Random.Range(1, 13))
			{
				case 1:
					currentTitle = "THE " + GetAdjective() + " " + GetNoun();
					break;
				case 2:
					currentTitle = GetVerb() + " " + GetNoun();
					break;
				case 3:
					currentTitle = GetNoun() + " " + GetNoun();
					break;
				case 4:
					currentTitle = GetVerb() + " " + GetVerb() + " " + GetNoun();
					break;
				case 5:
					currentTitle = GetVerb() + " THE " + GetNoun();
					break;
				case 6:
					currentTitle = GetAdjective() + " " + GetVerb();
					break;
				case 7:
					currentTitle = GetAdjective() + " " + GetNoun();
					break;
				case 8:
					currentTitle = GetVerb() + " " + GetAdjective();
					break;
				case 9:
					currentTitle = GetVerb() + " AND " + GetVerb();
					break;
				case 10:
					currentTitle = GetAdjective() + " " + GetAdjective();
					break;
				case 11:
					currentTitle = GetVerb() + " " + GetAdjective() + " " + GetNoun();
					break;
				case 12:
					currentTitle = GetVerb() + " TO " + GetVerb();
					break;
			}
		} 
		while (currentTitle.Length > maxCharsMenuTape);

		return currentTitle.ToUpper();
	}

	public static string GetNoun()
	{
		return nounArray[Random.Range(0, nounArray.Length)];
	}

	public static string GetAdjective()
	{
		return adjectiveArray[Random.Range(0, adjectiveArray.Length)];
	}

	public static string GetVerb()
	{
		return verbArray[Random.Range(0, verbArray.Length)];
	}

}
