/*
 * Gives the car's first material a random colour when the car starts.
 */
using UnityEngine;

public class FG_Car_Color : MonoBehaviour {

	public static int[] colored;
	public Color[] colors;

	private Renderer carRenderer;


	void Awake () 
	{	
		carRenderer = gameObject.GetComponent<Renderer> ();
	}

	void Start () 
	{	
		// Random.Range with ints excludes the maximum, so the index is 0–14 and colors needs at
		// least 15 entries.
		carRenderer.transform.GetComponent<Renderer> ().materials [0].color = colors [Random.Range (0, 15)];
	}
}
