// Stand-in for the Unity engine (UnityEngine.dll): input (nothing is pressed but what a test gives: a tap on the screen, Player.TapScreen, and a finger, Player.Finger/Lift, one mouse button 0), IMGUI events and immediate-mode GUI that draws nothing.
using System;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Tab = 9, Return = 13, V = 118, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, LeftControl = 306, Mouse0 = 323
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// A finger (Player.Finger, Player.Lift) and a tap (Player.TapScreen) are a press of the mouse's button 0 at the finger's
		// position, read through the button and through its key (KeyCode.Mouse0) alike.
		internal static Vector3 s_Finger;
		internal static bool s_FingerOn, s_Held, s_Pressed, s_Lifted;
		public static Vector3 mousePosition { get { return s_Finger; } }
		public static bool anyKey { get { return false; } }
		public static string inputString { get { return ""; } }
		public static int touchCount { get { return 0; } }
		// Unity throws for an index past touchCount; with no touches every index is past it.
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
		public static bool GetKey(KeyCode key) { return key == KeyCode.Mouse0 && s_Held; }
		public static bool GetKeyDown(KeyCode key) { return key == KeyCode.Mouse0 && s_Pressed; }
		public static bool GetKeyUp(KeyCode key) { return key == KeyCode.Mouse0 && s_Lifted; }
		public static bool GetMouseButton(int button) { return button == 0 && s_Held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_Pressed; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_Lifted; }
		public static float GetAxis(string name) { return 0f; }
	}

	// Unity 4 kept the old lowercase names beside the new ones.
	public enum EventType
	{
		MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8,
		DragUpdated = 9, DragPerform = 10, DragExited = 15, Ignore = 11, Used = 12, ValidateCommand = 13, ExecuteCommand = 14, ContextClick = 16,
		mouseDown = 0, mouseUp = 1, mouseDrag = 3, keyDown = 4, keyUp = 5, repaint = 7, layout = 8, used = 12
	}

	// There are no input events: the current event is always an ignored one.
	public class Event
	{
		static readonly Event s_None = new Event { type = EventType.Ignore };
		public static Event current { get { return s_None; } }
		public EventType type;
		public KeyCode keyCode;
		public bool control;
	}

	// Immediate-mode GUI: nothing is drawn and no button is ever clicked.
	public static class GUI
	{
		public static bool Button(Rect position, string text) { return false; }
		public static string TextArea(Rect position, string text) { return text; }
	}

	public class GUIUtility
	{
		// Internal in Unity 4 too; the game reaches it by reflection (NonPublic).
		internal static string systemCopyBuffer { get; set; } = "";
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	// There is no on-screen keyboard: an opened one is at once done, with the text it was given.
	public class TouchScreenKeyboard
	{
		public string text;
		public bool active;
		public bool done = true;
		TouchScreenKeyboard(string text) { this.text = text ?? ""; }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection) { return new TouchScreenKeyboard(text); }
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType type, bool autocorrection, bool multiline, bool secure) { return new TouchScreenKeyboard(text); }
	}
}
