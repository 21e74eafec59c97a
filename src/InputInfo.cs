/*
 * Mutable copy of one touch, filled in place from a Touch or from another InputInfo, so
 * preallocated array slots and stored copies can be refreshed without new allocations.
 */
using UnityEngine;

public struct InputInfo
{
	public Vector2 position;
	public Vector2 deltaPosition;
	public float deltaTime;
	public int id;
	public int pressCount;
	public TouchPhase phase;
	public IButton clickedButton;
	
	public void InitInputFromTouch(Touch touch)
	{
		position.Set(touch.position.x, touch.position.y);
		deltaPosition.Set(touch.deltaPosition.x, touch.deltaPosition.y);
		deltaTime = touch.deltaTime;
		id = touch.fingerId;
		pressCount = touch.tapCount;
		phase = touch.phase;
		
		// A fresh touch never carries a claiming button, whereas Set copies clickedButton across.
		clickedButton = null;
	}
	
	public void Set(InputInfo otherInput)
	{
		position.Set(otherInput.position.x, otherInput.position.y);
		deltaPosition.Set(otherInput.deltaPosition.x, otherInput.deltaPosition.y);
		deltaTime = otherInput.deltaTime;
		id = otherInput.id;
		pressCount = otherInput.pressCount;
		phase = otherInput.phase;
		clickedButton = otherInput.clickedButton;
	}
}
