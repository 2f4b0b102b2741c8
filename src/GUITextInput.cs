using UnityEngine;
using DG.Tweening;
using System.Text;
using System.Collections;

[AddComponentMenu("2D Toolkit/UI/GUITextInput"), ExecuteInEditMode]
public class GUITextInput : MonoBehaviour
{
	/// <summary>
	/// Touch Screen Button for focusing on the text input
	/// </summary>
	public tk2dUIItem selectionBtn;
	
	/// <summary>
	/// Text Mesh that is used for the Users input
	/// </summary>
	public TextMesh inputLabel;

	/// <summary>
	/// Use Smart Text Mesh when the input text includes word wrapping
	/// Otherwise it would not wrap the word being inserted
	/// </summary>
	public SmartTextMesh smartTextMesh;

	/// <summary>
	/// Place holder text OR previous text if the text was not
	/// </summary>
	public TextMesh emptyDisplayLabel;

	/// <summary>
	/// The game object holding the text input when it is not focused on
	/// </summary>
	public GameObject unSelectedStateGO;

	/// <summary>
	/// The game object holding the text input when it is focused on
	/// </summary>
	public GameObject selectedStateGO;

	/// <summary>
	/// Physical Cursor for when we are inputting text manually (Not Supported by any Mobile platforms we have checked)
	/// </summary>
	public tk2dSprite cursor;
	
	/// <summary>
	/// Space size where word wrapping will begin
	/// </summary>
	public int WrapWordsLength;
	
	// Fallback length when colliders are not used
	public float fieldLength = 1;
	
	/// <summary>
	/// Text when the text field is empty and the field is not being focused on
	/// </summary>
	public string emptyDisplayText;

	/// <summary>
	/// Max character length 
	/// Once it is reached delete characters until it is back in range
	/// </summary>
	public int maxCharacterLength = 30;
	
	/// <summary>
	/// Touch keyboard type
	/// </summary>
	public TouchScreenKeyboardType touchScreenKeyboardType;

	/// <summary>
	/// Masking text input
	/// </summary>
	public bool isPasswordField;
	
	public string passwordChar = "*";

	/// <summary>
	/// Whether to treat auto correct text field as needed
	/// </summary>
	public bool autoCorrect;
	
	Sequence flashSequence;
	
	/// <summary>
	/// Used to position this menu acordingly
	/// </summary>
	[HideInInspector, SerializeField]
	tk2dUILayout layoutItem;
    public tk2dUILayout LayoutItem
    {
        get { return layoutItem; }
        set
        {
            if (layoutItem != value)
            {
                if (layoutItem != null)
                {
                    layoutItem.OnReshape -= LayoutReshaped;
                }
				layoutItem = value;
				if(layoutItem != null)
				{
                	layoutItem.OnReshape += LayoutReshaped;
				}
            }
        }
    }
	
	private bool isSelected;
	bool wasStartedCalled;
	bool wasOnAnyPressEventAttached;
	
	private TouchScreenKeyboard keyboard;
	
	private bool listenForKeyboardText;
	
    public GameObject SendMessageTarget { get 
		{
			if(selectionBtn)
				return selectionBtn.sendMessageTarget;
			return null;
		}
		set { if (selectionBtn && selectionBtn.sendMessageTarget != value) selectionBtn.sendMessageTarget = value; }
	}
				
	/// <summary>
	/// Call back for when the text input field changes text
	/// </summary>
    public System.Action<GUITextInput> OnTextChange;
	
	/// <summary>
	/// Send message to inputted method Only if SendMessageTarget is not null 
	/// </summary>
	public string SendMessageOnTextChangeMethodName = string.Empty;

	/// <summary>
	/// Whether or not this text field is actively focused by some sort of user input
	/// </summary>
	public bool IsFocus 
	{
		get { return isSelected; } 
	}

	private string text = string.Empty;
	
	/// <summary>
	/// Current Text of this text field
	/// </summary>
    public string Text
    {
        get { return text; }
        set { 
			if(text != value)
			{
				text = value;
				// Length is counted in weight units, not chars: any char whose UTF-8 form takes
				// two or more bytes counts 2, others 1. With maxCharacterLength 30, fifteen such
				// chars fit; a sixteenth is cut off.
				int size = Encoding.UTF8.GetByteCount(text);
				char[] counts = text.ToCharArray();
				int count = 0;
				for(int i=0;i<counts.Length;i++)
				{
					string c = string.Format("{0}",counts[i]);
					if(Encoding.UTF8.GetBytes(c).Length >= 2)
					{
						count+=2;
					}
					else
					{
						count++;	
					}
					if(count > maxCharacterLength)
					{
						// Cuts before the char that pushed the count over, so the stored text
						// never exceeds the limit, even when the limit falls in the middle of a
						// wide char.
						text = text.Substring(0,i);
						break;	
					}
				}
				// The display and cursor are refreshed only when the value really changes;
				// assigning the same string does nothing.
				FormatTextForDisplay(text); 
				if(isSelected) SetCursorPosition();
			}
		}
    }
	
	void Awake()
	{
		SetState();
		ShowDisplayText();
	}
	
	void Start()
	{
		wasStartedCalled = true;
		
		if (tk2dUIManager.Instance__NoCreate != null)
		{
			tk2dUIManager.Instance.OnAnyPress += AnyPress;
		}
		wasOnAnyPressEventAttached = true;
	}
	
	void OnEnable()
	{
		if (wasStartedCalled && !wasOnAnyPressEventAttached)
		{
			if (tk2dUIManager.Instance__NoCreate != null)
			{
				tk2dUIManager.Instance.OnAnyPress += AnyPress;
			}			
		}
		if(layoutItem != null)
		{
			layoutItem.OnReshape += LayoutReshaped;
		}
		selectionBtn.OnClick+=InputSelected;
	}
	
	void OnDisable()
	{
		if (tk2dUIManager.Instance__NoCreate != null)
		{
			tk2dUIManager.Instance.OnAnyPress -= AnyPress;
			if(listenForKeyboardText)
				tk2dUIManager.Instance.OnInputUpdate -= ListenForKeyboardTextUpdate;
		}
		
		wasOnAnyPressEventAttached = false;
		selectionBtn.OnClick-=InputSelected;
		
		listenForKeyboardText = false;
		if(layoutItem != null)
		{
			layoutItem.OnReshape -= LayoutReshaped;
		}
	}
	
	/// <summary>
	/// Tells this text field to gain focus
	/// </summary>
	public void SetFocus()
	{
		SetFocus(true);
	}
	
	/// <summary>
	/// Set focus on or off for this text input field
	/// </summary>
	public void SetFocus(bool focus)
	{
		if(!IsFocus && focus)
			InputSelected();
		else if(IsFocus && !focus)
			InputDeselected();
	}

	/// <summary>
	/// Call back for when this text field's text changes
	/// Update the display text as well as the smart text mesh if text wrapping is needed
	/// </summary>
	/// <param name="modifiedText">
	/// Newly inputted text
	/// <see cref="System.String"/>
	/// </param>
	private void FormatTextForDisplay(string modifiedText)
	{
		if (isPasswordField)
		{
			// Masking keeps the length but replaces each char with the first passwordChar, or '*'
			// when that string is empty.
			int textLength = modifiedText.Length;
			char passwordCharacter = passwordChar.Length > 0 ? passwordChar[0] : '*';
			modifiedText = string.Empty;
			modifiedText = modifiedText.PadRight(textLength, passwordCharacter);
		}
		smartTextMesh.UnwrappedText = modifiedText;
		smartTextMesh.NeedsLayout = true;
		smartTextMesh.ForceUpdate();
		// The placeholder shows only when the field is empty and not being edited.
		if (modifiedText.Length == 0&&!listenForKeyboardText)
		{
			ShowDisplayText();
		}
		else
		{
			HideDisplayText();
		}
	}
	
	/// <summary>
	/// The keyboard is not supported
	/// so we use this to handle manual character input
	/// </summary>
	private void ListenForKeyboardTextUpdate()
	{
		bool changedText= false;
        string modifiedText = text;
        foreach (char character in UnityEngine.Input.inputString)
        {

            // Backspace trims from the stored text, not from the text built so far in this loop,
            // so several backspaces or typed chars in one frame can be lost.
            if (character == "\b"[0])
            {
                if (text.Length != 0)
                {
                    modifiedText = text.Substring(0,text.Length-1);
					changedText= true;
                }
            }
            else if (character == "\n"[0] || character == "\r"[0])
            {
                continue;
            }
            else if (character != "\t"[0]&&character != "\u001b"[0])
            {
				modifiedText += character;
				changedText = true;
            }
        }
		
		if(changedText)
		{
			// Goes through the setter so typed text obeys the same length cap and display update
			// as keyboard text.
			Text = modifiedText;
			if (OnTextChange != null)
				OnTextChange(this);
			
			if (SendMessageTarget != null && SendMessageOnTextChangeMethodName.Length > 0) 
			{
				// RequireReceiver logs an error when the target has no method by that name.
				SendMessageTarget.SendMessage(SendMessageOnTextChangeMethodName, this, SendMessageOptions.RequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Call back for when this input field has been selected
	/// Supported mobile platforms will use TouchScreenKeyboards - PC will open the manual input
	/// </summary>
	private void InputSelected()
	{
		if (text.Length == 0)
		{
			HideDisplayText();
		}
		isSelected = true;
		// The flag guards against subscribing the same handler twice when focus is requested
		// again.
		if(!listenForKeyboardText)
			tk2dUIManager.Instance.OnInputUpdate += ListenForKeyboardTextUpdate;
		listenForKeyboardText = true;
		SetState();
		SetCursorPosition();
		
		// In the editor only manual key input is used; on devices the touch keyboard is also
		// opened.
		if(Application.platform != RuntimePlatform.WindowsEditor&&Application.platform != RuntimePlatform.OSXEditor)	
		{
			if(isPasswordField)
				keyboard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.Default, false, false, true);
			else
				keyboard = TouchScreenKeyboard.Open(text,this.touchScreenKeyboardType,autoCorrect);
			StartCoroutine(TouchScreenKeyboardLoop());
		}
	}
	
	/// <summary>
	/// Loop to listen for TouchScreenKeyboard text change
	/// </summary>
	private IEnumerator TouchScreenKeyboardLoop()
	{
		// Mirrors the keyboard text every frame until it is closed or hidden, then takes the final
		// text once more before dropping focus.
		while(keyboard != null && !keyboard.done && keyboard.active)
		{
			Text = keyboard.text;
			yield return null;
		}
		if(keyboard != null) 
			Text = keyboard.text;        
		if(isSelected)
			InputDeselected();
	}
	
	/// <summary>
	/// Call back for when this input field has been deselected
	/// End input listener
	/// Shutdown all keyboard listenings
	/// </summary>
	private void InputDeselected()
	{
		if (text.Length == 0)
		{
			ShowDisplayText();
		}
		isSelected = false;
		if(listenForKeyboardText)
			tk2dUIManager.Instance.OnInputUpdate -= ListenForKeyboardTextUpdate;
		listenForKeyboardText = false;
		SetState();
		
		// Only a keyboard still in use is hidden; a finished one is just released.
		if(keyboard != null && !keyboard.done)
		{
			keyboard.active = false;
		}
		keyboard = null;
	}
	
	/// <summary>
	/// Callback for checking whehter or not to deselect this input field
	/// </summary>
	private void AnyPress()
	{
		// Any press on something other than this field's own button removes focus.
		if (isSelected && tk2dUIManager.Instance.PressedUIItem != selectionBtn)
		{
			InputDeselected();
		}
	}
	
	/// <summary>
	/// Set states based on if this text field is selected or not
	/// </summary>
	private void SetState()
	{
		tk2dUIBaseItemControl.ChangeGameObjectActiveStateWithNullCheck(unSelectedStateGO, !isSelected);
		tk2dUIBaseItemControl.ChangeGameObjectActiveStateWithNullCheck(selectedStateGO, isSelected);
		cursor.gameObject.SetActive(isSelected);
		
		// The old blink is stopped before any new one starts, so only one looping tween drives the
		// cursor.
		if(flashSequence != null)
		{
			flashSequence.Kill();
			flashSequence = null;
		}
		
		if(isSelected)
		{
			flashSequence.Kill();
			// Near-instant alpha jumps with 0.5 s holds give a hard on/off blink of one second per
			// cycle, repeated forever.
			flashSequence = DOTween.Sequence()
			       .Append(DOTween.ToAlpha(()=> cursor.color,x=> cursor.color=x,1,0.0001f))
			       .AppendInterval(0.5f)
			       .Append(DOTween.ToAlpha(()=> cursor.color,x=> cursor.color=x,0,0.0001f))
				   .AppendInterval(0.5f);
			flashSequence.SetLoops(-1,LoopType.Restart);
		}
	}
	
	/// <summary>
	/// Used to position the physical cursor to represent the user inputting text
	/// </summary>
	private void SetCursorPosition()
	{
		float xMod = 1;
		float yMod = -1;
		// Horizontal scale for the half-width measured below: left anchors use the full width,
		// right anchors mirror it, centre keeps half.
		if(inputLabel.anchor == TextAnchor.MiddleLeft || inputLabel.anchor == TextAnchor.LowerLeft || inputLabel.anchor == TextAnchor.UpperLeft)
		{
			xMod = 2;
		}
		else if(inputLabel.anchor == TextAnchor.MiddleRight || inputLabel.anchor == TextAnchor.LowerRight || inputLabel.anchor == TextAnchor.UpperRight)
		{
			xMod = -2;	
		}
		
		switch(inputLabel.anchor)
		{
		case TextAnchor.UpperLeft:
		case TextAnchor.UpperCenter:
		case TextAnchor.UpperRight:
			yMod = -2;
			break;
		case TextAnchor.LowerLeft:
		case TextAnchor.LowerCenter:
		case TextAnchor.LowerRight:
			yMod = 0;
			break;
		default:
			break;
		}
		
		// The label is briefly set to its last line only, measured, then restored, so the cursor
		// follows the end of the last wrapped line.
		string previousText = string.Copy(inputLabel.text);
		string[] lineBreaks = previousText.Split("\n"[0]);
		inputLabel.text = lineBreaks[lineBreaks.Length-1];
		Bounds b = inputLabel.GetComponent<Renderer>().bounds;
		float newPos = b.extents.x;
		
		// A trailing space adds no width to the bounds, so a dot is appended and the dot's own
		// width taken off to get the true width with the space.
		if(text.EndsWith(" "))
		{
			inputLabel.text+=".";
			b = inputLabel.GetComponent<Renderer>().bounds;
			newPos = b.extents.x;
			inputLabel.text=".";						
			b = inputLabel.GetComponent<Renderer>().bounds;
			newPos-=b.extents.x;
		}
		
		newPos*=xMod;
		
		inputLabel.text = previousText;
		
		b = inputLabel.GetComponent<Renderer>().bounds;
		
		Bounds cbounds = cursor.renderer.bounds;
		
		// Cursor is placed one cursor width past the text end and moved vertically by the anchor
		// factor and line spacing.
		cursor.transform.localPosition = new Vector3(newPos+cbounds.size.x,b.extents.y*yMod+cbounds.extents.y*inputLabel.lineSpacing,cursor.transform.localPosition.z);
	}
	
	private bool isDisplayTextShown;
	private void ShowDisplayText()
	{
		// The flag keeps show and hide idempotent so repeated calls skip redundant object
		// toggling.
		if (!isDisplayTextShown)
		{
			isDisplayTextShown = true;
			if (emptyDisplayLabel != null)
			{
				emptyDisplayLabel.text = emptyDisplayText;
				tk2dUIBaseItemControl.ChangeGameObjectActiveState(emptyDisplayLabel.gameObject,true);
			}
			tk2dUIBaseItemControl.ChangeGameObjectActiveState(inputLabel.gameObject, false);
			
		}
	}

	private void HideDisplayText()
	{
		if (isDisplayTextShown)
		{
			isDisplayTextShown = false;
			tk2dUIBaseItemControl.ChangeGameObjectActiveStateWithNullCheck(emptyDisplayLabel != null ? emptyDisplayLabel.gameObject : null, false);
			tk2dUIBaseItemControl.ChangeGameObjectActiveState(inputLabel.gameObject, true);
		}
	}
	
	private void LayoutReshaped(Vector3 dMin, Vector3 dMax)
	{
		// Grows or shrinks the fallback length by the change in layout width.
		fieldLength += dMax.x - dMin.x;
		string str = text;
		// Clearing the backing field first forces the Text setter to see a change and re-run the
		// length check and layout with the new field length.
		text = string.Empty;
		Text = str;
	}
}
