/*
 * Renders procedural textures by moving a camera to a set spot, randomizing two generator
 * materials, and calling Render by hand into a render texture. Both methods seed the global Random
 * from a stored value, so regen true redraws the same values as the last call, while false picks a
 * new seed first. The seed stays set afterwards, so later Random calls elsewhere continue from it.
 */
using UnityEngine;

public class TextureCam : MonoBehaviour {

	public static TextureCam instance;

	Camera texCam;

	public Vector3 templeTexPos;
	public RenderTexture templeTex;
	public Material templeGenTex;
	public Material templeGenTex2;

	public Vector3 bubbleTexPos;
	public RenderTexture[] bubbleTex;

	int currentBubbleSeed;
	int currentTempleSeed;

	Vector4 genVec4;

	int count;

	void Awake()
	{
		instance = this;
		texCam = GetComponent<Camera>();
	}

	// Use this for initialization
	void Start () 
	{
		enabled = false;	
	}
	
	public void RenderBubbleTexture(bool regen)
	{
		// The integer Random.Range excludes int.MaxValue.
		if (!regen) currentBubbleSeed = Random.Range(int.MinValue, int.MaxValue);
		
		Random.seed = currentBubbleSeed;
		
		transform.localPosition = bubbleTexPos;
		
		// Two passes fill bubbleTex[0] and bubbleTex[1], so it needs at least two entries; the
		// second pass continues the seeded sequence and so differs from the first.
		for (count = 0; count < 2; count++)
		{
			texCam.backgroundColor = ColorHelper.RandomBrightOrPastelColor();
			
			genVec4.x = Random.value;
			genVec4.y = Random.value;
			genVec4.z = Random.value;
			genVec4.w = Random.value;
			templeGenTex.SetVector("_Offsets", genVec4);
			
			genVec4.x = Random.value;
			genVec4.y = Random.value;
			genVec4.z = Random.value;
			genVec4.w = Random.value;
			templeGenTex.SetVector("_Offsets2", genVec4);
			
			// Bubble scales run larger than the temple's 0.0025–0.01.
			genVec4.x = Random.Range(0.005f, 0.015f);
			genVec4.y = Random.Range(0.005f, 0.015f);
			genVec4.z = Random.Range(0.005f, 0.05f);
			templeGenTex.SetVector("_Scales", genVec4);
			
			genVec4.x = Random.value;
			genVec4.y = Random.value;
			genVec4.z = Random.value;
			genVec4.w = Random.value;
			templeGenTex2.SetVector("_Offsets", genVec4);
			
			// Integer ranges: 45 to 149 and 1 to 999.
			genVec4.x = Random.Range(45, 150);
			genVec4.y = Random.Range(45, 150);
			genVec4.z = Random.Range(1, 1000);
			templeGenTex2.SetVector("_Repeats", genVec4);
			
			// About 15% of renders get saturation near 1, the rest 0.
			if (Random.value < 0.15f)
			{
				templeGenTex.SetFloat("_Sat", Random.Range(0.9f, 1.1f));
				templeGenTex2.SetFloat("_Sat", Random.Range(0.9f, 1.1f));
			}
			else
			{
				templeGenTex.SetFloat("_Sat", 0f);
				templeGenTex2.SetFloat("_Sat", 0f);
			}
			
			templeGenTex2.SetFloat("_ColorScale", Random.Range(0.001f, 0.01f));
			templeGenTex2.SetFloat("_PatternScale", Random.Range(1f, 7.5f));
			
			texCam.targetTexture = bubbleTex[count];
			texCam.Render();

		}
	}

	public void RenderTempleTexture(bool regen)
	{
		// Same seeding rule and draw order as RenderBubbleTexture, with narrower scale ranges and
		// a single target.
		if (!regen) currentTempleSeed = Random.Range(int.MinValue, int.MaxValue);
		
		Random.seed = currentTempleSeed;
		
		texCam.backgroundColor = ColorHelper.RandomBrightOrPastelColor();

		genVec4.x = Random.value;
		genVec4.y = Random.value;
		genVec4.z = Random.value;
		genVec4.w = Random.value;
		templeGenTex.SetVector("_Offsets", genVec4);

		genVec4.x = Random.value;
		genVec4.y = Random.value;
		genVec4.z = Random.value;
		genVec4.w = Random.value;
		templeGenTex.SetVector("_Offsets2", genVec4);

		genVec4.x = Random.Range(0.0025f, 0.01f);
		genVec4.y = Random.Range(0.0025f, 0.01f);
		genVec4.z = Random.Range(0.0025f, 0.05f);
		templeGenTex.SetVector("_Scales", genVec4);

		genVec4.x = Random.value;
		genVec4.y = Random.value;
		genVec4.z = Random.value;
		genVec4.w = Random.value;
		templeGenTex2.SetVector("_Offsets", genVec4);

		genVec4.x = Random.Range(45, 150);
		genVec4.y = Random.Range(45, 150);
		genVec4.z = Random.Range(1, 1000);
		templeGenTex2.SetVector("_Repeats", genVec4);

		if (Random.value < 0.15f) 
		{
			templeGenTex.SetFloat("_Sat", Random.Range(0.9f, 1.1f));
			templeGenTex2.SetFloat("_Sat", Random.Range(0.9f, 1.1f));
		}
		else
		{
			templeGenTex.SetFloat("_Sat", 0f);
			templeGenTex2.SetFloat("_Sat", 0f);
		}

		templeGenTex2.SetFloat("_ColorScale", Random.Range(0.001f, 0.01f));
		templeGenTex2.SetFloat("_PatternScale", Random.Range(1f, 7.5f));
		
		// Each render moves the camera to its own place first.
		transform.localPosition = templeTexPos;
		
		texCam.targetTexture = templeTex;
		texCam.Render();
	}


}
