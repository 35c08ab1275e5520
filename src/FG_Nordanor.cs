/*
 * Loads the scene whose build index is in the static redirect_id (default 1) as soon as this
 * object starts.
 */
using UnityEngine;

public class FG_Nordanor : MonoBehaviour {

	public static int redirect_id = 1;

	void Start()
	{
		Application.LoadLevel (redirect_id);
	}
}
