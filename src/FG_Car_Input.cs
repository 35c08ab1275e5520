/*
 * Copies player input into the FG_Car_Controller on the same object every frame, from keyboard
 * axes or from on-screen buttons and a steering wheel, depending on inputType.
 */
using UnityEngine;

public class FG_Car_Input : MonoBehaviour 
{
	private FG_Car_Controller car_controller;
	public enum InputTypes {Desktop, Mobile};
	public InputTypes inputType;

	public FG_UIButton accelerate;
	public FG_UIButton brake;

	void Start()
	{
		car_controller = GetComponent<FG_Car_Controller>();
		FindUI();
	}

	void FindUI()
	{
		// The buttons are looked up by name only when some FG_UIButton exists in the scene.
		if (FindObjectOfType(typeof(FG_UIButton)))
		{
			accelerate = GameObject.Find("Button_Accelerate").GetComponent<FG_UIButton>();
			brake = GameObject.Find("Button_Brake").GetComponent<FG_UIButton>();
		}
	}
	

	void Update () 
	{
		switch (inputType)
		{
			case InputTypes.Desktop:
				DesktopControl();
				break;
		
			case InputTypes.Mobile:
				MobileControl();
				break;
		}
	}

	void DesktopControl()
	{
		car_controller.steerInput = Mathf.Clamp(Input.GetAxis("Horizontal"), -1f, 1f);
		// One axis is split in two: a value of -0.6 gives motor 0 and brake 0.6.
		car_controller.motorInput = Mathf.Clamp01(Input.GetAxis("Vertical"));
		car_controller.brakeInput = Mathf.Clamp01(-Input.GetAxis("Vertical"));
	}

	void MobileControl()
	{
		car_controller.motorInput = accelerate.inputValue;
		car_controller.brakeInput = brake.inputValue;
		// The wheel angle is negated and divided by 500 without clamping: 250 gives -0.5.
		car_controller.steerInput = -FG_Steering_Wheel.wheelAngle / 500;
	}
}
