/*
 * Keeps one car index shared by all instances, starting at 0.
 */
using UnityEngine;

public class FG_UIFunctions : MonoBehaviour 
{
	public static int selected_car = 0;
}
