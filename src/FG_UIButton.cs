/*
 * Holds 1 in inputValue while the pointer is down on this object and 0 after release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FG_UIButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public float inputValue;

	public void OnPointerDown (PointerEventData eventData)
	{
		inputValue = 1f;
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		inputValue = 0f;
	}
}
