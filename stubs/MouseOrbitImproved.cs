// Small replacement for the community script MouseOrbitImproved, written from how FG_Camera and the
// example use it: while enabled, it orbits its target at distance, turned by the mouse.
using UnityEngine;

public class MouseOrbitImproved : MonoBehaviour
{
	public Transform target;
	public float distance = 5f;

	private float x, y = 20f;

	void Start ()
	{
		x = transform.eulerAngles.y;
	}

	void LateUpdate ()
	{
		if (target)
		{
			x += Input.GetAxis ("Mouse X") * 5f;
			// Pitch stays between level and nearly overhead.
			y = Mathf.Clamp (y - Input.GetAxis ("Mouse Y") * 5f, 0f, 80f);
			transform.rotation = Quaternion.Euler (y, x, 0);
			transform.position = target.position + transform.rotation * new Vector3 (0, 0, -distance);
		}
	}
}
