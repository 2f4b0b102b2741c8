/*
 * Shows a tooltip: a sliced sprite sized to fit its text, with an arrow on one side, that pops in
 * with a scale tween. ShowTip turns the sprite on, sets the text, sizes the sprite from the text
 * bounds into m_nowSize, then places the sprite, arrow and text by m_arrowPos. RecalculatePos
 * reads m_nowSize, so sizing has to run before positioning, which is the order ShowTip uses.
 */
using UnityEngine;
using DG.Tweening;

public class GUITipSprite : MonoBehaviour {

	public tk2dSlicedSprite	m_tipSprite;
	public TextMesh			m_text;
	public tk2dSprite		m_arrow;

   	public SmartTextMesh	m_smartTextMesh;

	public float			m_xSpace;
	public float 			m_ySpace;
	public float 			m_arrowTopShift;
	public float 			m_arrowBottomShift;
	public float 			m_arrowLeftShift;
	public float 			m_arrowRightShift;		
	public float			m_left;
	public float			m_right;
	public float			m_top;
	public float			m_bottom;

	public ENUM_TipSpriteArrow	m_arrowPos;

	/// <summary>
	/// Last sprite size from UpdateSpriteSize; because the anchor sits on an edge, half of it
	/// offsets the text to the sprite's centre.
	/// </summary>
	private Vector2			m_nowSize;
	private Vector2			m_arrowSize;

	void Start () {
		m_nowSize = new Vector2();
		m_arrowSize = new Vector2();
	}

	void Update () {

	}

	void SetText(string newString){
		if(m_smartTextMesh==null)
		{
			m_text.text = newString;
		}
		else
		{
			m_smartTextMesh.UnwrappedText = newString;
            m_smartTextMesh.NeedsLayout = true;
            m_smartTextMesh.ForceUpdate();
		}
	}
	
	void UpdatePosition(Vector3 pos){
		pos.z = m_tipSprite.transform.position.z;
		m_tipSprite.transform.position = pos;
		RecalculatePos(pos);
	}

	public void RecalculatePos(Vector3 pos){
		Bounds spriteBound = m_tipSprite.renderer.bounds;
		float screenWidth = SpriteHelper.GetScreenWidthForUI();
		float screenHeight = SpriteHelper.GetScreenHeightForUI();

		float calculateSize = 0;
		Vector3		newPos = new Vector3(pos.x,pos.y,pos.z);
		Vector3		newRot = m_arrow.transform.localPosition;
		Vector3		newArrowRot = new Vector3(0,0,0);
		Vector3		newTextPos = m_text.transform.localPosition;

		m_arrowSize.x = m_arrow.GetBounds().size.x;
		m_arrowSize.y = m_arrow.GetBounds().size.y;


		switch(m_arrowPos){
			case ENUM_TipSpriteArrow.Top:
				m_tipSprite.anchor = tk2dBaseSprite.Anchor.UpperCenter;
				// With an upper-centre anchor the sprite hangs below pos, so it drops by half the
				// arrow height plus the shift, and the text moves down half the sprite height.
				newPos.y -= m_arrowSize.y/2+m_arrowTopShift;
				newRot.x = 0;
				newRot.y = m_arrowTopShift;
				newTextPos.x = 0; 
				newTextPos.y = -m_nowSize.y/2; 
				m_arrow.FlipY = true;
			break;
			case ENUM_TipSpriteArrow.Bottom:
				m_tipSprite.anchor = tk2dBaseSprite.Anchor.LowerCenter;
				newPos.y += m_arrowSize.y/2-m_arrowBottomShift;
				newRot.x = 0;
				newRot.y = m_arrowBottomShift;
				newTextPos.x = 0; 
				newTextPos.y = m_nowSize.y/2; 
				m_arrow.FlipY = false;
			break;
			case ENUM_TipSpriteArrow.Left:
				m_tipSprite.anchor = tk2dBaseSprite.Anchor.MiddleLeft;
				newPos.x += m_arrowSize.x/2-m_arrowLeftShift;
				newRot.x = m_arrowLeftShift;
				newRot.y = Mathf.Abs(m_arrowBottomShift);
				newArrowRot.z = 270;
				newTextPos.x = m_nowSize.x/2; 
				newTextPos.y = 0; 
				m_arrow.FlipY = false;
				
			break;
			case ENUM_TipSpriteArrow.Right:
				m_tipSprite.anchor = tk2dBaseSprite.Anchor.MiddleRight;
				newPos.x -= m_arrowSize.x/2+m_arrowRightShift;
				newRot.x = m_arrowRightShift;
				newRot.y = Mathf.Abs(m_arrowBottomShift);
				newArrowRot.z = 90;
				newTextPos.x = -m_nowSize.x/2; 
				newTextPos.y = 0; 
				m_arrow.FlipY = false;
			break;
		}

		// spriteBound was read before the anchor change above. Example: screen width 1000, max.x
		// 1030 gives 30+10=40, so the sprite moves 40 left and the arrow moves 40 right in local
		// space, keeping it on the same point.
		if(spriteBound.max.x > screenWidth ||  spriteBound.min.x<0)
		{
			if(spriteBound.max.x > screenWidth)
			{
				calculateSize = spriteBound.max.x-screenWidth;
				calculateSize+=10;
				newPos.x-=calculateSize;
				newRot.x+=calculateSize;
			}
			else
			{
				// A negative min.x, say -20, shifts the sprite 20 right and the arrow 20 left.
				newPos.x-=spriteBound.min.x;
				newRot.x+=spriteBound.min.x;
			}
		}
	
		// Vertical overflow is only logged; nothing is moved.
		if(spriteBound.max.y > screenHeight ||  spriteBound.min.y<0)
		{
			if(spriteBound.max.y > screenHeight)
			{
				Debug.Log("max y");
			}
			else
			{
				Debug.Log("min y");
			}
		}


		m_tipSprite.transform.position = newPos;
		m_arrow.transform.localPosition = newRot;
		m_arrow.transform.localEulerAngles = newArrowRot;
		
		m_text.transform.localPosition = newTextPos;
	}

	void UpdateSpriteSize(){
		Bounds stringBound = m_text.renderer.bounds;
		// Example: left 10, right 10, text width 100, xSpace 5 give a width of 125.
		m_nowSize.x = m_left + m_right + stringBound.size.x + m_xSpace;
		m_nowSize.y = m_top + m_bottom + Mathf.Abs(stringBound.size.y) + m_ySpace;
		m_tipSprite.dimensions = m_nowSize;
	}

	void UpdateText(string newString){
		SetText(newString);
		UpdateSpriteSize();
	}

	public void ShowTip(string text,Vector3 pos){
		m_tipSprite.gameObject.SetActive(true);

		UpdateText(text);
		UpdatePosition(pos);

		// Starts at half scale and tweens to full over 0.1 seconds.
		m_tipSprite.transform.localScale = new Vector3(0.5f, 0.5f, 1);
		m_tipSprite.transform.DOScale(new Vector3(1, 1, 1), 0.1f);

	}

	public void SetShowArrow(bool show){
		m_arrow.gameObject.SetActive(show);
	}

	public bool GetShow(){
		return m_tipSprite.gameObject.activeInHierarchy;
	}

	public void SetHide(){
		m_tipSprite.gameObject.SetActive(false);
		// Passing false stops the scale tween without completing it; the next ShowTip resets the
		// scale to 0.5 anyway.
		m_tipSprite.transform.DOKill(false);
	}
}
