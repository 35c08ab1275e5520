/*
 * Turns pointer drags around this object's position into a shared wheelAngle and a matching Z
 * rotation; each drag adds the angle change since the last event, and release returns everything
 * to 0.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FG_Steering_Wheel : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
{
	public static float wheelAngle = 0f;

	private float pointer_angle;

	public void OnPointerDown (PointerEventData eventData)
	{
		pointer_angle = Pointer_Angle (eventData);
	}

	public void OnDrag (PointerEventData eventData)
	{
		// Turns by the change of the pointer's angle around the centre, counter-clockwise positive.
		float angle = Pointer_Angle (eventData);
		// DeltaAngle takes the short way round: 170 to -170 adds 20, not -340.
		wheelAngle = Mathf.Clamp (wheelAngle + Mathf.DeltaAngle (pointer_angle, angle), -500f, 500f);
		pointer_angle = angle;
		transform.rotation = Quaternion.Euler (0, 0, wheelAngle);
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		wheelAngle = 0f;
		transform.rotation = Quaternion.identity;
	}

	float Pointer_Angle (PointerEventData eventData)
	{
		return Mathf.Atan2 (eventData.position.y - transform.position.y, eventData.position.x - transform.position.x) * Mathf.Rad2Deg;
	}
}
