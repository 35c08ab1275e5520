/*
 * Keeps shared gear and game state; Change_Gear flips gear from 1 to -1 and back.
 */
using UnityEngine;

public class FG_UIFunctions_Game : MonoBehaviour 
{
	public static int gear = 1;
	public static int game_state = 0;

	public void Change_Gear ()
	{
		gear = -gear;
	}
}
