// Stand-in for 2D Toolkit (tk2d): UI controls (button item, toggles, progress bar, scroll area, scrollbar, text input).
// They keep their state and raise their events; a test taps a button with tk2dUIItem.SimulateClick().
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	// The game's lock: while on, only items set to ignore it take clicks.
	static bool s_LockButton;
	bool m_IgnoreLock;
	GameObject m_SendMessageTarget;

	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;
	public event Action OnRelease;
	public event Action<tk2dUIItem> OnDownUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;
	public event Action<tk2dUIItem> OnDragUIItem;
	public event Action<tk2dUIItem> OnDropUIItem;

	// Kept only; the stand-in sends no messages.
	public GameObject sendMessageTarget { get { return m_SendMessageTarget; } set { m_SendMessageTarget = value; } }

	public static void SetLockButton(bool lockButton) { s_LockButton = lockButton; }
	public void SetIgnoreLock(bool ignoreLock) { m_IgnoreLock = ignoreLock; }

	// A press and release over the item: the UI manager's press (PressedUIItem, OnAnyPress), then OnDown, OnUp,
	// OnClick, OnClickUIItem, OnRelease. Nothing happens for an inactive or disabled item or while the lock holds it.
	// Returns whether the click was taken.
	public bool SimulateClick()
	{
		if (!enabled || !gameObject.activeInHierarchy || (s_LockButton && !m_IgnoreLock)) return false;
		tk2dUIManager manager = tk2dUIManager.Instance__NoCreate;
		if (manager != null) manager.Press(this);
		if (OnDown != null) OnDown();
		if (OnDownUIItem != null) OnDownUIItem(this);
		if (OnUp != null) OnUp();
		if (OnClick != null) OnClick();
		if (OnClickUIItem != null) OnClickUIItem(this);
		if (OnRelease != null) OnRelease();
		if (manager != null) manager.Release(this);
		return true;
	}

	// A drag that starts on the item (OnDragUIItem), and one that ends over it (OnDropUIItem): the game's drag and
	// drop between its lists and slots. Nothing happens for an inactive or disabled item.
	public bool SimulateDrag()
	{
		if (!enabled || !gameObject.activeInHierarchy) return false;
		if (OnDragUIItem != null) OnDragUIItem(this);
		return true;
	}

	public bool SimulateDrop()
	{
		if (!enabled || !gameObject.activeInHierarchy) return false;
		if (OnDropUIItem != null) OnDropUIItem(this);
		return true;
	}
}

public class tk2dUIBaseItemControl : MonoBehaviour
{
	tk2dUIItem m_UIItem;

	// The item that takes this control's clicks; unless set, the one on the same object.
	public tk2dUIItem uiItem
	{
		get { if (m_UIItem == null) m_UIItem = GetComponent<tk2dUIItem>(); return m_UIItem; }
		set
		{
			bool listening = enabled && gameObject.activeInHierarchy;
			if (listening) Unlisten();
			m_UIItem = value;
			if (listening) Listen();
		}
	}

	protected virtual void Listen() { }
	protected virtual void Unlisten() { }

	void OnEnable() { Listen(); }
	void OnDisable() { Unlisten(); }

	public static void ChangeGameObjectActiveState(GameObject go, bool isActive) { go.SetActive(isActive); }

	public static void ChangeGameObjectActiveStateWithNullCheck(GameObject go, bool isActive)
	{
		if (go != null) go.SetActive(isActive);
	}
}

// Clicking its item flips IsOn (a button in a group is not switched off by its own click); IsOn raises OnToggle on change.
public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
	bool isOn = true;
	internal bool m_InToggleGroup;

	public event Action<tk2dUIToggleButton> OnToggle;

	public bool IsOn
	{
		get { return isOn; }
		set
		{
			if (isOn == value) return;
			isOn = value;
			if (OnToggle != null) OnToggle(this);
		}
	}

	protected override void Listen() { if (uiItem != null) uiItem.OnClick += ButtonClick; }
	protected override void Unlisten() { if (uiItem != null) uiItem.OnClick -= ButtonClick; }

	void ButtonClick()
	{
		if (!m_InToggleGroup || !isOn) IsOn = !isOn;
	}
}

public class tk2dUIToggleControl : tk2dUIToggleButton
{
}

// One of ToggleBtns is on; setting SelectedIndex to another index switches the buttons and raises OnChange,
// as does turning a button on by clicking it.
public class tk2dUIToggleButtonGroup : MonoBehaviour
{
	tk2dUIToggleButton[] toggleBtns = new tk2dUIToggleButton[0];
	int selectedIndex;

	public event Action<tk2dUIToggleButtonGroup> OnChange;

	// The group's buttons, as set in the editor (a host sets them on a prefab).
	public tk2dUIToggleButton[] ToggleBtns { get { return toggleBtns; } set { toggleBtns = value ?? new tk2dUIToggleButton[0]; } }

	public int SelectedIndex
	{
		get { return selectedIndex; }
		set
		{
			if (selectedIndex == value) return;
			selectedIndex = value;
			ShowSelected();
			if (OnChange != null) OnChange(this);
		}
	}

	void Awake() { ShowSelected(); }

	void OnEnable()
	{
		foreach (tk2dUIToggleButton btn in toggleBtns)
		{
			if (btn == null) continue;
			btn.m_InToggleGroup = true;
			btn.OnToggle += ButtonToggle;
		}
	}

	void OnDisable()
	{
		foreach (tk2dUIToggleButton btn in toggleBtns)
			if (btn != null) btn.OnToggle -= ButtonToggle;
	}

	void ShowSelected()
	{
		for (int i = 0; i < toggleBtns.Length; i++)
			if (toggleBtns[i] != null) toggleBtns[i].IsOn = i == selectedIndex;
	}

	void ButtonToggle(tk2dUIToggleButton btn)
	{
		if (btn.IsOn) SelectedIndex = Array.IndexOf(toggleBtns, btn);
	}
}

public class tk2dUIProgressBar : MonoBehaviour
{
	float percent;

	// 0..1
	public float Value { get { return percent; } set { percent = Mathf.Clamp01(value); } }
}

// Value (0..1) is the scroll position; a change raises OnScroll.
public class tk2dUIScrollbar : MonoBehaviour
{
	float percent;

	public event Action<tk2dUIScrollbar> OnScroll;

	public float Value
	{
		get { return percent; }
		set
		{
			value = Mathf.Clamp01(value);
			if (percent == value) return;
			percent = value;
			if (OnScroll != null) OnScroll(this);
		}
	}

	public void SetScrollPercentWithoutEvent(float newScrollPercent) { percent = Mathf.Clamp01(newScrollPercent); }
}

// Value (0..1) is the scroll position over the part of ContentLength that does not fit in VisibleAreaLength;
// a change raises OnScroll and moves contentContainer (up for the Y axis, left for the X axis). Changing a
// length keeps the content where it was, in units.
public class tk2dUIScrollableArea : MonoBehaviour
{
	public enum Axes { XAxis, YAxis }

	float contentLength = 1;
	float visibleAreaLength = 1;
	public GameObject contentContainer;
	tk2dUIScrollbar m_ScrollBar;
	public Axes scrollAxes = Axes.YAxis;
	float percent;

	public event Action<tk2dUIScrollableArea> OnScroll;

	public tk2dUIScrollbar scrollBar { get { return m_ScrollBar; } set { m_ScrollBar = value; } }

	public float Value
	{
		get { return percent; }
		set
		{
			value = Mathf.Clamp01(value);
			if (percent != value)
			{
				percent = value;
				if (OnScroll != null) OnScroll(this);
			}
			if (m_ScrollBar != null) m_ScrollBar.SetScrollPercentWithoutEvent(percent);
			PlaceContent();
		}
	}

	public float ContentLength { get { return contentLength; } set { ChangeLengths(value, visibleAreaLength); } }
	public float VisibleAreaLength { get { return visibleAreaLength; } set { ChangeLengths(contentLength, value); } }

	void ChangeLengths(float newContent, float newVisible)
	{
		float offset = Mathf.Max(contentLength - visibleAreaLength, 0) * percent;
		float range = Mathf.Max(newContent - newVisible, 0);
		contentLength = newContent;
		visibleAreaLength = newVisible;
		Value = range > 0 ? offset / range : 0;
	}

	// Extent along the scroll axis of the renderers under contentContainer.
	public float MeasureContentLength()
	{
		if (contentContainer == null) return 0;
		bool any = false;
		float min = 0, max = 0;
		foreach (Renderer r in contentContainer.GetComponentsInChildren<Renderer>(true))
		{
			Bounds b = r.bounds;
			float lo = scrollAxes == Axes.XAxis ? b.min.x : b.min.y;
			float hi = scrollAxes == Axes.XAxis ? b.max.x : b.max.y;
			if (!any || lo < min) min = lo;
			if (!any || hi > max) max = hi;
			any = true;
		}
		return any ? max - min : 0;
	}

	void PlaceContent()
	{
		if (contentContainer == null) return;
		float offset = Mathf.Max(contentLength - visibleAreaLength, 0) * percent;
		Vector3 pos = contentContainer.transform.localPosition;
		if (scrollAxes == Axes.XAxis) pos.x = -offset;
		else pos.y = offset;
		contentContainer.transform.localPosition = pos;
	}
}

// Text (cut to maxCharacterLength) and focus. Clicking selectionBtn focuses it; there is no keyboard here, so
// OnTextChange (raised by typing in tk2d, not by setting Text) stays quiet.
public class tk2dUITextInput : MonoBehaviour
{
	public int maxCharacterLength = 30;
	tk2dUIItem m_SelectionBtn;
	string text = "";
	bool isSelected;

	public event Action<tk2dUITextInput> OnTextChange;

	public string Text
	{
		get { return text; }
		set
		{
			value = value ?? "";
			if (value.Length > maxCharacterLength) value = value.Substring(0, maxCharacterLength);
			text = value;
		}
	}

	// The button that focuses the field; unless set, the item on the same object.
	public tk2dUIItem selectionBtn
	{
		get { if (m_SelectionBtn == null) m_SelectionBtn = GetComponent<tk2dUIItem>(); return m_SelectionBtn; }
		set
		{
			bool listening = enabled && gameObject.activeInHierarchy;
			if (listening && selectionBtn != null) selectionBtn.OnClick -= Selected;
			m_SelectionBtn = value;
			if (listening && value != null) value.OnClick += Selected;
		}
	}

	public bool IsFocus { get { return isSelected; } }

	public void SetFocus() { SetFocus(true); }
	public void SetFocus(bool focus) { isSelected = focus; }

	void OnEnable() { if (selectionBtn != null) selectionBtn.OnClick += Selected; }
	void OnDisable() { if (selectionBtn != null) selectionBtn.OnClick -= Selected; }

	void Selected() { SetFocus(true); }
}
