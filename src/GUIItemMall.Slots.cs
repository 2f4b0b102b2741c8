/*
 * Fills reusable item-mall shop buttons from an S_ItemMall_Tmp record. Init must run once per
 * button before any SetData, because it caches the child components that SetData later toggles and
 * writes. The base SetData sets the name, the icon, the money icon or not-for-sale label, the
 * discount badge and the flare effect. Each subclass calls it first and then adds its own parts:
 * level requirement, sale window, purchase limits and owned count for goods; the store's localized
 * price for in-app products; a cool-down for protection items. Because slots are reused, most
 * parts are hidden first and then shown again only when the current record needs them.
 */
using System;
using UnityEngine;
using TMPro;
using MsgPack.Serialization;

/// <summary>
/// Shared part of every mall slot: it caches the common child components and shows the name, icon
/// and price of one record.
/// </summary>
public class cUI_ItemMallBaseSlot
{
	// key
	public string m_LocalID = null;
	/// <summary>
	/// Read only by the IAP slot when it builds the sale-window label. Nothing in these classes
	/// sets it.
	/// </summary>
	public bool m_IsBigSlot = false;

	/// <summary>
	/// Component references filled by Init. SetData only toggles and writes them and never looks
	/// them up again.
	/// </summary>
	public tk2dUIItem m_Base;
	public tk2dTextMesh m_DebugGUIDText;
	public TextMesh m_NameText;
	public tk2dSpriteFromTexture m_IconSprite;
	public GameObject m_FlareEffect;
	public GameObject m_PercentContent;
	public TextMeshPro m_PercentText;
	public TextMesh m_NotSellText;
	public tk2dSprite m_MoneyIcon;
	public TextMeshPro m_NormalMoneyText;
	public GameObject m_DiscountsContent;
	public TextMeshPro m_OriMoneyText;
	public TextMeshPro m_DiscountsMoneyText;
	public GameObject m_SelectContent;
	public tk2dSlicedSprite m_BaseSprite_Disable;

	/// <summary>
	/// -1 marks an empty slot. SetData copies the record's GUID here, and SetEmpty puts -1 back.
	/// </summary>
	public int m_GUID = -1;

	/// <summary>
	/// Every path is relative to the button object. Apart from the flare, no lookup has a fallback:
	/// if a child is missing, Find returns null and the GetComponent or gameObject access after it
	/// throws. The icon stays hidden until its texture arrives, and the select frame and the
	/// not-for-sale label also start hidden.
	/// </summary>
	public virtual void Init(GameObject GameObjectParent)
	{	
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		
		m_DebugGUIDText = GameObjectParent.transform.Find("ButtonGraphic/DebugGUIDText").GetComponent<tk2dTextMesh>();
		m_DebugGUIDText.text = "GUID 0";
		
		m_NameText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/NameText").GetComponent<TextMesh>();
		
		m_IconSprite = GameObjectParent.transform.Find("ButtonGraphic/IconSprite").GetComponent<tk2dSpriteFromTexture>();
		m_IconSprite.gameObject.SetActive(false);
		
		// Narrow and wide slot prefabs name the flare differently. The narrow name is tried first,
		// and the wide one is assumed when it is absent.
		Transform effTransform = GameObjectParent.transform.Find("ButtonGraphic/IconSprite/Ui_StoreEffect");
		if (effTransform != null)
		{
			m_FlareEffect = effTransform.gameObject;
		}
		else
		{
			m_FlareEffect = GameObjectParent.transform.Find("ButtonGraphic/IconSprite/Ui_StoreEffect_wide").gameObject;
		}

		m_PercentContent = GameObjectParent.transform.Find("ButtonGraphic/IconSprite/PercentContent").gameObject;
		m_PercentText =  m_PercentContent.transform.Find("PercentText").GetComponent<TextMeshPro>();
		
		m_NotSellText = GameObjectParent.transform.Find("ButtonGraphic/MoneyBGSprite/NotSellText").GetComponent<TextMesh>();
		m_NotSellText.text = GameDataDB.StrID(1404);
		m_NotSellText.gameObject.SetActive(false);

		m_MoneyIcon = GameObjectParent.transform.Find("ButtonGraphic/MoneyBGSprite/MoneyIcon").GetComponent<tk2dSprite>();
		m_NormalMoneyText = GameObjectParent.transform.Find("ButtonGraphic/MoneyBGSprite/MoneyIcon/NormalMoneyText").GetComponent<TextMeshPro>();
		m_DiscountsContent = GameObjectParent.transform.Find("ButtonGraphic/MoneyBGSprite/MoneyIcon/DiscountsContent").gameObject;
		m_OriMoneyText = m_DiscountsContent.transform.Find("OriMoneyText").GetComponent<TextMeshPro>();
		m_DiscountsMoneyText = m_DiscountsContent.transform.Find("DiscountsMoneyText").GetComponent<TextMeshPro>();
		
		m_SelectContent = GameObjectParent.transform.Find("ButtonGraphic/SelectContent").gameObject;
		m_SelectContent.SetActive(false);

		m_BaseSprite_Disable = GameObjectParent.transform.Find("ButtonGraphic/ButtonGraphic_Disable").GetComponent<tk2dSlicedSprite>();
	}
	
	/// <summary>
	/// A null record leaves the slot untouched. The method first hides the percent badge, the
	/// discount pair and the normal price, then shows only what the record's money type and
	/// discount call for. It also resets the flare and the disabled look, which subclasses may
	/// change again afterwards.
	/// </summary>
	public virtual void SetData( S_ItemMall_Tmp sData )
	{
		if (sData == null)
		{
			return ;
		}
		
		m_DebugGUIDText.text = string.Empty;
		m_DebugGUIDText.gameObject.SetActive(false);
		m_GUID = sData.GUID;

		if (sData.Name_CH != null)
		{
			// The name is wrapped at a width of 99. A null name shows a fixed placeholder text
			// instead.
			m_NameText.text = TextMeshHelper.WarpWord(sData.Name_CH, 99);		
		}
		else
		{
			m_NameText.text = TextMeshHelper.WarpWord("資料是空的!", 99);	
		}
		
		if (m_IconSprite != null)
		{
			string TextureName = "I_" + sData.IconResID;
			// The texture loads through a callback, and SetTexture shows the icon when it arrives.
			// Until then the icon keeps the hidden state set in Init.
			Project2App.instance.m_TextureManager.DoPreLoadTexture(TextureName, SetTexture);
		}

		m_PercentContent.SetActive(false);
		m_DiscountsContent.SetActive(false);
		m_NormalMoneyText.gameObject.SetActive(false);
		
		
		int discountedPrice = sData.DiscountPrice;
		int price = sData.Price;

		m_MoneyIcon.gameObject.SetActive(true);
		m_NotSellText.gameObject.SetActive(false);

		// Priceless items swap the money icon for the not-for-sale label. Other non-cash types
		// switch the icon sprite to their currency, while cash keeps whatever sprite the icon
		// already has.
		if (sData.MoneyType == ENUM_MoneyType.ENUM_MoneyType_Priceless)
		{
			m_MoneyIcon.gameObject.SetActive(false);
			m_NotSellText.gameObject.SetActive(true);
		}
		else if (sData.MoneyType != ENUM_MoneyType.ENUM_MoneyType_Cash)
		{
			m_MoneyIcon.SetSprite(SpriteHelper.GetMoneySpritIdByType(sData.MoneyType));
		}

		// A DiscountPrice of -1 means there is no discount. Discount is the percentage still paid,
		// so the badge shows the saving: Discount 80 gives 100 - 80 = "20%". The struck original
		// and discounted amounts appear only for non-cash money; for cash, neither they nor the
		// normal price are shown here.
		if (discountedPrice != -1)
		{
			price = sData.DiscountPrice;
			if (m_FlareEffect.activeInHierarchy == false)
			{
				m_FlareEffect.SetActive(true);
			}

			m_PercentContent.SetActive(true);
			m_PercentText.text = string.Format("{0:N0}%", 100 - sData.Discount);
			
			if (sData.MoneyType != ENUM_MoneyType.ENUM_MoneyType_Cash)
			{
				m_DiscountsContent.SetActive(true);
				m_OriMoneyText.text = String.Format("{0:N0}", sData.Price);
				m_DiscountsMoneyText.text = String.Format("{0:N0}", discountedPrice );
			}
		}
		else
		{
			// With no discount the flare is turned off, but a purchase-limited item turns it back
			// on just below.
			m_FlareEffect.SetActive(false);
			m_NormalMoneyText.gameObject.SetActive(true);
			m_NormalMoneyText.text = String.Format("{0:N0}", sData.Price );
		}

		// max count
		if( sData.MaxBuyCount >= 0 && m_FlareEffect.activeInHierarchy == false )
		{
			// Any item with MaxBuyCount of 0 or more gets the flare, discounted or not. A negative
			// count means there is no limit.
			m_FlareEffect.SetActive(true);
		}

		// The base always clears the disabled look. Subclasses turn it on again later when the
		// item cannot be bought.
		m_BaseSprite_Disable.gameObject.SetActive(false);
		
		switch( sData.MoneyType )
		{
		case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
		
			int pt = Project2App.instance.roleSystem.GetRoleData().GetItemMallPoint();
			if( pt < price )
			{
			}
			break;
			
		default:
			break;

		}
	}
	
	/// <summary>
	/// Texture-load callback: it shows the icon and rebuilds the sprite from the texture at one
	/// pixel per meter, anchored at its center.
	/// </summary>
	void SetTexture(Texture texture)
	{
		if (m_IconSprite != null)
		{
			m_IconSprite.gameObject.SetActive(true);
			m_IconSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter( 1 ), texture, tk2dBaseSprite.Anchor.MiddleCenter);
		}
	}
	
	/// <summary>
	/// Only forgets the record. The visible texts and icon keep their last values.
	/// </summary>
	public virtual void SetEmpty()
	{
		m_GUID = -1;
	}
}
 
/// <summary>
/// Slot for ordinary goods and capacity upgrades. Its SetData takes an extra purchase count and is
/// an overload, not an override, so a one-argument call through a base reference runs only the base
/// SetData.
/// </summary>
public class cUI_ItemMallGoodsSlot : cUI_ItemMallBaseSlot
{
	public TextMeshPro m_SellCountText;
	public TextMesh m_NeedText;
	public GameObject m_LimitContent;	
	public GameObject m_LimitTimeContent;
	public TextMesh m_LimitTimeText;
	public TextMesh m_RemainTimeText;
	public TextMesh m_LimitBuyText;
	public TextMesh m_LimitBuyCount;
	public TextMesh m_HaveCountText;
	public tk2dSlicedSprite m_MaxContent;
	public TextMesh m_MaxTxt;

	/// <summary>
	/// Runs the base lookups first, then caches the requirement, sale-window, limit and owned-count
	/// parts. A missing child throws here as it does in the base.
	/// </summary>
	public override void Init(GameObject GameObjectParent)
	{
		base.Init(GameObjectParent);
		
		m_SellCountText = GameObjectParent.transform.Find("ButtonGraphic/IconSprite/SellCountText").GetComponent<TextMeshPro>();
		m_NeedText = GameObjectParent.transform.Find("ButtonGraphic/NeedText").GetComponent<TextMesh>();
		m_LimitContent = GameObjectParent.transform.Find("ButtonGraphic/LimitContent").gameObject;
		m_LimitTimeContent = GameObjectParent.transform.Find("ButtonGraphic/LimitContent/LimitTimeContent").gameObject;
		m_LimitTimeText = m_LimitTimeContent.transform.Find("LimitTimeText").GetComponent<TextMesh>();
		m_RemainTimeText = m_LimitTimeContent.transform.Find("RemainTimeText").GetComponent<TextMesh>();
		m_RemainTimeText.gameObject.SetActive(false);
		m_LimitBuyText = m_LimitContent.transform.Find("LimitBuyText").GetComponent<TextMesh>();
		m_LimitBuyCount = m_LimitContent.transform.Find("LimitBuyCount").GetComponent<TextMesh>();
		
		m_HaveCountText = GameObjectParent.transform.Find("ButtonGraphic/HaveContent/HaveCountText").GetComponent<TextMesh>();

		m_MaxContent = GameObjectParent.transform.Find("ButtonGraphic/HaveContent/MaxContent").GetComponent<tk2dSlicedSprite>();
		m_MaxTxt = m_MaxContent.transform.Find("MaxText").GetComponent<TextMesh>();
		m_MaxTxt.text = "max";

	}
	
	/// <summary>
	/// Order matters here: base.SetData runs first, and the later steps overwrite what it left. For
	/// example, the remaining time is hidden for limited items, and the disabled look is applied
	/// last. buyCount is only displayed in the purchases-so-far line and is never compared with the
	/// limit.
	/// </summary>
	public void SetData( S_ItemMall_Tmp sData, int buyCount )
	{
		if (sData == null)
		{
			return ;
		}
		
		base.SetData(sData);
		
		// Capacity upgrades show the amount added ("+5"), while other goods show the quantity
		// sold; Count 1000 gives "x1,000" under a culture that groups with commas.
		if (sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Worker ||
		    sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Citizen ||
		    sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv)
		{
			m_SellCountText.text = string.Format("+{0:N0}", sData.Count);
		}
		else
		{
			m_SellCountText.text = string.Format("x{0:N0}", sData.Count);	
		}

		m_SellCountText.gameObject.SetActive( true );
		
		// The quantity is hidden for priceless items and for purchase-limited items.
		if (sData.MoneyType == ENUM_MoneyType.ENUM_MoneyType_Priceless || sData.MaxBuyCount >= 0)
		{
			m_SellCountText.gameObject.SetActive( false );
		}
		
		bool bCanBuy = true;
		
		// Barrack star upgrades are gated by the barrack level, and every other item by the castle
		// level. A level below RequireLV marks the slot unbuyable and shows the requirement
		// message formatted with that level.
		if(sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv)
		{
			int lv = Project2App.instance.roleSystem.GetRoleData().GetBarrackLv();
			
			m_NeedText.gameObject.SetActive( false );
			if (lv < sData.RequireLV)
			{
				bCanBuy = false;					
				m_NeedText.text = string.Format( GameDataDB.StrID(169), sData.RequireLV );	
				m_NeedText.gameObject.SetActive( true );
			}
		}
		else
		{
			int lv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
			
			m_NeedText.gameObject.SetActive( false );
			if (lv < sData.RequireLV)
			{
				bCanBuy = false;					
				m_NeedText.text = string.Format( GameDataDB.StrID(106), sData.RequireLV );	
				m_NeedText.gameObject.SetActive( true );
			}
		}
		
		// time limit
		m_LimitTimeContent.SetActive( false );
		// An unset BeginTime or EndTime holds the string "-1". Showing any sale window hides the
		// level-requirement text, but the disabled look still applies later. With both set, the
		// full date range is shown; with only a start, an open-ended range; with only an end, an
		// up-to date.
		if (sData.BeginTime != "-1" &&
		    sData.EndTime != "-1")
		{
			m_NeedText.gameObject.SetActive( false );
			m_LimitTimeContent.SetActive( true );
			DateTime bTime = sData.GetBeginTime();
			DateTime eTime = sData.GetEndTime();
			m_LimitTimeText.text = TextMeshHelper.WarpWord(string.Format("{0}/{1}/{2}~[L]{3}/{4}/{5}", bTime.Year, bTime.Month, bTime.Day, eTime.Year, eTime.Month, eTime.Day), 12);
			
			// The remaining time is shown only while the end is still ahead. Once the end is
			// reached or passed, the line stays hidden.
			TimeSpan remainTime = Mit2DUtility.RemainTime( eTime );
			m_RemainTimeText.gameObject.SetActive(false);
			if (remainTime.TotalSeconds > 0)
			{
				m_RemainTimeText.gameObject.SetActive(true);
				m_RemainTimeText.text = string.Format(GameDataDB.StrID(1406), Mit2DUtility.TimeSpanToString(remainTime));
			}
		}
		else if (sData.BeginTime != "-1" &&
		         sData.EndTime == "-1")
		{
			m_NeedText.gameObject.SetActive( false );
			m_LimitTimeContent.SetActive( true );	
			DateTime bTime = sData.GetBeginTime();
			m_LimitTimeText.text = TextMeshHelper.WarpWord(string.Format("{0}/{1}/{2}~", bTime.Year, bTime.Month, bTime.Day), 12);					
			m_RemainTimeText.gameObject.SetActive(false);
		}
		else if (sData.BeginTime == "-1" &&
		         sData.EndTime != "-1")
		{
			m_NeedText.gameObject.SetActive( false );
			m_LimitTimeContent.SetActive( true );
			DateTime eTime = sData.GetEndTime();
			m_LimitTimeText.text = TextMeshHelper.WarpWord(string.Format("~{0}/{1}/{2}", eTime.Year, eTime.Month, eTime.Day), 12);
			
			TimeSpan remainTime = Mit2DUtility.RemainTime( eTime );
			m_RemainTimeText.gameObject.SetActive(false);
			if (remainTime.TotalSeconds > 0)
			{
				m_RemainTimeText.gameObject.SetActive(true);
				m_RemainTimeText.text = string.Format(GameDataDB.StrID(1406), Mit2DUtility.TimeSpanToString(remainTime));
			}
		}
		
		m_MaxContent.gameObject.SetActive(false);

        // Unlimited items show how many the player holds. Limited items hide that count and also
        // the remaining-time line set above, even when a sale window exists.
        if (sData.MaxBuyCount < 0) //永久持久性商品 MaxBuyCount = -1
        {
            m_HaveCountText.gameObject.SetActive(true);
            m_LimitBuyText.gameObject.SetActive(false);
            m_LimitBuyCount.gameObject.SetActive(false);
        }
        else //可能包含一個以上的購買數量 MaxBuyCount >= 0
        {
            m_HaveCountText.gameObject.SetActive(false);
            m_RemainTimeText.gameObject.SetActive(false);
            
            //1.顯示"購買次數已達上限"或回合定期購買的剩餘限制次數
            if (sData.MaxBuyCount > 0)
            {
                // MaxBuyCount 0 shows no limit text, and any positive value shows it filled with
                // the limit.
                m_LimitBuyText.text = string.Format(GameDataDB.StrID(1405), sData.MaxBuyCount);
                m_LimitBuyText.gameObject.SetActive(true);
            }
            else
            {
                m_LimitBuyText.gameObject.SetActive(false);
            }

            //2.activate "(本月)你已經購買sData.buyCount次"文字
            Vector3 pos = m_LimitBuyText.transform.localPosition;
            // When more than one purchase is allowed, the purchases-so-far line appears and the
            // limit text moves up to y 25 to make room. For example, MaxBuyCount 3 shows buyCount
            // against 3, while MaxBuyCount 1 keeps the limit text at y 0.
            if (sData.MaxBuyCount > 1)
            {
                m_LimitBuyCount.gameObject.SetActive(true);                            
                m_LimitBuyCount.text = string.Format(GameDataDB.StrID(1452), buyCount, sData.MaxBuyCount); // 本月你已經購買 {0} 次
                pos.y = 25;
            }
            else
            {
                pos.y = 0;
            }
            m_LimitBuyText.transform.localPosition = pos;
        }
		
		// Normal items count the stack held under the record's GUID, or 0 if there is none. The
		// max badge appears once that count reaches MaxHeap, unless MaxHeap is -1; holding 99 with
		// MaxHeap 99 shows it. Capacity upgrades show the matching resource's current maximum
		// instead, and any other service type shows 0.
		if (sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_NormalItem)
		{
			int haveCount = 0;
			S_ItemData item = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID( sData.GetGUID () );
			if ( item != null )
			{
				haveCount += item.count;
			}
			
			m_HaveCountText.text = string.Format("{0}{1:N0}", GameDataDB.StrID(1423), haveCount);	

			if (sData.MaxHeap != -1 && haveCount >= sData.MaxHeap)
			{
				m_MaxContent.gameObject.SetActive(true);
			}
		}
		else
		{
			int haveCount = 0;
			
			if (sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Worker)
			{
				haveCount = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow( ENUM_ResourceMaxType.ENUM_ResourceMax_Worker );
			}
			else if (sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_Citizen)
			{
				haveCount = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow( ENUM_ResourceMaxType.ENUM_ResourceMax_Citizen );
			}
			else if (sData.ServiceType == ENUM_ItemMallServiceType.ENUM_IMService_AddMax_BarrackStarLv)
			{
				haveCount = Project2App.instance.roleSystem.GetRoleData().GetResourceMaxNow( ENUM_ResourceMaxType.ENUM_ResourceMax_BarrackStarLv );
			}
			
			m_HaveCountText.text = string.Format("{0}{1:N0}", GameDataDB.StrID(1423), haveCount);	
		}
		
		// Applied last so it overrides the base reset and any earlier step.
		m_BaseSprite_Disable.gameObject.SetActive(false);
		if (!bCanBuy)
		{
			m_BaseSprite_Disable.gameObject.SetActive(true);	
		}
	}
	
	public override void SetEmpty()
	{
		base.SetEmpty();
	}
}
 

/// <summary>
/// Slot for real-money store products. The base fills the name, icon and discount badge. This class
/// then replaces the price with the store's localized string, matched by GooglePlayID, and derives
/// a pre-discount price from it.
/// </summary>
public class cUI_ItemMallIAPSlot : cUI_ItemMallBaseSlot
{
	public GameObject m_LimitContent;	
	public GameObject m_LimitTimeContent;
	public TextMesh m_LimitTimeText;
	public TextMesh m_RemainTimeText;
	public TextMesh m_LimitBuyText;
	public TextMesh m_LimitBuyCount;
	public TextMesh PriceTextMesh;
	public TextMesh PrediscountedPriceTextMesh;
	
	/// <summary>
	/// Adds the sale-window, limit and two price-text lookups. Both price texts must also carry a
	/// MitOutlineText, which is fetched each time the text changes.
	/// </summary>
	public override void Init(GameObject GameObjectParent)
	{
		base.Init(GameObjectParent);
		
		m_LimitContent = GameObjectParent.transform.Find("ButtonGraphic/LimitContent").gameObject;
		m_LimitTimeContent = GameObjectParent.transform.Find("ButtonGraphic/LimitContent/LimitTimeContent").gameObject;
		m_LimitTimeText = m_LimitTimeContent.transform.Find("LimitTimeText").GetComponent<TextMesh>();
		m_RemainTimeText = m_LimitTimeContent.transform.Find("RemainTimeText").GetComponent<TextMesh>();
		m_LimitBuyText = m_LimitContent.transform.Find("LimitBuyText").GetComponent<TextMesh>();
		m_LimitBuyCount = m_LimitContent.transform.Find("LimitBuyCount").GetComponent<TextMesh>();
		
		PriceTextMesh = GameObjectParent.transform.Find("ButtonGraphic/MoneyBGSprite/MoneyIcon/PriceTextMesh").GetComponent<TextMesh>();
		PrediscountedPriceTextMesh = GameObjectParent.transform.Find("ButtonGraphic/MoneyBGSprite/MoneyIcon/PrediscountedPriceTextMesh").GetComponent<TextMesh>();
	}
	
	/// <summary>
	/// Only a window with both a start and an end is shown, converted to local time. Items with
	/// MaxBuyCount above 0 hide the remaining time and use the same two-line limit layout as goods
	/// slots. buyCount is only displayed.
	/// </summary>
	public void SetData( S_ItemMall_Tmp sData, int buyCount)
	{
		if (sData == null)
		{
			return ;
		}
		
		base.SetData(sData);
		
		m_LimitTimeContent.SetActive(false);
		m_RemainTimeText.gameObject.SetActive(false);
		// time limit
		if (sData.BeginTime != "-1" && sData.EndTime != "-1") {
			m_LimitTimeContent.SetActive (true);
			DateTime bTime = sData.GetBeginTime ();
			DateTime eTime = sData.GetEndTime ();
			// ToLocalTime treats a DateTime of unspecified kind as UTC, so the dates shift into
			// the device's time zone unless they are already local.
			bTime = bTime.ToLocalTime ();
			eTime = eTime.ToLocalTime ();

			if (m_IsBigSlot) {
				m_LimitTimeText.text = TextMeshHelper.WarpWord (string.Format ("{0}/{1}/{2}~[L]{3}/{4}/{5}", bTime.Year, bTime.Month, bTime.Day, eTime.Year, eTime.Month, eTime.Day), 12);
			} else {
				m_LimitTimeText.text = TextMeshHelper.WarpWord (string.Format ("{0}/{1}/{2}~[L]{3}/{4}/{5}", bTime.Year, bTime.Month, bTime.Day, eTime.Year, eTime.Month, eTime.Day), 12);
			}
			
			TimeSpan remainTime = Mit2DUtility.RemainTime (eTime);
			if (remainTime.TotalSeconds > 0) {
				m_RemainTimeText.gameObject.SetActive (true);
				m_RemainTimeText.text = string.Format (GameDataDB.StrID (1406), Mit2DUtility.TimeSpanToString (remainTime));
			}
		}
		
		// max count
		m_LimitBuyText.gameObject.SetActive( false );
		m_LimitBuyCount.gameObject.SetActive( false );
		
		//產品有限購選項 m_LimitBuyText or m_LimitBuyCount 會啟用
		if( sData.MaxBuyCount > 0 )
		{
			//產品還在持續購買期間 移除剩餘時間
			m_RemainTimeText.gameObject.SetActive(false);

			//---------------------Top元件"您的購買次數已達上限。"---------------------
			m_LimitBuyText.text = string.Format(GameDataDB.StrID(1405), sData.MaxBuyCount);
			m_LimitBuyText.gameObject.SetActive(true);



			//---------------------Bottom元件 "(本月) 您已經購買次數"---------------------
			Vector3 pos = m_LimitBuyText.transform.localPosition;
			if (sData.MaxBuyCount > 1)
			{
				m_LimitBuyCount.gameObject.SetActive(true);                            
				m_LimitBuyCount.text = string.Format(GameDataDB.StrID(1452), buyCount, sData.MaxBuyCount); // 本月你已經購買 {0} 次
				pos.y = 25;
			}
			else
			{
				pos.y = 0;
			}
			m_LimitBuyText.transform.localPosition = pos;
		}
		//產品沒購買次數 限制 則移除相關文字元件


		//iap----------------------------------------------------------------

		m_LocalID = sData.GooglePlayID;
		

		// These stay empty and zero when no product in the mall's IAP list has this LocalId, and
		// the price text is then hidden. The first match by LocalId is used.
		string localizedPriceString = string.Empty;
		float priceInLocalCurrency = 0;
		foreach (PurchasableItem item in Singleton<GUIItemMall>.instance.m_IAP_Items)
		{
			if (item.LocalId == sData.GooglePlayID)
			{
				localizedPriceString = item.localizedPriceString;
				priceInLocalCurrency = (float)item.priceInLocalCurrency;
				break;
			}
		}

		// Drops a zero fraction: "$5.00" splits into "$5" and "00", "00" parses as 0, and the text
		// becomes "$5", while "$4.99" is left alone. Only '.' counts as the decimal mark, and
		// priceSplit keeps the split of the unstripped string for the checks below.
		string[] priceSplit = localizedPriceString.Split('.');
		if (priceSplit.Length >= 2)
		{
			int fraction;
			if (Int32.TryParse(priceSplit[1], out fraction) && fraction == 0)
			{
				localizedPriceString = localizedPriceString.Replace(".00", string.Empty);
			}
		}

		m_NormalMoneyText.gameObject.SetActive (false);
		//售價
		if (localizedPriceString != string.Empty)
		{
			PriceTextMesh.text = localizedPriceString;
			PriceTextMesh.gameObject.SetActive(true);
			// Refreshes the outline after the text changes.
			PriceTextMesh.GetComponent<MitOutlineText>().UpdateFont();
		}
		else
		{
			PriceTextMesh.gameObject.SetActive(false);
		}
		
		// 折扣類產品
		if (sData.Discount < 100)
		{
			// A Discount below 100 means a sale, and the badge shows the saving the same way as in
			// the base.
			if (m_FlareEffect.activeInHierarchy == false)
			{
				m_FlareEffect.SetActive(true);
			}
			
			m_PercentContent.SetActive(true);
			m_PercentText.text = string.Format("{0:N0}%", 100 - sData.Discount);
			
			PrediscountedPriceTextMesh.gameObject.SetActive(true);
			
			// Recovers the list price from the paid one: 4.99 at Discount 50 gives 4.99 / 0.5 =
			// 9.98. When the paid price is whole, the result is floored, so 80 at Discount 30
			// gives 266.67 and then 266.
			float oriPrice = priceInLocalCurrency / (sData.Discount / 100.0f);
			
			float decSeat = (float)Math.Floor(priceInLocalCurrency);
			decSeat = priceInLocalCurrency - decSeat;
			
			if (decSeat == 0)
			{
				oriPrice = (float)Math.Floor(oriPrice);
			}
			
			// priceUnit is the number formatted the way the store string should show it, so
			// removing it leaves only the currency symbol: "$4.99" with N2 gives "4.99" and a
			// currency of "$". Replace removes nothing if the current culture formats the number
			// differently from the store string.
			string priceUnit = null;
			if (priceSplit.Length >= 2)
			{
				int fraction;
				if (Int32.TryParse(priceSplit[1], out fraction) && fraction == 0)
				{
					priceUnit = String.Format("{0:N0}", priceInLocalCurrency);
				}
				else
				{
					priceUnit = String.Format("{0:N2}", priceInLocalCurrency);
				}
			}
			else
			{
				priceUnit = String.Format("{0:N0}", priceInLocalCurrency);
			}

			string currency = localizedPriceString.Replace(priceUnit, string.Empty);
			
			// This split uses the already stripped string, so "$5.00" counts as whole and the
			// original price has no decimals ("$10" at Discount 50). "$4.99" keeps two decimals
			// ("$9.98").
			if (localizedPriceString.Split('.').Length >= 2)
			{
				PrediscountedPriceTextMesh.text = string.Format("{0}{1:N}", currency, oriPrice);
			}
			else
			{
				PrediscountedPriceTextMesh.text = string.Format("{0}{1:N0}", currency, oriPrice);
			}
			
			// A {0:N0} format on a string argument leaves it unchanged, so this sets the same
			// localized price again.
			PriceTextMesh.text = string.Format("{0:N0}", localizedPriceString);
			
			PriceTextMesh.GetComponent<MitOutlineText>().UpdateFont();
			PrediscountedPriceTextMesh.GetComponent<MitOutlineText>().UpdateFont();
		}
		else
		{
			PrediscountedPriceTextMesh.gameObject.SetActive(false);
		}
		
	}
	
	public override void SetEmpty()
	{
		base.SetEmpty();
	}
}

/// <summary>
/// Slot for protection items. Unlike the other subclasses, it overrides the one-argument SetData.
/// </summary>
public class cUI_ItemMallProtectSlot : cUI_ItemMallBaseSlot
{
	public TextMesh m_CoolDownTitleText;
	public TextMesh m_CoolDownTimeText;
	
	public override void Init(GameObject GameObjectParent)
	{
		base.Init(GameObjectParent);
		
		m_CoolDownTitleText = GameObjectParent.transform.Find("ButtonGraphic/CoolDownContent/CoolDownTitleText").GetComponent<TextMesh>();
		m_CoolDownTimeText = GameObjectParent.transform.Find("ButtonGraphic/CoolDownContent/CoolDownTimeText").GetComponent<TextMesh>();
	}
	
	/// <summary>
	/// While the player's protection cool-down is running, the slot is disabled and shows the time
	/// left. Otherwise it shows the protection the item grants, Count times 5 hours, so Count 3
	/// gives 15 hours.
	/// </summary>
	public override void SetData( S_ItemMall_Tmp sData )
	{
		if (sData == null)
		{
			return ;
		}
		
		base.SetData(sData);
		
		m_BaseSprite_Disable.gameObject.SetActive(false);
		
		TimeSpan remainCD = Mit2DUtility.RemainTime( Project2App.instance.roleSystem.m_PlayerRoleData.baseRoleData.protectCD );
		if( remainCD.TotalSeconds > 0 )
		{
			m_BaseSprite_Disable.gameObject.SetActive(true);
			
			m_CoolDownTitleText.text = GameDataDB.StrID(1416);
			m_CoolDownTimeText.text = string.Format("{0}", Mit2DUtility.TimeSpanToString(remainCD));
		}
		else
		{
			TimeSpan protectTimeSpan = new TimeSpan(sData.Count * 5, 0, 0);
			
			m_CoolDownTitleText.text = GameDataDB.StrID(1417);
			m_CoolDownTimeText.text = string.Format("{0}", Mit2DUtility.TimeSpanToString(protectTimeSpan));
		}
	}
	
	public override void SetEmpty()
	{
		base.SetEmpty();
	}
}
