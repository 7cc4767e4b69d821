/*
 * Keeps one queue of pre-made instances per temple part prefab, parking idle ones at (−999, −999,
 * −999); GetPart hands one out or makes a new one when the queue is empty, and ReturnPart parks it
 * again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Pooler : MonoBehaviour {

	public static Pooler instance;

	public float poolSize;
	public GameObject[] templeParts;

	Queue<GameObject>[] pools;

	Vector3 outOfTheWay = new Vector3(-999f, -999f, -999f);

	void Awake()
	{
		instance = this;

		pools = new Queue<GameObject>[templeParts.Length];

		for (int t = 0; t < pools.Length; t++)
		{
			// Grows the shared mesh's bounds by 10 units per axis, which changes the asset for
			// every instance and loosens culling.
			templeParts[t].GetComponent<MeshFilter>().sharedMesh.bounds = new Bounds(templeParts[t].GetComponent<MeshFilter>().sharedMesh.bounds.center, templeParts[t].GetComponent<MeshFilter>().sharedMesh.bounds.size + new Vector3(10f,10f,10f));

			pools[t] = new Queue<GameObject>();

			// poolSize is a float, so 2.5 yields three instances.
			for (int i = 0; i < poolSize; i++)
			{
				pools[t].Enqueue(Instantiate(templeParts[t], outOfTheWay, Quaternion.identity) as GameObject);
			}
		}
	}

	public GameObject GetPart(int partType)
	{
		if (pools[partType].Count > 0)
			return pools[partType].Dequeue();
		else
			return Instantiate(templeParts[partType], outOfTheWay, Quaternion.identity) as GameObject;

		
	}

	public void ReturnPart(GameObject g, int partType)
	{
		pools[partType].Enqueue(g);
		g.transform.position = outOfTheWay;
	}

	void Start()
	{
		enabled = false;
	}


}
