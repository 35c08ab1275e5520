// The start: does the engine's part for the game's scripts. It builds the two scenes in code (art as
// blank placeholders), plays frames, takes input as text commands and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Program
{
	/// <summary>
	/// Button names the click command calls; Level refills them on each load with that load's
	/// components, and no objects of these names exist.
	/// </summary>
	public static Dictionary<string, Action> clicks = new Dictionary<string, Action> ();
	/// <summary>
	/// Frames run since the last Start, counted in the run loop and printed by State.
	/// </summary>
	static int frame;
	/// <summary>
	/// Held directly because GameObject.Find skips inactive objects, yet State must report whether
	/// these are on.
	/// </summary>
	static GameObject arrow, camera_back;
	static Transform view;
	/// <summary>
	/// i = 0 gives (0, 1, 0.5), i = 7 about (0.5, 0.5, 0.5), i = 14 gives (1, 0, 0.5); both cars
	/// share this array.
	/// </summary>
	static Color[] colours = Enumerable.Range (0, 15).Select (i => new Color (i / 14f, 1f - i / 14f, 0.5f)).ToArray ();

	public static void Main (string[] args)
	{
		Start (args.Contains ("mobile"));
		string line;
		while ((line = Console.ReadLine ()) != null)
		{
			if (Command (line) is string said)
			{
				Console.WriteLine (said);
			}
		}
	}

	public static void Start (bool mobile)
	{
		// Index 0 builds the splash scene, index 1 the driving scene.
		Engine.levels = new List<Action> { () => new GameObject ("Splash").AddComponent<FG_Nordanor> (), () => Level (mobile) };
		// Axes live in a static dictionary, so without this an input held in an earlier game, such
		// as Vertical 1, would carry over.
		Input.axes.Clear ();
		// Lets Number read and State print decimals with a dot on any locale.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		frame = 0;
		// Only marks level 0 pending; the first frame run clears the object list and builds it.
		Application.LoadLevel (0);
	}

	static void Level (bool mobile)
	{
		// Only this car takes input; the parked one stands 40 ahead on the same line.
		var car = Car ("Game_Car_0", 0f);
		car.GetComponent<FG_Car_Controller> ().controllable = true;
		car.AddComponent<FG_Car_Input> ().inputType = mobile ? FG_Car_Input.InputTypes.Mobile : FG_Car_Input.InputTypes.Desktop;
		Car ("Parked_Car", 40f);

		// Trigger centred at z = 20; the car's box overlaps it while its centre is within 2.5 in x
		// and 5.25 in z of that point, half the summed sizes.
		var bay = new GameObject ("Area_Finish").AddComponent<BoxCollider> ();
		bay.transform.position = new Vector3 (0f, 0f, 20f);
		bay.size = new Vector3 (3f, 2f, 6f);
		bay.isTrigger = true;
		for (int i = 1; i <= 4; i++)
		{
			new GameObject ("Area_Finish_Model_" + i).AddComponent<MeshRenderer> ().materials = new[] { new Material { color = Color.yellow } };
		}
		arrow = new GameObject ("FG_Arrow");

		new GameObject ("Button_Accelerate").AddComponent<FG_UIButton> ();
		new GameObject ("Button_Brake").AddComponent<FG_UIButton> ();
		new GameObject ("Steering_Wheel").AddComponent<FG_Steering_Wheel> ();
		var modes = Enumerable.Range (0, 3).Select (i => new GameObject ("Camera_Mode_" + i)).ToArray ();
		foreach (var mode in modes)
		{
			mode.AddComponent<UnityEngine.UI.Image> ();
		}

		var camera = new GameObject ("Main Camera");
		view = camera.transform;
		view.position = new Vector3 (0f, 6f, -5f);
		camera.AddComponent<Camera> ();
		var orbit = camera.AddComponent<MouseOrbitImproved> ();
		orbit.target = car.transform;
		// The engine sends no Start or Update to a disabled behaviour, so the orbit stays idle
		// until enabled.
		orbit.enabled = false;
		// Starts inactive, so GameObject.Find cannot see it until it is switched on; the same
		// holds for the arrows below.
		camera_back = new GameObject ("Camera_Back");
		camera_back.SetActive (false);
		var arrows = new GameObject ("Free_Camera_Arrows");
		arrows.SetActive (false);
		var follow = camera.AddComponent<FG_Camera> ();
		follow.camera_back = camera_back;
		follow.camera_back_positions = new[] { new Vector3 (0f, 2f, -3f) };
		follow.free_camera_arrows = arrows;
		follow.c_mode_0 = modes[0];
		follow.c_mode_1 = modes[1];
		follow.c_mode_2 = modes[2];
		follow.c_mode_selected_color = Color.green;
		follow.c_mode_passive_color = Color.white;

		clicks["Button_Camera"] = follow.Change_Camera;
		clicks["Button_Gear"] = new GameObject ("Canvas").AddComponent<FG_UIFunctions_Game> ().Change_Gear;
	}

	/// <summary>
	/// Builds a 1000 kg body with a 2 by 1.5 by 4.5 box, four wheel models and colliders as
	/// children, and an inactive brake-light child, all handed to a new controller.
	/// </summary>
	static GameObject Car (string name, float z)
	{
		var car = new GameObject (name);
		car.transform.position = new Vector3 (0f, 0f, z);
		car.AddComponent<Rigidbody> ().mass = 1000f;
		car.AddComponent<BoxCollider> ().size = new Vector3 (2f, 1.5f, 4.5f);
		car.AddComponent<MeshRenderer> ().materials = new[] { new Material () };
		car.AddComponent<FG_Car_Color> ().colors = colours;
		var wheels = new Transform[4];
		var colliders = new WheelCollider[4];
		for (int i = 0; i < 4; i++)
		{
			// Front left, front right, rear left, rear right.
			var position = new Vector3 (i % 2 == 0 ? -0.8f : 0.8f, 0.35f, i < 2 ? 1.4f : -1.4f);
			// With the collider centre at y 0.35, radius 0.35 and suspension 0.1, the wheel counts
			// as grounded on the plane y = 0; front and rear sit 2.8 apart.
			wheels[i] = Child (name + "_Wheel_" + i, car, position).transform;
			colliders[i] = Child (name + "_WheelCollider_" + i, car, position).AddComponent<WheelCollider> ();
			colliders[i].radius = 0.35f;
		}
		var lights = Child (name + "_Brake_Lights", car, Vector3.zero);
		lights.SetActive (false);

		// AddComponent sends Awake at once, before the fields below are set; Start comes on the
		// first frame, after all of them.
		var controller = car.AddComponent<FG_Car_Controller> ();
		controller.FL_Wheel = wheels[0];
		controller.FR_Wheel = wheels[1];
		controller.RL_Wheel = wheels[2];
		controller.RR_Wheel = wheels[3];
		controller.FL_WheelCollider = colliders[0];
		controller.FR_WheelCollider = colliders[1];
		controller.RL_WheelCollider = colliders[2];
		controller.RR_WheelCollider = colliders[3];
		controller.gearRatio = new[] { 2f, 4f, 8f, 15f, 25f, 40f };
		controller.engineAudioSource = car.AddComponent<AudioSource> ();
		controller.engineSound = new AudioClip { name = "engine" };
		controller.crashSounds.Add (new AudioClip { name = "crash" });
		controller.brakelightGroup = lights;
		controller.canSlipstream = true;
		return car;
	}

	static GameObject Child (string name, GameObject parent, Vector3 localPosition)
	{
		var child = new GameObject (name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = localPosition;
		return child;
	}

	// Reads one command; returns the state line after `run`, a complaint for a line it can't read.
	public static string Command (string line)
	{
		// Extra spaces are dropped; an empty line gives no first word, matches no case and is
		// rejected.
		var words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		var target = words.Length > 1 ? GameObject.Find (words[1]) : null;
		float x = 0f, y = 0f;
		switch (words.FirstOrDefault ())
		{
			// The words between the verb and the value form the name: "axis Mouse X 1" sets "Mouse
			// X" to 1.
			case "axis" when words.Length > 2 && Number (words[^1], out x):
				Input.axes[string.Join (' ', words[1..^1])] = x;
				return null;
			case "run" when words.Length == 2 && int.TryParse (words[1], out int frames):
				for (int i = 0; i < frames; i++, frame++)
				{
					Engine.Frame ();
				}
				return State ();
			case "click" when words.Length == 2 && clicks.ContainsKey (words[1]):
				clicks[words[1]] ();
				return null;
			// The target must be active and hold a component implementing the handler, or the line
			// is rejected.
			case "down" when words.Length == 2 && target?.GetComponent<IPointerDownHandler> () is IPointerDownHandler down:
				down.OnPointerDown (new PointerEventData ());
				return null;
			case "up" when words.Length == 2 && target?.GetComponent<IPointerUpHandler> () is IPointerUpHandler up:
				up.OnPointerUp (new PointerEventData ());
				return null;
			case "drag" when words.Length == 4 && Number (words[2], out x) && Number (words[3], out y) && target?.GetComponent<IDragHandler> () is IDragHandler drag:
				drag.OnDrag (new PointerEventData { position = new Vector2 (x, y) });
				return null;
		}
		return "can't read: " + line;
	}

	static bool Number (string word, out float value) => float.TryParse (word, out value);

	static string State ()
	{
		var car = GameObject.Find ("Game_Car_0");
		// Before the level loads there is no car, only the splash.
		if (!car)
		{
			return $"frame {frame}: splash";
		}
		var c = car.GetComponent<FG_Car_Controller> ();
		return $"frame {frame} | car {car.transform.position} yaw {car.transform.eulerAngles.y:F1} speed {c.currentSpeed:F1} mph gear {c.currentGear} pitch {c.engineAudioSource.pitch:F2}"
			+ $" | torque {c.RL_WheelCollider.motorTorque:F0} brake {c.RL_WheelCollider.brakeTorque:F0} steer {c.FL_WheelCollider.steerAngle:F1} reversing {c.reversing}"
			+ $" | gear {FG_UIFunctions_Game.gear} game_state {FG_UIFunctions_Game.game_state} | finish {FG_Car_Controller.finish_state} angle {FG_Car_Controller.successful_angle:F1}"
			+ $" | bay {GameObject.Find ("Area_Finish_Model_1").GetComponent<MeshRenderer> ().materials[0].color} arrow {arrow.activeSelf}"
			+ $" | camera {FG_Camera.camera_mode} {view.position} back {camera_back.activeSelf} | colour {car.GetComponent<Renderer> ().materials[0].color} | sound {c.engineAudioSource.lastPlayed?.name}";
	}
}
