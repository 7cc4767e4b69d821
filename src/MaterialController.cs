/*
 * Randomises shader parameters for the sky, ground, bubble and temple materials, then blends them
 * over time. Each Generate method draws two random endpoint sets (fields ending in 1 and 2) and,
 * per parameter, a rate taken from the public min/max pair. It then writes endpoint 1 into the
 * material. The matching Modify method lerps from endpoint 1 toward endpoint 2 with t = modAmount
 * × rate. A Generate method must run before its Modify method, or the blend runs between
 * zero-initialised endpoints. Other code reaches the component through the static instance, since
 * it switches itself off in Start.
 */
using UnityEngine;

public class MaterialController : MonoBehaviour {
	/// <summary>
	/// Assigned in Awake; if more than one of these components exists, the last one to wake
	/// replaces it.
	/// </summary>
	public static MaterialController instance;

	void Awake(){
		instance = this;
	}

	public Material groundMaterial;
	public Material skyMaterial;
	public Material templeMaterial;
	public Material[] bubbleMaterials;

	void Start(){
		// Disabling only stops Unity's per-frame messages; the public Generate and Modify methods
		// still work when called.
		enabled = false;
	}

	/// <summary>
	/// Each temple parameter keeps two endpoints plus a rate, and ModifyTempleMaterials blends
	/// endpoint 1 toward endpoint 2 at that rate.
	/// </summary>
	Vector4 templeExtra1, templeExtra2;
	float templeExtraMod;

	public float minTempleExtraMod;
	public float maxTempleExtraMod;

	float templeOffsetScale1, templeOffsetScale2;
	float templeOffsetMod;

	public float minTempleOffsetMod;
	public float maxTempleOffsetMod;

	float templeOffsetAmount1, templeOffsetAmount2;
	float templeOffsetAmountMod;

	public float minTempleOffsetAmountMod;
	public float maxTempleOffsetAmountMod;

	float distanceMult1, distanceMult2;
	float distanceMultMod;

	public float minDistanceMultMod;
	public float maxDistanceMultMod;

	/// <summary>
	/// The a colours are the starting sky colours and the b colours are the targets; each of the
	/// two sky colours has its own rate.
	/// </summary>
	Color skyColor1a;
	Color skyColor1b;
	Color skyColor2a;
	Color skyColor2b;
	float skyColor1mod;
	float skyColor2mod;

	public float minSkyColorMod, maxSkyColorMod;
	
	/// <summary>
	/// For the ground offsets, only x, y and z are ever written, so w stays at the struct default
	/// of zero.
	/// </summary>
	Vector4 groundUOffsets1;
	Vector4 groundUOffsets2;
	float groundUOffsetsMod;

	public float minGroundOffsetMod;
	public float maxGroundOffsetMod;
	
	/// <summary>
	/// Unlike the U offsets, the V offsets also fill w, in the range 5–15.
	/// </summary>
	Vector4 groundVOffsets1;
	Vector4 groundVOffsets2;
	float groundVOffsetsMod;
	
	Vector4 groundScales1;
	Vector4 groundScales2;
	float groundScalesMod;
	
	public float minScalesMod;
	public float maxScalesMod;

	/// <summary>
	/// The bubble arrays are sized 3, one slot per bubble material, so bubbleMaterials needs at
	/// least three entries.
	/// </summary>
	Vector4[] bubbleUOffsets1 = new Vector4[3];
	Vector4[] bubbleUOffsets2 = new Vector4[3];
	Vector4[] bubbleVOffsets1 = new Vector4[3];
	Vector4[] bubbleVOffsets2 = new Vector4[3];
	Vector4[] bubbleScales1 = new Vector4[3];
	Vector4[] bubbleScales2 = new Vector4[3];
	float[] bubbleUVLerp1 = new float[3];
	float[] bubbleUVLerp2 = new float[3];
	float[] bubbleSize1 = new float[3];
	float[] bubbleSize2 = new float[3];

	float[] bubbleUOffsetsMod = new float[3];
	float[] bubbleVOffsetsMod = new float[3];
	float[] bubbleScalesMod = new float[3];
	float[] bubbleUVLerpMod = new float[3];
	float[] bubbleSizeMod = new float[3];

	public float minBubbleUOffsetsMod;
	public float maxBubbleUOffsetsMod;
	public float minBubbleVOffsetsMod;
	public float maxBubbleVOffsetsMod;
	public float minBubbleScalesMod;
	public float maxBubbleScalesMod;
	public float minBubbleUVLerpMod;
	public float maxBubbleUVLerpMod;
	public float minBubbleSizeMod;
	public float maxBubbleSizeMod;
	/// <summary>
	/// This loop counter is shared by both bubble methods, which reset it to 0 before looping.
	/// </summary>
	int count;

	/// <summary>
	/// Picks four random sky colours and both ground endpoint sets, plus one rate per parameter.
	/// Only the a colours and endpoint 1 are written to the materials, so the look at modAmount 0
	/// matches what ModifyGroundMaterials will produce.
	/// </summary>
	public void GenerateGroundMaterials(){

		skyColor1a = ColorHelper.RandomBrightOrPastelColor();
		skyColor1b = ColorHelper.RandomBrightOrPastelColor();
		skyColor2a = ColorHelper.RandomBrightOrPastelColor();
		skyColor2b = ColorHelper.RandomBrightOrPastelColor();
		skyColor1mod = Random.Range(minSkyColorMod,maxSkyColorMod);
		skyColor2mod = Random.Range(minSkyColorMod,maxSkyColorMod);
		skyMaterial.SetColor("_Col1", skyColor1a);
		skyMaterial.SetColor("_Col2", skyColor2a);

		groundUOffsets1.x = Random.value;
		groundUOffsets1.y = Random.value;
		groundUOffsets1.z = Random.value;
		groundUOffsets2.x = Random.value;
		groundUOffsets2.y = Random.value;
		groundUOffsets2.z = Random.value;
		groundMaterial.SetVector("_UOffsets", groundUOffsets1);
		// Both the U and V rates use the same min/max ground offset range, but each is drawn
		// separately.
		groundUOffsetsMod = Random.Range(minGroundOffsetMod,maxGroundOffsetMod);
		
		groundVOffsets1.x = Random.value;
		groundVOffsets1.y = Random.value;
		groundVOffsets1.z = Random.value;
		groundVOffsets1.w = Random.Range(5f,15f);
		groundVOffsets2.x = Random.value;
		groundVOffsets2.y = Random.value;
		groundVOffsets2.z = Random.value;
		groundVOffsets2.w = Random.Range(5f,15f);
		groundVOffsetsMod = Random.Range(minGroundOffsetMod,maxGroundOffsetMod);
		groundMaterial.SetVector("_VOffsets", groundVOffsets1);
		
		// Mathf.Sign returns 1 for zero or positive input and -1 otherwise, so x has a random
		// sign. For example, a magnitude of 0.2 and a sign draw of -0.7 give x = -0.2.
		groundScales1.x = Random.Range(0.05f,0.45f)*Mathf.Sign(Random.Range(-1f,1f));
		groundScales1.y = Random.Range(0.02f,0.075f);
		groundScales1.z = Random.Range(0.02f,0.2f);
		groundScales1.w = Random.Range(0.5f,8f);
		groundScales2.x = Random.Range(0.05f,0.45f)*Mathf.Sign(Random.Range(-1f,1f));
		groundScales2.y = Random.Range(0.02f,0.075f);
		groundScales2.z = Random.Range(0.02f,0.2f);
		groundScales2.w = Random.Range(0.5f,8f);
		groundScalesMod = Random.Range(minScalesMod,maxScalesMod);
		groundMaterial.SetVector("_Scales", groundScales1);
	}

	/// <summary>
	/// Fills new endpoints and rates for exactly three bubble materials. Each material gets its own
	/// U/V offsets, scales, UV blend and size, and endpoint 1 of each is written to the material
	/// straight away.
	/// </summary>
	public void GenerateBubbleMaterials(){
		count = 0;
		while(count<3){
			bubbleUOffsets1[count].x = Random.value;
			bubbleUOffsets1[count].y = Random.value;
			bubbleUOffsets1[count].z = Random.value;
			bubbleUOffsets1[count].w = Random.value;
			bubbleUOffsets2[count].x = Random.value;
			bubbleUOffsets2[count].y = Random.value;
			bubbleUOffsets2[count].z = Random.value;
			bubbleUOffsets2[count].w = Random.value;
			bubbleUOffsetsMod[count] = Random.Range(minBubbleUOffsetsMod,maxBubbleUOffsetsMod);
			
			bubbleVOffsets1[count].x = Random.value;
			bubbleVOffsets1[count].y = Random.value;
			bubbleVOffsets1[count].z = Random.value;
			bubbleVOffsets1[count].w = Random.value;
			bubbleVOffsets2[count].x = Random.value;
			bubbleVOffsets2[count].y = Random.value;
			bubbleVOffsets2[count].z = Random.value;
			bubbleVOffsets2[count].w = Random.value;
			bubbleVOffsetsMod[count] = Random.Range(minBubbleVOffsetsMod,maxBubbleVOffsetsMod);
			
			// Only x, y and z of the scales are set, so w stays zero in both endpoints.
			bubbleScales1[count].x = Random.Range(-1f,5f);
			bubbleScales1[count].y = Random.Range(-0.01f,0.05f);
			bubbleScales1[count].z = Random.Range(-5f,5f);
			bubbleScales2[count].x = Random.Range(-1f,5f);
			bubbleScales2[count].y = Random.Range(-0.01f,0.05f);
			bubbleScales2[count].z = Random.Range(-5f,5f);

			bubbleScalesMod[count] = Random.Range(minBubbleScalesMod,maxBubbleScalesMod);
			
			bubbleUVLerp1[count] = Random.value;
			bubbleUVLerp2[count] = Random.value;
			bubbleUVLerpMod[count] = Random.Range(minBubbleUVLerpMod,maxBubbleUVLerpMod);
			
			bubbleSize1[count] = Random.Range(3f,10f);
			bubbleSize2[count] = Random.Range(3f,10f);
			bubbleSizeMod[count] = Random.Range(minBubbleSizeMod,maxBubbleSizeMod);
			
			// Writing endpoint 1 here makes the materials match ModifyBubbleMaterials at modAmount
			// 0.
			bubbleMaterials[count].SetVector("_UOffsets", bubbleUOffsets1[count]);
			bubbleMaterials[count].SetVector("_VOffsets", bubbleVOffsets1[count]);
			bubbleMaterials[count].SetVector("_Scales", bubbleScales1[count]);
			bubbleMaterials[count].SetFloat("_Scale", bubbleSize1[count]);
			bubbleMaterials[count].SetFloat("_UVLerp", bubbleUVLerp1[count]);
			count++;
		}
	}

	/// <summary>
	/// Draws temple endpoints and rates and writes endpoint 1 to templeMaterial. The request to
	/// TextureCam comes after the material writes, so any rendering it does sees the new start
	/// values.
	/// </summary>
	public void GenerateTempleMaterials(){
		
		templeOffsetAmount1 = Random.Range(-2.5f,0.5f);
		templeOffsetAmount2 = Random.Range(-2.5f,0.5f);
		templeOffsetAmountMod = Random.Range(minTempleOffsetAmountMod,maxTempleOffsetAmountMod);
		templeExtra1.x = Random.Range(-2f,2f);
		templeExtra1.y = Random.Range(-5f,5f);
		templeExtra1.z = Random.Range(-2f,2f);
		templeExtra2.x = Random.Range(-2f,2f);
		templeExtra2.y = Random.Range(-5f,5f);
		templeExtra2.z = Random.Range(-2f,2f);
		templeExtraMod = Random.Range(minTempleExtraMod,maxTempleExtraMod);
		
		templeOffsetScale1 = Random.Range(-0.75f,0.75f);
		templeOffsetScale2 = Random.Range(-0.75f,0.75f);
		templeOffsetMod = Random.Range(minTempleOffsetMod,maxTempleOffsetMod);
		
		distanceMult1 = Random.Range(0.01f, 0.1f);
		distanceMult2 = Random.Range(0.01f, 0.1f);
		distanceMultMod = Random.Range(minDistanceMultMod,maxDistanceMultMod);
		
		templeMaterial.SetFloat("_OffsetAmount", templeOffsetAmount1);
		templeMaterial.SetVector("_Extra", templeExtra1);
		templeMaterial.SetFloat("_OffsetScale", templeOffsetScale1);
		templeMaterial.SetFloat("_DistanceMult", distanceMult1);

		TextureCam.instance.RenderTempleTexture(false);
	}

	/// <summary>
	/// Lerp clamps t to 0–1, so the blend stops at endpoint 2 once modAmount × rate reaches 1. For
	/// example, with modAmount 0.8 and a rate of 1.5, t = 1.2, which is clamped to 1. With a rate
	/// of 0.5, t = 0.4.
	/// </summary>
	public void ModifyGroundMaterials(float modAmount){
		skyMaterial.SetColor("_Col1", Color.Lerp(skyColor1a, skyColor1b, modAmount*skyColor1mod));
		skyMaterial.SetColor("_Col2", Color.Lerp(skyColor2a, skyColor2b, modAmount*skyColor2mod));
		groundMaterial.SetVector("_UOffsets", Vector4.Lerp(groundUOffsets1, groundUOffsets2, modAmount*groundUOffsetsMod));
		groundMaterial.SetVector("_VOffsets", Vector4.Lerp(groundVOffsets1, groundVOffsets2, modAmount*groundVOffsetsMod));
		groundMaterial.SetVector("_Scales", Vector4.Lerp(groundScales1, groundScales2, modAmount*groundScalesMod));
	}

	/// <summary>
	/// Applies the same clamped blend as the ground method to each of the three bubble materials,
	/// using that material's own rates.
	/// </summary>
	public void ModifyBubbleMaterials(float modAmount){
		count = 0;
		while(count<3){
			bubbleMaterials[count].SetVector("_UOffsets", Vector4.Lerp(bubbleUOffsets1[count], bubbleUOffsets2[count], modAmount*bubbleUOffsetsMod[count]));
			bubbleMaterials[count].SetVector("_VOffsets", Vector4.Lerp(bubbleVOffsets1[count], bubbleVOffsets2[count], modAmount*bubbleVOffsetsMod[count]));
			bubbleMaterials[count].SetVector("_Scales", Vector4.Lerp(bubbleScales1[count], bubbleScales2[count], modAmount*bubbleScalesMod[count]));
			bubbleMaterials[count].SetFloat("_Scale", Mathf.Lerp(bubbleSize1[count], bubbleSize2[count], modAmount*bubbleSizeMod[count]));
			bubbleMaterials[count].SetFloat("_UVLerp", Mathf.Lerp(bubbleUVLerp1[count], bubbleUVLerp2[count], modAmount*bubbleUVLerpMod[count]));
			count++;
		}
	}

	/// <summary>
	/// Only updates the material parameters; unlike GenerateTempleMaterials, it does not ask
	/// TextureCam to render.
	/// </summary>
	public void ModifyTempleMaterials(float modAmount){
		
		templeMaterial.SetFloat("_OffsetAmount", Mathf.Lerp(templeOffsetAmount1, templeOffsetAmount2, modAmount*templeOffsetAmountMod));
		templeMaterial.SetVector("_Extra", Vector4.Lerp(templeExtra1, templeExtra2, modAmount*templeExtraMod));
		templeMaterial.SetFloat("_OffsetScale", Mathf.Lerp(templeOffsetScale1, templeOffsetScale2, modAmount*templeOffsetMod));
		
		templeMaterial.SetFloat("_DistanceMult", Mathf.Lerp(distanceMult1, distanceMult2, modAmount*distanceMultMod));

	}
}
