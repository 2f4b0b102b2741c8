using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;

[Prefab("Prefabs/HUD/Menu/TranslucentMaskMenu")]
public class GUITranslucentMask : Singleton<GUITranslucentMask>
{
	/// <summary>
	/// Touch input collider placed as a mask so users can not input
	/// until this mask is closed when only also left translotent
	/// </summary>
	public tk2dSlicedSprite m_InputMaskCollider;

	private float m_OriginalZValue;

	#region System method

	protected virtual void Awake()
	{
		// Saved before any SetZValue call so ResetZValue can return to the prefab depth.
		m_OriginalZValue = m_InputMaskCollider.transform.localPosition.z;
	}
	
	void Start () 
	{
		BoxCollider colliderSize					= m_InputMaskCollider.GetComponent<BoxCollider>();
		// Collider and sprite are sized to the full UI screen so every touch behind the pop-up is
		// caught.
		colliderSize.size							= new Vector3(SpriteHelper.GetScreenWidthForUI(),SpriteHelper.GetScreenHeightForUI(),1);
		m_InputMaskCollider.dimensions              = new Vector3(SpriteHelper.GetScreenWidthForUI(),SpriteHelper.GetScreenHeightForUI());
	}
	
	void Update () 
	{
	}

	#endregion
	
	/// <summary>
	/// Shows the menu and initialization
	/// </summary>
	public override void Open()
	{
		// Registers with the map manager's input lock list before showing; Close removes it again.
		Project2App.instance.mapManager.AddLockInputMenuList(this.gameObject);
		this.gameObject.SetActive(true);
		InitPos();
	}
	
	/// <summary>
	/// Closes the Menu
	/// </summary>
	public override void Close()
	{
		base.Close();
		// Restores full alpha that CloseEX fades out, so the next Open starts opaque.
		m_InputMaskCollider.color = new Color(1, 1, 1, 1);
		Project2App.instance.mapManager.RemoveLockInputMenuList(this.gameObject);
	}

	public override void CloseEX()
	{
		// Fades alpha to zero over 0.25 s, then calls Close.
		HOTween.To( m_InputMaskCollider, 0.25f, new TweenParms().Prop( "color", new Color(1, 1, 1, 0) ).Ease( EaseType.EaseInQuart).OnComplete(Close));	
	}


	/// <summary>
	/// Sets the Z Value for this translucent mask when a popup needs to be in front
	/// </summary>
	public void SetZValue(float zValue)
	{
		Vector3 pos = m_InputMaskCollider.transform.localPosition;
		pos.z = zValue;
		m_InputMaskCollider.transform.localPosition = pos;
	}

	/// <summary>
	/// Normalizes the Z value for back to its default position
	/// </summary>
	public void ResetZValue()
	{
		Vector3 pos = m_InputMaskCollider.transform.localPosition;
		pos.z = m_OriginalZValue;
		m_InputMaskCollider.transform.localPosition = pos;
	}
}
