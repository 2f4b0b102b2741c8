/*
 * Selected variant of the money summon slot. Init also finds a triangle sprite, and SetData shows
 * the triangle only when the player's gacha level for the slot's money type reaches a minimum
 * taken from the item GUID's last digit.
 */
using UnityEngine;

/// <summary>
/// 選中的召喚欄位，跟普通的在圖片上不同，且裡面會多三角形，未達到等級左下角三角形
/// 就會隱藏
/// </summary>
public class cUI_SummonByMoneySelectedSlot : cUI_SummonByMoneySlot
{
	public override void Init(GameObject GameObjectParent, int index)
	{
		base.Init(GameObjectParent, index);
		
		m_TriangleSprite = GameObjectParent.transform.Find("ButtonGraphic/TriangleSprite").GetComponent<tk2dSlicedSprite>();
	}
	
	public override void SetData(S_ItemMall_Tmp sData)
	{	
		if(sData == null)
			return;
		
		base.SetData(sData);
		
		// With no template, SetData ends here before the triangle is changed.
		S_Gacha_Tmp sGachaData = GameDataDB.GachaDB.GetData(sData.GUID);
		
		if(sGachaData == null)
		{
			Debug.Log("找不到轉蛋的樣板資料，GUID: "+sData.GUID);
			return;
		}
		
		C_RoleDataEx roleData = Project2App.instance.roleSystem.GetRoleData();
		
		int moneyLevel_IM = roleData.baseRoleData.gachaLv_IM;
		int moneyLevel_SP = roleData.baseRoleData.gachaLv_SP;
		
		// The last digit plus one is the minimum level, e.g. GUID 1023 needs level 4, so an SP
		// level of 3 hides the triangle.
		int minLevel = (sData.GetGUID() %10) +1;
		
		// The triangle is shown by default; money types other than SP and item-mall point keep it
		// visible.
		m_TriangleSprite.gameObject.SetActive(true);
		switch(sData.MoneyType)
		{
		case ENUM_MoneyType.ENUM_MoneyType_SP:
			if(moneyLevel_SP < minLevel)
			{	
				m_TriangleSprite.gameObject.SetActive(false);
			}
			
			break;	
		case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
			if(moneyLevel_IM < minLevel)
			{	
				m_TriangleSprite.gameObject.SetActive(false);
			}
			
			break;
		default:
			break;
		}
	}
}
