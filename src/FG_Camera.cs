/*
 * Runs a chase camera that follows the selected car, along with a UI button that cycles three
 * camera modes. Start applies the mode stored in the static camera_mode. Update searches for the
 * target by name until it finds one. LateUpdate then smooths the camera's height, its yaw and a
 * speed-dependent distance, and places it behind the target. LateUpdate skips all of this while
 * disabled_mode_0 is true (mode 2), when a MouseOrbitImproved component moves the camera instead.
 * HandleRotation shows or hides camera_back in mode 0 according to the shared
 * FG_UIFunctions_Game.gear value.
 */
using UnityEngine;
using UnityEngine.UI;

public class FG_Camera : MonoBehaviour 
{

	public Transform target;
	public float distance = 5f;
	public float height = 1.5f;
	public float heightDamping = 2f;
	public float rotationSnapTime = 0.35f;
	public float distanceSnapTime = 1.5f;
	public float distanceMultiplier = 0.025f;
	public float lookAtHeight;
	
	/// <summary>
	/// Built once in Start from lookAtHeight, so later edits to lookAtHeight do not move the aim
	/// point.
	/// </summary>
	private Vector3 lookAtVector;
	private float usedDistance;
	private float wantedRotationAngle;
	private float wantedHeight;
	private float currentRotationAngle;
	private float currentHeight;
	private Quaternion currentRotation;
	private Vector3 wantedPosition;
	private float yVelocity = 0.0f;
	private float zVelocity = 0.0f;
	
	public GameObject camera_back;
	/// <summary>
	/// True only in mode 2; while true, LateUpdate leaves the transform alone.
	/// </summary>
	private bool disabled_mode_0 = false;
	public GameObject free_camera_arrows;
	/// <summary>
	/// Being static, the value outlives this component across scene loads, and Start restores it.
	/// Mode 0 uses height 6 and distance 4.8, mode 1 uses height 10 and distance 3, and mode 2 is
	/// free orbit.
	/// </summary>
	public static int camera_mode = 0;
	public GameObject c_mode_0, c_mode_1, c_mode_2;
	public Color c_mode_selected_color, c_mode_passive_color;
	/// <summary>
	/// Start indexes this array with FG_UIFunctions.selected_car, so it needs an entry for every
	/// car index.
	/// </summary>
	public Vector3[] camera_back_positions;

	void Start () 
	{
		lookAtVector = new Vector3(0, lookAtHeight, 0);
		GetComponent<Camera>().depth = -1f;

		// Any value other than 0 or 1 falls through to the free-orbit branch.
		if (camera_mode == 0) 
		{
			height = 6f;
			distance = 4.8f;
			c_mode_0.GetComponent<Image>().color = c_mode_selected_color;
			c_mode_1.GetComponent<Image>().color = c_mode_passive_color;
			c_mode_2.GetComponent<Image>().color = c_mode_passive_color;
		} 
		else if (camera_mode == 1) 
		{
			height = 10f;
			distance = 3f;
			c_mode_1.GetComponent<Image>().color = c_mode_selected_color;
			c_mode_0.GetComponent<Image>().color = c_mode_passive_color;
			c_mode_2.GetComponent<Image>().color = c_mode_passive_color;
		} 
		else 
		{
			free_camera_arrows.SetActive (true);
			disabled_mode_0 = true;
			GetComponent<MouseOrbitImproved>().enabled = true;
			c_mode_2.GetComponent<Image>().color = c_mode_selected_color;
			c_mode_1.GetComponent<Image>().color = c_mode_passive_color;
			c_mode_0.GetComponent<Image>().color = c_mode_passive_color;
		}

		camera_back.transform.localPosition = camera_back_positions [FG_UIFunctions.selected_car];
	}

	
	void Update () 
	{	
		if(!target)
		{
			// The object name is built from the car index, for example "Game_Car_2" for
			// selected_car 2, and the search repeats each frame until a car is found.
			GameObject car = GameObject.Find ("Game_Car_" + FG_UIFunctions.selected_car);
			if (car)
			{
				target = car.transform;
			}
		}
	}

	void LateUpdate () 
	{
		if (target != null && disabled_mode_0 == false) 
		{
			
			wantedHeight = target.position.y + height;
			currentHeight = transform.position.y;
			
			// wantedRotationAngle is set by HandleRotation further down this method, so this frame
			// smooths toward the previous frame's target yaw.
			currentRotationAngle = Mathf.SmoothDampAngle(currentRotationAngle, wantedRotationAngle, ref yVelocity, rotationSnapTime);
			// Closes a fraction of the gap each frame; with heightDamping 2 and a 0.02 s frame, 4%
			// of the height difference.
			currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
			wantedPosition = target.position;
			wantedPosition.y = currentHeight;
			// The target distance grows with speed: at 20 m/s, 4.8 + 20 * 0.025 = 5.3. The target
			// must have a Rigidbody.
			usedDistance = Mathf.SmoothDampAngle(usedDistance, distance + target.GetComponent<Rigidbody>().velocity.magnitude * distanceMultiplier , ref zVelocity, distanceSnapTime);
			// Rotating (0, 0, -d) by the smoothed yaw puts the camera d units behind the target's
			// heading.
			wantedPosition += Quaternion.Euler(0, currentRotationAngle, 0) * new Vector3(0, 0, -usedDistance);
			HandleRotation();
			
			transform.position = wantedPosition;
			transform.LookAt(target.position + lookAtVector);
		}
	}

	/// <summary>
	/// Cycles the modes 0 → 1 → 2 → 0, storing each new mode in the static field so Start can
	/// restore it.
	/// </summary>
	public void Change_Camera()
	{
		if (camera_mode == 0) 
		{
			camera_mode = 1;
			height = 10f;
			distance = 3f;

			if (free_camera_arrows.activeInHierarchy == true) 
			{
				free_camera_arrows.SetActive (false);
			}
			// Leaving mode 0 while in reverse hides camera_back, which only mode 0 keeps visible.
			if (camera_back.activeInHierarchy == true && FG_UIFunctions_Game.gear == -1) 
			{
				camera_back.SetActive (false);
			}
			c_mode_1.GetComponent<Image>().color = c_mode_selected_color;
			c_mode_0.GetComponent<Image>().color = c_mode_passive_color;
			c_mode_2.GetComponent<Image>().color = c_mode_passive_color;
		} 
		else if (camera_mode == 1) 
		{
			camera_mode = 2;
			disabled_mode_0 = true;
			GetComponent<MouseOrbitImproved>().enabled = true;
			free_camera_arrows.SetActive (true);
			if (camera_back.activeInHierarchy == true && FG_UIFunctions_Game.gear == -1) 
			{
				camera_back.SetActive (false);
			}
			c_mode_2.GetComponent<Image>().color = c_mode_selected_color;
			c_mode_0.GetComponent<Image>().color = c_mode_passive_color;
			c_mode_1.GetComponent<Image>().color = c_mode_passive_color;
		} 
		else 
		{
			disabled_mode_0 = false;
			GetComponent<MouseOrbitImproved>().enabled = false;
			if (free_camera_arrows.activeInHierarchy == true) 
			{
				free_camera_arrows.SetActive (false);
			}
			camera_mode = 0;
			distance = 4.8f;
			height = 6f;
			// Returning to mode 0 in reverse shows camera_back again, matching what HandleRotation
			// does in mode 0.
			if (camera_back.activeInHierarchy == false && FG_UIFunctions_Game.gear == -1) 
			{
				camera_back.SetActive (true);
			}
			c_mode_0.GetComponent<Image>().color = c_mode_selected_color;
			c_mode_1.GetComponent<Image>().color = c_mode_passive_color;
			c_mode_2.GetComponent<Image>().color = c_mode_passive_color;
		}
	}

	/// <summary>
	/// Both branches set the same yaw; they differ only in camera_back visibility in mode 0, which
	/// is shown for gear -1 and hidden otherwise. If the target has no FG_Car_Controller, the
	/// previous yaw is kept.
	/// </summary>
	void HandleRotation()
	{
		if (target.GetComponent<FG_Car_Controller>()) 
		{
			if (FG_UIFunctions_Game.gear == -1)
			{
				if (camera_back.activeInHierarchy == false && camera_mode == 0) 
				{
					camera_back.SetActive (true);
				}
				wantedRotationAngle = target.eulerAngles.y;
			} 
			else 
			{
				if (camera_back.activeInHierarchy == true && camera_mode == 0) 
				{
					camera_back.SetActive (false);
				}
				wantedRotationAngle = target.eulerAngles.y;
			}
		}
	}
}
