// Stand-in for the Unity engine (UnityEngine): Input, device state that EngineHost sets.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		internal static Vector3 mouse = new Vector3(0f, 0f, 0f);
		internal static bool mouseHeld;
		static bool mouseHeldLastFrame;
		static bool mouseDown;
		internal static Touch[] touchList = new Touch[0];
		internal static readonly List<KeyCode> keysUpNext = new List<KeyCode>();
		static readonly List<KeyCode> keysUp = new List<KeyCode>();

		internal static void Reset()
		{
			mouse = new Vector3(0f, 0f, 0f);
			mouseHeld = mouseHeldLastFrame = mouseDown = false;
			touchList = new Touch[0];
			keysUpNext.Clear();
			keysUp.Clear();
		}

		/// <summary>Start of a frame: whether the button went down since the last frame; keys released for this frame only.</summary>
		internal static void NextFrame()
		{
			mouseDown = mouseHeld && !mouseHeldLastFrame;
			mouseHeldLastFrame = mouseHeld;
			keysUp.Clear();
			keysUp.AddRange(keysUpNext);
			keysUpNext.Clear();
		}

		public static Vector3 mousePosition
		{
			get { return mouse; }
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && mouseHeld;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && mouseDown;
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return keysUp.Contains(key);
		}

		public static Touch[] touches
		{
			get { return (Touch[])touchList.Clone(); }
		}

		public static int touchCount
		{
			get { return touchList.Length; }
		}

		public static Touch GetTouch(int index)
		{
			return touchList[index];
		}
	}
}
