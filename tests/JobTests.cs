using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in and the scripts keep static state.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each job played through the example's level and commands, as the program plays it.
public class JobTests
{
	static FG_Car_Controller Car => GameObject.Find ("Game_Car_0").GetComponent<FG_Car_Controller> ();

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
		File.WriteAllText ("PlayerPrefs.txt", "upgrade_power_0=20\nupgrade_torque_0=10\n");
		try
		{
			Program.Start (false);
			var car = Play ("axis Vertical 1", "run 200");
			Assert.True (car.transform.position.z > 3f);
			Assert.Equal (2, car.currentGear);
			Assert.True (car.engineAudioSource.pitch > car.car_engine_start_pitch);

			Play ("axis Vertical 0", "run 20");
			Assert.True (Car.currentSpeed > 1f);
			Play ("run 280");
			Assert.True (Car.currentSpeed < 1f);

			Program.Start (false);
			Play ("axis Vertical 1", "run 200", "axis Vertical -1", "run 20");
			Assert.Equal (0f, Car.currentSpeed, 0.01f);
			Assert.True (Car.brakelightGroup.activeSelf);
		}
		finally
		{
			File.Delete ("PlayerPrefs.txt");
		}
	}
}
