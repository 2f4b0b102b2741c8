/*
 * Plain class wrapping a tk2dUIItem button. Init finds the child objects by fixed paths and caches
 * the main sprite size and the arrows' starting positions. SetArrowContentVisible later shows the
 * four arrows with an inward motion, or hides them and puts them back. Init must run first because
 * the other members read the references it stores.
 */
using UnityEngine;
using Holoville.HOTween;

public class cUI_BallBaseSlot
{
	public tk2dUIItem m_Base;
	public Vector3 m_CurrectPos;
	public bool m_RightToLeft = true;
	
	public GameObject m_ButtonGraphic;
	public GameObject m_AnimContent;
	public tk2dBaseSprite m_MainSprite;
	public Vector3 m_MainSprtieSize;
	
	public GameObject m_ArrowContent;
	public tk2dBaseSprite m_UpArrowSprite;
	public tk2dBaseSprite m_DownArrowSprite;
	public tk2dBaseSprite m_LeftArrowSprite;
	public tk2dBaseSprite m_RightArrowSprite;
	public Vector3 m_UpArrowOriLocalPos;
	public Vector3 m_DownArrowOriLocalPos;
	public Vector3 m_LeftArrowOriLocalPos;
	public Vector3 m_RightArrowOriLocalPos;
	
	public cUI_PveGiftIcon m_PVEGiftIcon;
	
	public virtual void Init(tk2dUIItem GameObjectParent)
	{
		m_Base = GameObjectParent;
		
		// Transform.Find returns null for a missing path, so each of these lines throws if the
		// prefab lacks that child. Only PVEGiftIcon is optional and otherwise stays null.
		m_ButtonGraphic = m_Base.transform.Find("ButtonGraphic").gameObject;
		m_AnimContent = m_Base.transform.Find("ButtonGraphic/AnimContent").gameObject;
		m_MainSprite = m_AnimContent.transform.Find("MainSprite").GetComponent<tk2dBaseSprite>();
		m_MainSprtieSize = m_MainSprite.GetUntrimmedBounds().size;
		
		m_ArrowContent = m_Base.transform.Find("ArrowContent").gameObject;
		// Arrows start hidden, so a first SetArrowContentVisible(false) returns at once.
		m_ArrowContent.SetActive(false);
		m_UpArrowSprite = m_ArrowContent.transform.Find("UpArrowSprite").GetComponent<tk2dBaseSprite>();
		m_DownArrowSprite = m_ArrowContent.transform.Find("DownArrowSprite").GetComponent<tk2dBaseSprite>();
		m_LeftArrowSprite = m_ArrowContent.transform.Find("LeftArrowSprite").GetComponent<tk2dBaseSprite>();
		m_RightArrowSprite = m_ArrowContent.transform.Find("RightArrowSprite").GetComponent<tk2dBaseSprite>();
		
		if(m_Base.transform.Find("PVEGiftIcon") != null)
		{
			m_PVEGiftIcon = m_Base.transform.Find("PVEGiftIcon").GetComponent<cUI_PveGiftIcon>();
		}
		
		// These positions are the rest points that the show animation offsets from and that hiding
		// restores.
		m_UpArrowOriLocalPos = m_UpArrowSprite.transform.localPosition;
		m_DownArrowOriLocalPos = m_DownArrowSprite.transform.localPosition;
		m_LeftArrowOriLocalPos = m_LeftArrowSprite.transform.localPosition;
		m_RightArrowOriLocalPos = m_RightArrowSprite.transform.localPosition;
		
	}
	
	
	
	public virtual void SetArrowContentVisible(bool bShow)
	{
		// Returning when the state is unchanged keeps repeated calls from restarting the arrow
		// tweens.
		if(m_ArrowContent.activeSelf == bShow)
			return;
		
		m_ArrowContent.SetActive(bShow);
		
		if(bShow)
		{
			Vector3 newPos = new Vector3();
			
			// Each arrow moves 20 units toward the centre over 0.6 seconds: up moves down, down
			// moves up, left moves right, and right moves left.
			newPos.Set( m_UpArrowOriLocalPos.x    , m_UpArrowOriLocalPos.y -20, m_UpArrowOriLocalPos.z);
			SpriteHelper.MoveToRestart(m_UpArrowSprite.transform, newPos, 0.6f);
			
			newPos.Set(m_DownArrowOriLocalPos.x  , m_DownArrowOriLocalPos.y +20, m_DownArrowOriLocalPos.z);
			SpriteHelper.MoveToRestart(m_DownArrowSprite.transform, newPos, 0.6f);
			
			newPos.Set(m_LeftArrowOriLocalPos.x +20   , m_LeftArrowOriLocalPos.y, m_LeftArrowOriLocalPos.z);
			SpriteHelper.MoveToRestart(m_LeftArrowSprite.transform, newPos, 0.6f);

			
			newPos.Set(m_RightArrowOriLocalPos.x -20  , m_RightArrowOriLocalPos.y, m_RightArrowOriLocalPos.z);
			SpriteHelper.MoveToRestart(m_RightArrowSprite.transform, newPos, 0.6f);
		}
		else
		{
			// Positions are restored and the HOTween tweens on each transform are killed, so the
			// next show starts from the rest points.
			m_UpArrowSprite.transform.localPosition = m_UpArrowOriLocalPos;
			m_DownArrowSprite.transform.localPosition = m_DownArrowOriLocalPos;
			m_LeftArrowSprite.transform.localPosition = m_LeftArrowOriLocalPos;
			m_RightArrowSprite.transform.localPosition = m_RightArrowOriLocalPos;
			
			HOTween.Kill(m_UpArrowSprite.transform);
			HOTween.Kill(m_DownArrowSprite.transform);
			HOTween.Kill(m_LeftArrowSprite.transform);
			HOTween.Kill(m_RightArrowSprite.transform);
		}
	}
}
