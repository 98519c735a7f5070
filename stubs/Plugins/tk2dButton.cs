// Stand-in for 2D Toolkit: tk2dButton raises its events when pressed (by the host or a test) while enabled and active.
using UnityEngine;

public class tk2dButton : MonoBehaviour
{
	public delegate void ButtonHandlerDelegate(tk2dButton source);

	public Camera viewCamera;

	public event ButtonHandlerDelegate ButtonDownEvent;
	public event ButtonHandlerDelegate ButtonUpEvent;
	public event ButtonHandlerDelegate ButtonPressedEvent;

	// A tap on the button: down, up, then pressed.
	public void Press()
	{
		if (CanPress() && ButtonDownEvent != null)
			ButtonDownEvent(this);
		if (CanPress() && ButtonUpEvent != null)
			ButtonUpEvent(this);
		if (CanPress() && ButtonPressedEvent != null)
			ButtonPressedEvent(this);
	}

	bool CanPress()
	{
		return enabled && gameObject.activeInHierarchy;
	}
}
