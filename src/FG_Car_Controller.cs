/*
 * Drives a four-wheel physics car from motorInput, brakeInput and steerInput, which another
 * component writes, and judges whether the car is parked in the finish area. FixedUpdate either
 * drives and brakes or, when the car is not controllable, cuts torque and holds full brakes; in
 * both cases it then syncs wheel meshes, adds downforce and applies anti-roll forces. Torque
 * direction comes from the shared FG_UIFunctions_Game.gear, which is multiplied into it. Update
 * picks the gear band for engine pitch and counts down control_time, which paces the finish
 * checks. The static finish_state and successful_angle publish the parking result.
 */
using UnityEngine;
using System.Collections.Generic;

public class FG_Car_Controller : MonoBehaviour {

	public enum Propulsion {RWD, FWD, AWD};
	
	public Propulsion  _propulsion;
	public Transform FL_Wheel, FR_Wheel, RL_Wheel, RR_Wheel;
	public WheelCollider FL_WheelCollider, FR_WheelCollider, RL_WheelCollider, RR_WheelCollider;
	
	
	/// <summary>
	/// Initialize fills both lists in the same order (FL, FR, RL, RR), so index i pairs a collider
	/// with its mesh; SteerHelper assumes four entries.
	/// </summary>
	private List<Transform> wheeltransformList = new List<Transform>();
	private List<WheelCollider> wheelcolliderList = new List<WheelCollider>();
	
	public float currentSpeed; 
	private float currentSteerAngle;
	public int currentGear;
	/// <summary>
	/// Ascending speed thresholds in the same mph units as currentSpeed, read by ShiftGears; the
	/// array must not be empty.
	/// </summary>
	public float[] gearRatio;
	
	private Rigidbody rigid;
	public Vector3 centerOfMass;
	
	public AudioSource engineAudioSource;
	public AudioClip engineSound;
	
	public bool controllable = false;
	public bool reversing = false;
	public bool canSlipstream = false;
	public GameObject brakelightGroup;

	public float engineTorque = 800f;
	public float maxSteerAngle = 30f;
	public float brakePower = 20000f; 
	public float topSpeed = 150f;
	public float boost = 100f;
	public int numberOfGears = 6;
	public float antiRollAmount = 8000f;
	public float downforce = 50;
	[Range(0f, 1f)]
	public float steerHelper = 0.5f;
	[Range(0f, 1f)]
	public float traction = 0.5f;
	
	public List<AudioClip> crashSounds = new List<AudioClip>();

	/// <summary>
	/// Starts at 0 and is set at the end of each Drive call, to 7 while reversing and to topSpeed
	/// otherwise, so each torque decision uses the previous step's limit.
	/// </summary>
	private float speedLimit;
	private Vector3 velocityDir;
	private float currentRotation;
	private float drag;
	public float motorInput;
	public float brakeInput;
	public float steerInput;
	public float car_engine_start_pitch = 0.6f;

	public Transform finish_area;
	private float impactForce = 5f;
	public float slipstreamRayHeight = 0.5f;
	/// <summary>
	/// While positive, OnTriggerStay skips finish checks; each check resets it to 0.25, so checks
	/// run about every quarter second.
	/// </summary>
	private float control_time = 0.5f;
	public GameObject arrow_finish;
	public static float successful_angle;
	public static bool finish_state = false;

	void Start () 
	{
		Initialize ();
	}
	
	private void Initialize()
	{
		finish_state = false;
		arrow_finish = GameObject.Find ("FG_Arrow");
		finish_area = GameObject.Find ("Area_Finish").transform;

		int car_id = PlayerPrefs.GetInt ("selected_car");
		// Averages the two upgrade levels and truncates: power 60 and torque 75 give 67, so
		// engineTorque becomes 335. Missing keys give 0 torque, and the inspector value is
		// overwritten.
		int upgrade = (int)( ( PlayerPrefs.GetFloat ("upgrade_power_" + car_id, 0) + PlayerPrefs.GetFloat ("upgrade_torque_" + car_id, 0) ) / 2f );
		engineTorque = upgrade * 5;
		// Handling upgrade 50 gives 37 + 0.5 * 4 = 39 degrees.
		maxSteerAngle = 37f + (PlayerPrefs.GetFloat ("upgrade_handling_" + car_id, 0) / 100f) * 4f;
		
		rigid = GetComponent<Rigidbody>();
		rigid.centerOfMass = centerOfMass;
		
		wheeltransformList.Add (FL_Wheel);
		wheelcolliderList.Add (FL_WheelCollider);
		wheeltransformList.Add (FR_Wheel);
		wheelcolliderList.Add (FR_WheelCollider);
		wheeltransformList.Add (RL_Wheel);
		wheelcolliderList.Add (RL_WheelCollider);
		wheeltransformList.Add (RR_Wheel);
		wheelcolliderList.Add (RR_WheelCollider);
		
		engineAudioSource.clip = engineSound;
		engineAudioSource.loop = true;
		engineAudioSource.spatialBlend = 1;
		engineAudioSource.minDistance = 5;
		engineAudioSource.Play ();
	}

	void Update () 
	{
		ShiftGears ();
		if (control_time >= 0) 
		{
			control_time -= Time.deltaTime;
		}
	}
	
	void FixedUpdate () 
	{
		if (controllable) 
		{
			Drive();
			Brake();
		}
		else 
		{
			Stop();
		}
		
		WheelAllignment ();
		ApplyDownforce ();
		StabilizerBars ();
	}

	void LateUpdate()
	{
	}
	
	void Drive()
	{
		// For RWD
		if (_propulsion == Propulsion.RWD) 
		{
			// currentSpeed is in mph (m/s × 2.237); over the limit, velocity is clamped back to
			// speedLimit converted to m/s and drive torque is cut.
			if (currentSpeed <= speedLimit)
			{
				// Gear -1 flips the torque sign to drive backward; gear 0 gives no torque.
				RL_WheelCollider.motorTorque = engineTorque * motorInput * FG_UIFunctions_Game.gear;
				RR_WheelCollider.motorTorque = engineTorque * motorInput * FG_UIFunctions_Game.gear;
			} 
			else 
			{
				rigid.velocity = (speedLimit / 2.237f) * rigid.velocity.normalized;
				RL_WheelCollider.motorTorque = 0f;
				RR_WheelCollider.motorTorque = 0f;
			}
		} 
		else if (_propulsion == Propulsion.FWD) 
		{
			if (currentSpeed <= speedLimit) 
			{
				FL_WheelCollider.motorTorque = engineTorque * motorInput * FG_UIFunctions_Game.gear;
				FR_WheelCollider.motorTorque = engineTorque * motorInput * FG_UIFunctions_Game.gear;
			} 
			else 
			{
				rigid.velocity = (speedLimit / 2.237f) * rigid.velocity.normalized;
				FL_WheelCollider.motorTorque = 0f;
				FR_WheelCollider.motorTorque = 0f;
			}
		} 
		else if (_propulsion == Propulsion.AWD) 
		{
			if (currentSpeed <= speedLimit)
			{
				FL_WheelCollider.motorTorque = engineTorque * motorInput * FG_UIFunctions_Game.gear;
				FR_WheelCollider.motorTorque = engineTorque * motorInput * FG_UIFunctions_Game.gear;
				RL_WheelCollider.motorTorque = engineTorque * motorInput * FG_UIFunctions_Game.gear;
				RR_WheelCollider.motorTorque = engineTorque * motorInput * FG_UIFunctions_Game.gear;
			} 
			else
			{
				rigid.velocity = (speedLimit / 2.237f) * rigid.velocity.normalized;
				FL_WheelCollider.motorTorque = 0f;
				FR_WheelCollider.motorTorque = 0f;
				RL_WheelCollider.motorTorque = 0f;
				RR_WheelCollider.motorTorque = 0f;
			}
		}
		
		if (currentSpeed < speedLimit && motorInput > 0.0f)
		{
			rigid.AddForce (transform.forward * boost);
		}
		
		// Steering range shrinks with speed: at currentSpeed equal to topSpeed the lerp factor is
		// 0.5, so a max of 39 gives 29.25 degrees.
		currentSteerAngle = Mathf.Lerp (maxSteerAngle, maxSteerAngle / 2f, currentSpeed / (topSpeed * 2f));
		FL_WheelCollider.steerAngle = Mathf.Clamp (currentSteerAngle * steerInput, -maxSteerAngle, maxSteerAngle);	
		FR_WheelCollider.steerAngle = Mathf.Clamp (currentSteerAngle * steerInput, -maxSteerAngle, maxSteerAngle);
		SteerHelper (); 
		Traction (); 
		
		// Speed is refreshed only after this step's forces, so the speedLimit tests above used
		// last step's speed.
		currentSpeed = CalculateSpeed();
		rigid.drag = CalculateDrag ();
		
		velocityDir = transform.InverseTransformDirection (rigid.velocity);
		// Braking while stopped or rolling backward counts as reversing and caps speed at 7 mph.
		if (brakeInput > 0 && velocityDir.z <= 0.01f)
		{
			reversing = true;
			speedLimit = 7;
		}
		else
		{
			reversing = false;
			speedLimit = topSpeed;
		}
		
		if (canSlipstream)
		{
			Slipstream();
		}
	}
	
	void Brake()
	{
		if (brakeInput > 0)
		{
			// Adds a push opposite the selected gear's direction on top of brake torque.
			if (FG_UIFunctions_Game.gear == 1)
			{
				rigid.AddForce (-transform.forward * 1800);
			}
			if (FG_UIFunctions_Game.gear == -1)
			{
				rigid.AddForce (transform.forward * 1800);
			}
			
			FL_WheelCollider.brakeTorque = brakePower * brakeInput;	
			FR_WheelCollider.brakeTorque = brakePower * brakeInput;	
			RL_WheelCollider.brakeTorque = brakePower * brakeInput;	
			RR_WheelCollider.brakeTorque = brakePower * brakeInput;	
			RL_WheelCollider.motorTorque = 0f;
			RR_WheelCollider.motorTorque = 0f;
			FL_WheelCollider.motorTorque = 0f;	
			FR_WheelCollider.motorTorque = 0f;	
		} 
		else 
		{		
			RL_WheelCollider.brakeTorque = 0;
			RR_WheelCollider.brakeTorque = 0;
			FL_WheelCollider.brakeTorque = 0;
			FR_WheelCollider.brakeTorque = 0;
		}
		// Coasting with no input above 0.3 m/s gets a force of 350 against the local travel
		// direction; velocityDir comes from the latest Drive call.
		if (motorInput == 0 && brakeInput == 0)
		{
			if (rigid.velocity.magnitude > 0.3f) 
			{
				if(velocityDir.z >= 0.01f)
				{
					rigid.AddForce (-transform.forward * 350);
				}
				else
				{
					rigid.AddForce (transform.forward * 350);
				}
			}
		}
		if (brakelightGroup)
		{
			brakelightGroup.SetActive (brakeInput > 0);
		}
	}
	
	float CalculateSpeed()
	{
		// Also overwrites the currentSpeed field as a side effect; the magnitude is already
		// non-negative, so Abs changes nothing.
		currentSpeed = (GetComponent<Rigidbody>().velocity.magnitude * 2.237f);
		return Mathf.Abs (currentSpeed);
	}
	
	float CalculateDrag()
	{
		// At half of topSpeed the drag is 0.05; above topSpeed it is capped at 0.1.
		drag = (currentSpeed / topSpeed) / 10; 
		return Mathf.Clamp (drag, 0f, 0.1f);
	}
	
	void ShiftGears()
	{
		int i = 0;
		// With gearRatio {20, 40, 60} and 45 mph, the loop stops at i = 2 with currentGear 2;
		// minRatio is 40 and range is 60, so pitch = (45/7 + 40/3) / 100 + 0.6 ≈ 0.80. Below the
		// first threshold, currentGear keeps its old value.
		for(; i < gearRatio.Length; i++)
		{
			if(currentSpeed < gearRatio[i])
				break;
			
			currentGear = i + 1;
		}
		
		float minRatio = 0f;
		float range = 0f;
		
		// Past the last threshold the band is the last one.
		if (i == gearRatio.Length)
			i--;
		
		if (i == 0)
			minRatio = 0; 
		else 
			minRatio = gearRatio[i - 1];
		
		range = gearRatio[i];	
		
		engineAudioSource.pitch = ((((currentSpeed / 7) + (minRatio / 3)) / (range + minRatio)) ) + car_engine_start_pitch;
		// Volume eases toward the throttle amount, clamped to 0.15–0.5, at a rate of 5 per second.
		engineAudioSource.volume = Mathf.Lerp (engineAudioSource.volume, Mathf.Clamp(Mathf.Abs(motorInput), 0.15f, 0.5f), Time.deltaTime * 5);
	}
	
	void WheelAllignment()
	{
		for (int i = 0; i < wheelcolliderList.Count; i++) 
		{
			Quaternion quat;
			Vector3 position;
			// Copies the physics wheel pose onto the visible wheel mesh.
			wheelcolliderList [i].GetWorldPose (out position, out quat);
			wheeltransformList [i].rotation = quat;
			wheeltransformList [i].position = position;
		}
	}
	
	/// <summary>
	/// Travel is 0 when the suspension is compressed and 1 when fully extended; an airborne wheel
	/// counts as 1. With travelL 0.3, travelR 0.7 and 8000, the force is -3200, which lifts the
	/// compressed left side and pulls the right side down, countering roll.
	/// </summary>
	public void StabilizerBars()
	{
		WheelHit hit;
		float travelL = 1.0f;
		float travelR = 1.0f;
		
		bool groundedL = FL_WheelCollider.GetGroundHit(out hit);
		if(groundedL)
		{
			travelL = (-FL_WheelCollider.transform.InverseTransformPoint(hit.point).y - FL_WheelCollider.radius)/FL_WheelCollider.suspensionDistance;
		}
		
		bool groundedR =FR_WheelCollider.GetGroundHit(out hit);
		if (groundedR)
		{
			travelR = (-FR_WheelCollider.transform.InverseTransformPoint(hit.point).y - FR_WheelCollider.radius)/FR_WheelCollider.suspensionDistance;
		}
		
		var antiRollForce = (travelL - travelR) * antiRollAmount;
		
		if (groundedL) 
		{
			rigid.AddForceAtPosition (FL_WheelCollider.transform.up * -antiRollForce, FL_WheelCollider.transform.position);
		}
		if (groundedR) 
		{
			rigid.AddForceAtPosition (FR_WheelCollider.transform.up * antiRollForce, FR_WheelCollider.transform.position);
		}
		
		WheelHit hit2;
		float travelL2 = 1.0f;
		float travelR2 = 1.0f;
		
		bool groundedL2 = RL_WheelCollider.GetGroundHit(out hit2);
		if(groundedL2)
		{
			travelL2 = (-RL_WheelCollider.transform.InverseTransformPoint(hit2.point).y - RL_WheelCollider.radius)/RL_WheelCollider.suspensionDistance;
		}
		
		bool groundedR2 =RR_WheelCollider.GetGroundHit(out hit2);
		if (groundedR2)
		{
			travelR2 = (-RR_WheelCollider.transform.InverseTransformPoint(hit2.point).y - RR_WheelCollider.radius)/RR_WheelCollider.suspensionDistance;
		}
		
		var antiRollForce2 = (travelL2 - travelR2) * antiRollAmount;
		
		if (groundedL2) 
		{
			rigid.AddForceAtPosition (RL_WheelCollider.transform.up * -antiRollForce2, RL_WheelCollider.transform.position);
		}
		if (groundedR2) 
		{
			rigid.AddForceAtPosition (RR_WheelCollider.transform.up * antiRollForce2, RR_WheelCollider.transform.position);
		}

			// Adds extra yaw torque from steering when both rear wheels are grounded above 5 mph.
			if (groundedR2 && groundedL2 && currentSpeed > 5)
		{
			rigid.AddRelativeTorque (Vector3.up * steerInput * 5000);
		}
	}
	
	void ApplyDownforce()
	{
		// Downforce grows linearly with speed.
		rigid.AddForce (-transform.up * downforce * rigid.velocity.magnitude);
	}
	
	void Traction()
	{
		if (_propulsion == Propulsion.RWD)
		{
			WheelFrictionCurve fc = RL_WheelCollider.sidewaysFriction;
			// Traction 0–1 maps to sideways stiffness 1–2, applied only to the driven wheels.
			fc.stiffness = traction + 1f;
			RL_WheelCollider.sidewaysFriction = fc;
			RR_WheelCollider.sidewaysFriction = fc;
		}
		else if (_propulsion == Propulsion.FWD)
		{
			WheelFrictionCurve ffc = FL_WheelCollider.sidewaysFriction;
			ffc.stiffness = traction + 1f;
			FL_WheelCollider.sidewaysFriction = ffc;
			FR_WheelCollider.sidewaysFriction = ffc;
		} 
		else if (_propulsion == Propulsion.AWD) 
		{
			WheelFrictionCurve ffc = FL_WheelCollider.sidewaysFriction;
			WheelFrictionCurve fc = RL_WheelCollider.sidewaysFriction;
			ffc.stiffness = traction + 1f;
			fc.stiffness = traction + 1f;
			FL_WheelCollider.sidewaysFriction = ffc;
			FR_WheelCollider.sidewaysFriction = ffc;
			RL_WheelCollider.sidewaysFriction = fc;
			RR_WheelCollider.sidewaysFriction = fc;
		}
	}
	
	/// <summary>
	/// Stops early if any wheel is airborne, leaving currentRotation unchanged. Otherwise it turns
	/// the velocity by part of the yaw change since the last step: a 4° change with steerHelper 0.5
	/// rotates velocity by 1°. Changes of 10° or more, including a wrap from 359 to 0, are skipped.
	/// </summary>
	void SteerHelper()
	{	
		for (int i = 0; i < 4; i++)
		{
			WheelHit wheelhit;
			wheelcolliderList[i].GetGroundHit(out wheelhit);
			if (wheelhit.normal == Vector3.zero)
			{
				return;
			}
		}
		
		if (Mathf.Abs(currentRotation - transform.eulerAngles.y) < 10f)
		{
			float turnadjust = (transform.eulerAngles.y - currentRotation) * (steerHelper / 2f);
			Quaternion velRotation = Quaternion.AngleAxis(turnadjust, Vector3.up);
			rigid.velocity = velRotation * rigid.velocity;
		}
		currentRotation = transform.eulerAngles.y;
	}

	void OnCollisionEnter (Collision collision) 
	{
		if (collision.contacts.Length > 0)
		{
			// Any contact sets game_state to 2; the crash sound also needs enough impact speed and
			// a collider other than the parent.
			FG_UIFunctions_Game.game_state = 2;
			if (collision.relativeVelocity.magnitude > impactForce && crashSounds.Count > 0 && collision.contacts[0].thisCollider.gameObject.transform != transform.parent) 
			{				
				engineAudioSource.PlayOneShot (crashSounds[Random.Range (0, crashSounds.Count)]);
			}
		}
	}

	void OnTriggerStay(Collider collider)
	{
		if (collider.gameObject.name == "Area_Finish" && control_time <= 0)
		{
			// Folds each heading into 0–90 so facing either way counts the same: 350 becomes 170,
			// then 10, which is within 20 of an area at 0.
			float temp_angle_1 = Mathf.Abs (transform.rotation.eulerAngles.y) % 180;
			if (temp_angle_1 > 90) 
			{
				temp_angle_1 = 180 - temp_angle_1;
			}

			float temp_angle_2 = Mathf.Abs (finish_area.transform.rotation.eulerAngles.y) % 180;
			if (temp_angle_2 > 90) 
			{
				temp_angle_2 = 180 - temp_angle_2;
			}
			float temp_angle_3 = Mathf.Abs(temp_angle_1 - temp_angle_2);

			float temp_distance_x = Mathf.Abs (transform.position.x - finish_area.transform.position.x);
			float temp_distance_z = Mathf.Abs (transform.position.z - finish_area.transform.position.z);

			// Success needs alignment within 20 degrees, an offset under 0.8 on both x and z, and
			// a speed below 1 mph.
			if (temp_angle_3 < 20 && temp_distance_x < 0.8f && temp_distance_z < 0.8f && currentSpeed < 1) 
			{
				GameObject.Find ("Area_Finish_Model_1").GetComponent<MeshRenderer> ().materials [0].color = Color.green;
				GameObject.Find ("Area_Finish_Model_2").GetComponent<MeshRenderer> ().materials [0].color = Color.green;
				GameObject.Find ("Area_Finish_Model_3").GetComponent<MeshRenderer> ().materials [0].color = Color.green;
				GameObject.Find ("Area_Finish_Model_4").GetComponent<MeshRenderer> ().materials [0].color = Color.green;
				
				successful_angle = temp_angle_3;
				finish_state = true;
			} 
			else 
			{
				GameObject.Find ("Area_Finish_Model_1").GetComponent<MeshRenderer> ().materials [0].color = Color.red;
				GameObject.Find ("Area_Finish_Model_2").GetComponent<MeshRenderer> ().materials [0].color = Color.red;
				GameObject.Find ("Area_Finish_Model_3").GetComponent<MeshRenderer> ().materials [0].color = Color.red;
				GameObject.Find ("Area_Finish_Model_4").GetComponent<MeshRenderer> ().materials [0].color = Color.red;
				finish_state = false;
			}

			if (arrow_finish.activeInHierarchy == true) 
			{
				arrow_finish.SetActive (false);
			}
			control_time = 0.25f;
		}
	}

	void OnTriggerExit(Collider collider)
	{
		// Leaving the area resets the markers to yellow, clears finish_state and shows the arrow
		// again.
		if (collider.gameObject.name == "Area_Finish") 
		{
			GameObject.Find ("Area_Finish_Model_1").GetComponent<MeshRenderer> ().materials [0].color = Color.yellow;
			GameObject.Find ("Area_Finish_Model_2").GetComponent<MeshRenderer> ().materials [0].color = Color.yellow;
			GameObject.Find ("Area_Finish_Model_3").GetComponent<MeshRenderer> ().materials [0].color = Color.yellow;
			GameObject.Find ("Area_Finish_Model_4").GetComponent<MeshRenderer> ().materials [0].color = Color.yellow;
			finish_state = false;

			if (arrow_finish.activeInHierarchy == false) 
			{
				arrow_finish.SetActive (true);
			}
		}
	}

	void Slipstream()
	{
		// Casts three 20-unit rays forward from offsets of -1, 0 and +1 along world x; each ray
		// that hits a car adds 500, so up to three pushes per step. AngleAxis(0) leaves the
		// direction unchanged.
		Vector3 raycast_direction = transform.TransformDirection(new Vector3(0f, 0f, 1f));
		RaycastHit raycast_hit;

		if (Physics.Raycast (new Vector3 (transform.position.x - 1f, transform.position.y + slipstreamRayHeight, transform.position.z), Quaternion.AngleAxis (0f, transform.up) * raycast_direction, out raycast_hit, 20f)) 
		{
			if (raycast_hit.collider.transform.root.GetComponent<FG_Car_Controller> () && currentSpeed > 25 && motorInput > 0) 
			{
				rigid.AddForce (transform.forward * 500f);
			}
		}
		if (Physics.Raycast (new Vector3 (transform.position.x, transform.position.y + slipstreamRayHeight, transform.position.z), Quaternion.AngleAxis (0f, transform.up) * raycast_direction, out raycast_hit, 20f)) 
		{
			if (raycast_hit.collider.transform.root.GetComponent<FG_Car_Controller> () && currentSpeed > 25 && motorInput > 0) 
			{
				rigid.AddForce (transform.forward * 500f);
			}
		}
		if (Physics.Raycast (new Vector3 (transform.position.x + 1f, transform.position.y + slipstreamRayHeight, transform.position.z), Quaternion.AngleAxis (0f, transform.up) * raycast_direction, out raycast_hit, 20f)) 
		{
			if (raycast_hit.collider.transform.root.GetComponent<FG_Car_Controller> () && currentSpeed > 25 && motorInput > 0) 
			{
				rigid.AddForce (transform.forward * 500f);
			}
		}
	}

	/// <summary>
	/// Clears drive and steering input and holds every wheel with full brakePower; currentSpeed is
	/// still refreshed so ShiftGears keeps tracking speed.
	/// </summary>
	void Stop()
	{
		motorInput = 0;
		steerInput = 0;
		currentSpeed = CalculateSpeed();
		FL_WheelCollider.motorTorque = 0f;
		FR_WheelCollider.motorTorque = 0f;
		RL_WheelCollider.motorTorque = 0f;
		RR_WheelCollider.motorTorque = 0f;
		RL_WheelCollider.brakeTorque = brakePower;	
		RR_WheelCollider.brakeTorque = brakePower;
		FL_WheelCollider.brakeTorque = brakePower;	
		FR_WheelCollider.brakeTorque = brakePower;		
	}
}
