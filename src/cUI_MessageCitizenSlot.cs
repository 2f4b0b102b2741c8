/*
 * Shows one troop entry in a battle row: either a citizen with a star-based frame and badge, or a
 * god power with an icon and count, while SetEmpty hides both and resets the frame. Init must run
 * before the setters, since they use the child references it finds under Frame.
 */
using UnityEngine;
using TMPro;

public class cUI_MessageCitizenSlot
{
	//Ref.
	public tk2dSprite m_Frame;
	public tk2dSprite m_CitizenIcon;
	public tk2dSprite m_StarLV;
	
	public tk2dSprite m_GodPowerIcon;
	public TextMeshPro m_GodPowerCount;
	
	//Fun.
	public void Init( GameObject GameObjectParent )
	{
		m_Frame = GameObjectParent.transform.Find( "Frame" ).GetComponent<tk2dSprite>();
		m_CitizenIcon = m_Frame.transform.Find( "CitizenSprite" ).GetComponent<tk2dSprite>();
		m_StarLV = m_Frame.transform.Find( "StarLV" ).GetComponent<tk2dSprite>();
		
		m_GodPowerIcon = m_Frame.transform.Find( "GodPowerSprite" ).GetComponent<tk2dSprite>();
		m_GodPowerCount = m_Frame.transform.Find( "GodPowerCount" ).GetComponent<TextMeshPro>();
	}
	
	public void SetData( S_Citizen_Tmp sData )
	{
		if( sData == null )
		{
			SetEmpty();
			return;
		}
		
		if( sData.ResID != null)
		{
			m_CitizenIcon.SetSprite( sData.ResID );
		}
		
		// Sprite names are built from StarLV, so StarLV 3 selects Icon_Star3 and Frame1_Star3.
		m_StarLV.SetSprite( "Icon_Star" + sData.StarLV );
		m_Frame.SetSprite( "Frame1_Star" + sData.StarLV );
		
		m_CitizenIcon.gameObject.SetActive( true );
		m_StarLV.gameObject.SetActive( true );
	}
	
	public void SetGodPowerData( int powerIndex, int count )
	{
		// Only indices 0 to 4 are drawn, mapped one-based: index 2 uses Icon_PlayerSkill3_new.
		if( powerIndex < 0 || powerIndex >= 5 )
			return;
			
		m_GodPowerIcon.SetSprite( string.Format( "Icon_PlayerSkill{0}_new", powerIndex + 1 ) );
		m_GodPowerCount.text = "X" + count.ToString();
		
		m_GodPowerIcon.gameObject.SetActive( true );
		m_GodPowerCount.gameObject.SetActive( true );
	}
	
	public void SetEmpty()
	{
		m_Frame.SetSprite( "Frame1_new" );
		m_CitizenIcon.gameObject.SetActive( false );
		m_StarLV.gameObject.SetActive( false );
		m_GodPowerIcon.gameObject.SetActive( false );
		m_GodPowerCount.gameObject.SetActive( false );
	}
}
