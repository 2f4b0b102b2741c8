/*
 * Fills a shop slot for one special item: shows how much of the matching currency the player owns,
 * requests the item icon asynchronously and reveals it once SetTexture receives the texture, and
 * stores the item type in m_Type.
 */
using UnityEngine;
public class cUI_ItemMallSpecialItemSlot : MonoBehaviour
{
	public int m_Type;

	//Ref.
	public tk2dUIItem m_ItemButton;
	public tk2dTextMesh m_DebugGUIDText;
	public tk2dSpriteFromTexture m_IconSprite;
	public TextMesh m_NameText;
	public TextMesh m_NotSellText;
	public TextMesh m_OwnAmountText;
	public GameObject m_SelectContent;
	public tk2dSlicedSprite m_BaseSprite_Disable;

	//Fun.
	void Start()
	{
		m_NotSellText.text = GameDataDB.StrID( 1404 );
	}

	public virtual void SetData( ItemMallSpecialItemData itemData )
	{
		if( itemData.m_Type == 0 )
		{
			m_OwnAmountText.text = string.Format( "{0}{1}", GameDataDB.StrID( 1423 ), Project2App.instance.roleSystem.GetRoleData().baseRoleData.starChip );
		}
		else
		{
			// Nonzero types index evolutionPoint from zero, so type 1 reads evolutionPoint[0] and
			// type 3 reads evolutionPoint[2].
			m_OwnAmountText.text = string.Format( "{0}{1}", GameDataDB.StrID( 1423 ), Project2App.instance.roleSystem.GetRoleData().baseRoleData.evolutionPoint[itemData.m_Type - 1] );
		}
		// Stays hidden until SetTexture, the load callback, creates the sprite.
		m_IconSprite.gameObject.SetActive( false );
		string textureName = string.Format( "I_Icon{0}", 13005 + itemData.m_Type );
		Project2App.instance.m_TextureManager.DoPreLoadTexture( textureName, SetTexture );

		m_NameText.text = itemData.m_Name;
		m_Type = itemData.m_Type;
	}
	
	void SetTexture( Texture texture )
	{
		m_IconSprite.gameObject.SetActive( true );
		m_IconSprite.Create( tk2dSpriteCollectionSize.PixelsPerMeter( 1f ), texture, tk2dBaseSprite.Anchor.MiddleCenter );
	}
}
