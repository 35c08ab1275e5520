using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in and the scripts keep static state.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each job played through the example's level and commands, as the program plays it.
public class JobTests : IDisposable
{
	static FG_Car_Controller Car => GameObject.Find ("Game_Car_0").GetComponent<FG_Car_Controller> ();

	// The statics that outlive a level go back to a fresh game's.
	public void Dispose ()
	{
		File.Delete ("PlayerPrefs.txt");
		FG_UIFunctions_Game.gear = 1;
		FG_UIFunctions_Game.game_state = 0;
		FG_Camera.camera_mode = 0;
	}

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
			car.transform.rotation = Quaternion.Euler (0f, 180f, 0f);
			GameObject.Find ("Parked_Car").transform.position = new Vector3 (0f, 0f, -40f);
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
}
