/*
 * Plays the example's scene through Program.Start and Program.Command, as the console would, and
 * checks the cars, controls, camera and finish bay afterwards. The Start helper writes the
 * upgrades to PlayerPrefs.txt, builds a new game and runs two frames; Play sends commands and
 * fails the test on any complaint. Dispose puts the shared statics and the prefs file back after
 * each test, since Program.Start resets neither.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in and the scripts keep static state.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each job played through the example's level and commands, as the program plays it.
public class JobTests : IDisposable
{
	/// <summary>
	/// Looked up by name on each use, so it follows the car of the latest Start.
	/// </summary>
	static FG_Car_Controller Car => GameObject.Find ("Game_Car_0").GetComponent<FG_Car_Controller> ();

	// The statics that outlive a level go back to a fresh game's.
	public void Dispose ()
	{
		// Start writes this file in the working directory; deleting it keeps one test's upgrades
		// from reaching the next.
		File.Delete ("PlayerPrefs.txt");
		FG_UIFunctions_Game.gear = 1;
		FG_UIFunctions_Game.game_state = 0;
		FG_Camera.camera_mode = 0;
	}

	/// <summary>
	/// Two frames: the first builds the splash, and by the second the level stands, as the first
	/// test checks.
	/// </summary>
	static FG_Car_Controller Start (string prefs, bool mobile = false)
	{
		File.WriteAllText ("PlayerPrefs.txt", prefs);
		Program.Start (mobile);
		return Play ("run 2");
	}

	static FG_Car_Controller Play (params string[] commands)
	{
		foreach (var command in commands)
		{
			// Accepted commands other than run return null, hence the ?? fallback.
			Assert.DoesNotContain ("can't read", Program.Command (command) ?? "");
		}
		return Car;
	}

	[Fact]
	public void Start_goes_through_the_splash_to_the_level ()
	{
		Program.Start (false);
		Assert.Equal ("frame 1: splash", Program.Command ("run 1"));
		Assert.Contains ("sound engine", Program.Command ("run 1"));
		Assert.Null (GameObject.Find ("Splash"));
	}

	[Fact]
	public void Keyboard_throttle_drives_and_shifts_up_then_the_car_coasts_or_brakes_to_a_halt ()
	{
		var car = Start ("upgrade_power_0=20\nupgrade_torque_0=10\n");
		Play ("axis Vertical 1", "run 200");
		Assert.True (car.transform.position.z > 3f);
		Assert.Equal (2, car.currentGear);
		Assert.True (car.engineAudioSource.pitch > car.car_engine_start_pitch);

		Play ("axis Vertical 0", "run 20");
		Assert.True (car.currentSpeed > 1f);
		Play ("run 280");
		Assert.True (car.currentSpeed < 1f);

		car = Start ("upgrade_power_0=20\nupgrade_torque_0=10\n");
		Play ("axis Vertical 1", "run 200", "axis Vertical -1", "run 20");
		// The stub's brake only slows the speed towards zero and never reverses it, so braking
		// alone halts the car at exactly 0.
		Assert.Equal (0f, car.currentSpeed, 0.01f);
		Assert.True (car.brakelightGroup.activeSelf);
	}

	[Fact]
	public void Past_the_last_gear_threshold_the_pitch_still_rises ()
	{
		var car = Start ("upgrade_power_0=1000\nupgrade_torque_0=1000\n");
		Play ("axis Vertical 1", "run 40");
		float pitch = car.engineAudioSource.pitch;
		Play ("run 10");
		Assert.True (car.currentSpeed > 40f);
		Assert.True (car.engineAudioSource.pitch > pitch);
	}

	[Fact]
	public void Drafting_behind_a_car_pushes_along_the_own_heading ()
	{
		float[] speeds = new float[2];
		for (int i = 0; i < 2; i++)
		{
			// Both cars turned to head -z, one behind the other.
			var car = Start ("upgrade_power_0=300\nupgrade_torque_0=300\n");
			// Yaw 180 points the car's forward along -z, and the parked car moved to z = -40 lies
			// ahead of it.
			car.transform.rotation = Quaternion.Euler (0f, 180f, 0f);
			GameObject.Find ("Parked_Car").transform.position = new Vector3 (0f, 0f, -40f);
			// The same run twice, first with slipstream allowed, then without; only the first may
			// gain from drafting.
			car.canSlipstream = i == 0;
			speeds[i] = Play ("axis Vertical 1", "run 140").currentSpeed;
		}
		Assert.True (speeds[0] > speeds[1] + 1f);
	}

	[Fact]
	public void Running_into_the_parked_car_ends_the_game_with_a_crash_clip_only_when_hard ()
	{
		var car = Start ("upgrade_power_0=300\nupgrade_torque_0=300\n");
		Play ("axis Vertical 1", "run 160");
		Assert.Equal (2, FG_UIFunctions_Game.game_state);
		Assert.Equal ("crash", car.engineAudioSource.lastPlayed.name);
		Assert.Equal ("engine", car.engineAudioSource.clip.name);

		// No upgrades: the boost alone brings the car to a touch under impactForce.
		FG_UIFunctions_Game.game_state = 0;
		car = Start ("");
		Play ("axis Vertical 1", "run 1400");
		Assert.Equal (2, FG_UIFunctions_Game.game_state);
		Assert.Equal ("engine", car.engineAudioSource.lastPlayed.name);
	}

	[Fact]
	public void On_screen_pedals_drive_and_brake_and_the_wheel_steers_until_let_go ()
	{
		var car = Start ("upgrade_power_0=20\nupgrade_torque_0=10\n", true);
		Play ("down Button_Accelerate", "run 100");
		Assert.True (car.currentSpeed > 1f);

		Play ("down Steering_Wheel", "drag Steering_Wheel 0 100", "run 2");
		// The wheel sits at the origin, so pressing with a zero position reads angle 0 and
		// dragging to (0, 100) reads 90, turning wheelAngle to 90.
		Assert.Equal (-90f / 500f, car.steerInput, 3);
		Assert.True (car.FL_WheelCollider.steerAngle < 0f);
		Play ("up Steering_Wheel", "run 1");
		// Letting go puts wheelAngle back to 0.
		Assert.Equal (0f, car.steerInput);

		Play ("up Button_Accelerate", "down Button_Brake", "run 20");
		Assert.Equal (0f, car.motorInput);
		Assert.Equal (1f, car.brakeInput);
		Assert.Equal (0f, car.currentSpeed, 0.01f);
	}

	[Fact]
	public void Reverse_gear_drives_backwards_with_the_rear_view_until_geared_back ()
	{
		var car = Start ("upgrade_power_0=20\nupgrade_torque_0=10\n");
		Play ("click Button_Gear", "axis Vertical 1", "run 100");
		Assert.Equal (-1, FG_UIFunctions_Game.gear);
		Assert.True (car.transform.position.z < -0.5f);
		// Find sees Camera_Back only while it is active, so this checks the rear view is on.
		Assert.NotNull (GameObject.Find ("Camera_Back"));

		Play ("click Button_Gear", "run 1");
		Assert.Equal (1, FG_UIFunctions_Game.gear);
		Assert.Null (GameObject.Find ("Camera_Back"));
	}

	[Fact]
	public void Stopping_straight_in_the_bay_turns_it_green_moving_turns_it_red_and_leaving_yellow ()
	{
		static Color Bay () => GameObject.Find ("Area_Finish_Model_1").GetComponent<MeshRenderer> ().materials[0].color;
		Start ("upgrade_power_0=100\nupgrade_torque_0=100\n");
		// Throttle for 183 frames then -1 for 40 leaves the car stopped inside the bay's trigger.
		Play ("axis Vertical 1", "run 183", "axis Vertical -1", "run 40");
		Assert.Equal (Color.green, Bay ());
		Assert.True (FG_Car_Controller.finish_state);
		Assert.Null (GameObject.Find ("FG_Arrow"));

		Play ("axis Vertical 1", "run 40");
		Assert.Equal (Color.red, Bay ());
		Assert.False (FG_Car_Controller.finish_state);

		Play ("run 80");
		Assert.Equal (Color.yellow, Bay ());
		Assert.NotNull (GameObject.Find ("FG_Arrow"));
	}

	/// <summary>
	/// Checks the shared camera mode and that only that mode's image is green, the colours Level
	/// gave FG_Camera.
	/// </summary>
	static void Highlighted (int mode)
	{
		Assert.Equal (mode, FG_Camera.camera_mode);
		for (int i = 0; i < 3; i++)
		{
			Assert.Equal (i == mode ? Color.green : Color.white, GameObject.Find ("Camera_Mode_" + i).GetComponent<UnityEngine.UI.Image> ().color);
		}
	}

	[Fact]
	public void Camera_follows_behind_and_cycles_its_modes_which_outlive_a_reload ()
	{
		var car = Start ("upgrade_power_0=20\nupgrade_torque_0=10\n");
		var view = GameObject.Find ("Main Camera").transform;
		Play ("axis Vertical 1", "run 200");
		Assert.True (view.position.z < car.transform.position.z - 3f);
		Assert.Equal (car.transform.position.x, view.position.x, 0.01f);
		Highlighted (0);

		Play ("axis Vertical 0", "click Button_Camera", "run 1");
		Highlighted (1);
		Play ("click Button_Camera", "axis Mouse X 1", "run 10", "axis Mouse X 0");
		Highlighted (2);
		Assert.NotNull (GameObject.Find ("Free_Camera_Arrows"));
		Assert.True (view.position.x < car.transform.position.x - 1f);

		// Reloads the driving scene without the splash; camera_mode is static, so mode 2 survives
		// into the new objects.
		Application.LoadLevel (1);
		Play ("run 2");
		Highlighted (2);
		Assert.NotNull (GameObject.Find ("Free_Camera_Arrows"));
		Play ("click Button_Camera", "run 1");
		Highlighted (0);
		Assert.Null (GameObject.Find ("Free_Camera_Arrows"));

		// With no car to follow yet, the camera waits for one.
		var follow = GameObject.Find ("Main Camera").GetComponent<FG_Camera> ();
		// With no target and the car inactive for one frame, the camera has nothing to follow; the
		// next frame, with the car active again, must give it that car.
		follow.target = null;
		car = Car;
		car.gameObject.SetActive (false);
		// Not through Play, whose closing Car lookup would find no active car and fail.
		Program.Command ("run 1");
		car.gameObject.SetActive (true);
		Play ("run 1");
		Assert.Same (car.transform, follow.target);
	}

	[Fact]
	public void The_body_takes_one_of_the_colours ()
	{
		var car = Start ("");
		Assert.Contains (car.GetComponent<Renderer> ().materials[0].color, car.GetComponent<FG_Car_Color> ().colors);
	}

	[Fact]
	public void Upgrades_set_the_engine_torque_and_the_steer_angle ()
	{
		var car = Start ("upgrade_power_0=30\nupgrade_torque_0=45\nupgrade_handling_0=50\n");
		Assert.Equal (185f, car.engineTorque);
		Assert.Equal (39f, car.maxSteerAngle);
	}

	// The rules the jobs rest on.

	[Fact]
	public void Steering_turns_the_car_and_narrows_with_speed ()
	{
		var car = Start ("upgrade_power_0=100\nupgrade_torque_0=100\nupgrade_handling_0=50\n");
		Play ("axis Horizontal 1", "run 2");
		Assert.Equal (39f, car.FL_WheelCollider.steerAngle, 0.01f);
		Play ("axis Vertical 1", "run 100");
		Assert.InRange (car.FL_WheelCollider.steerAngle, 19.5f, 38.9f);
		// A yaw of 10 to 180 degrees means the heading swung from +z towards +x.
		Assert.InRange (car.transform.eulerAngles.y, 10f, 180f);
	}

	[Fact]
	public void Speed_is_held_at_topSpeed ()
	{
		var car = Start ("upgrade_power_0=1000\nupgrade_torque_0=1000\n");
		// Set after the two frames in which the controller was created and started.
		car.topSpeed = 30f;
		Play ("axis Vertical 1", "run 60");
		Assert.InRange (car.currentSpeed, 28f, 32f);
	}

	[Fact]
	public void The_drive_layout_chooses_the_wheels_that_get_torque ()
	{
		foreach (var layout in new[] { FG_Car_Controller.Propulsion.RWD, FG_Car_Controller.Propulsion.FWD, FG_Car_Controller.Propulsion.AWD })
		{
			var car = Start ("upgrade_power_0=20\nupgrade_torque_0=10\n");
			car._propulsion = layout;
			Play ("axis Vertical 1", "run 2");
			Assert.Equal (layout != FG_Car_Controller.Propulsion.RWD, car.FL_WheelCollider.motorTorque > 0f && car.FR_WheelCollider.motorTorque > 0f);
			Assert.Equal (layout != FG_Car_Controller.Propulsion.FWD, car.RL_WheelCollider.motorTorque > 0f && car.RR_WheelCollider.motorTorque > 0f);
		}
	}

	[Fact]
	public void A_car_that_is_not_controllable_is_held_braked ()
	{
		var car = Start ("upgrade_power_0=100\nupgrade_torque_0=100\n");
		Play ("axis Vertical 1", "run 100");
		car.controllable = false;
		Play ("run 5");
		float z = car.transform.position.z;
		Play ("run 50");
		// Exact equality: once braking slows the stub's speed to zero it stays zero, and the
		// position stops changing.
		Assert.Equal (z, car.transform.position.z);
		Assert.Equal (0f, car.RL_WheelCollider.motorTorque);
		Assert.Equal (car.brakePower, car.FL_WheelCollider.brakeTorque);
	}
}
