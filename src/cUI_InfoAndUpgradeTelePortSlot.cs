/*
 * Shows one range tier of a teleport unit's location bonus inside the info-and-upgrade window.
 * Init caches the button's child parts and must run first. SetData reads the unit template and
 * display mode from the GUIInfoAndUpgrade singleton, shows the current bonus, and in upgrade modes
 * adds the gain the next level would bring.
 */
using UnityEngine;

public class cUI_InfoAndUpgradeTelePortSlot
{
	public tk2dUIItem m_Base;
	public tk2dSlicedSprite m_DisableSprite;
	public tk2dSprite m_LocationLVSprite;
	public TextMesh m_LocationLVValueText;
	public TextMesh m_LocationLVValuePlusText;
	public TextMesh m_LocationLVNeedText;

	/// <summary>
	/// Holds the last index passed to SetData.
	/// </summary>
	public int m_RangeIndex = 0;

	public void Init(GameObject GameObjectParent)
	{
		m_Base = GameObjectParent.GetComponent<tk2dUIItem>();
		
		m_DisableSprite = m_Base.transform.Find("ButtonGraphic_Disable").GetComponent<tk2dSlicedSprite>();
		m_DisableSprite.gameObject.SetActive(false);
		
		m_LocationLVSprite = m_Base.transform.Find("LocationLVSprite").GetComponent<tk2dSprite>();
		m_LocationLVValueText = m_Base.transform.Find("LocationLVValueText").GetComponent<TextMesh>();
		m_LocationLVValuePlusText = m_Base.transform.Find("LocationLVValuePlusText").GetComponent<TextMesh>();
		m_LocationLVNeedText = m_Base.transform.Find("LocationLVNeedText").GetComponent<TextMesh>();
		m_LocationLVNeedText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Does nothing if the window has no unit template. rangeIndex runs opposite to the range ID:
	/// index 0 maps to ID 5, and index 4 maps to ID 1.
	/// </summary>
	public void SetData( int rangeIndex )
	{
		if (Singleton<GUIInfoAndUpgrade>.instance.m_UnitTemplete == null)
		{
			return;
		}

		m_DisableSprite.gameObject.SetActive(false);
		m_LocationLVValueText.gameObject.SetActive(false);
		m_LocationLVNeedText.gameObject.SetActive(false);

		m_RangeIndex = rangeIndex;
		int lv = Singleton<GUIInfoAndUpgrade>.instance.m_UnitTemplete.Level;
		int rangeID = 5 - rangeIndex;

		float plus = C_RoleDataEx.CalLocationLvPlus(lv, rangeID);
		// Shown with one decimal place, so a bonus of 12.5 reads "12.5%".
		m_LocationLVValueText.text = string.Format("{0:N1}%", plus);
		m_LocationLVValueText.gameObject.SetActive(true);
		m_LocationLVValuePlusText.gameObject.SetActive(false);
		switch (Singleton<GUIInfoAndUpgrade>.instance.m_UIShowType)
		{
		case ENUM_InfoAndUpgradeShowType.Normal:

			break;
		case ENUM_InfoAndUpgradeShowType.Upgrade:
		case ENUM_InfoAndUpgradeShowType.Upgrading:
			// The next level is taken to be the template with the following GUID. If it is
			// missing, the method logs and returns with only the current bonus shown.
			S_Unit_Tmp sData = GameDataDB.UnitDB.GetData( Singleton<GUIInfoAndUpgrade>.instance.m_UnitTemplete.GetGUID() + 1 );

			if (sData == null)
			{
				Debug.Log("無法取得傳送門樣版 GUID: " + (Singleton<GUIInfoAndUpgrade>.instance.m_UnitTemplete.GetGUID() + 1));
				return ;
			}

			float nPlus = C_RoleDataEx.CalLocationLvPlus(sData.Level, rangeID);

			float nPlusDiff = nPlus - plus;
			// Only a positive gain is shown, placed right after the value text by shifting it by
			// that text's rendered width.
			if ( nPlusDiff > 0 )
			{
				m_LocationLVValuePlusText.text = string.Format(" + {0:N1}%", nPlusDiff);
				Vector3 v3 = m_LocationLVValueText.transform.localPosition;
				Bounds bounds = m_LocationLVValueText.renderer.bounds;
				v3.x += bounds.size.x;
				m_LocationLVValuePlusText.transform.localPosition = v3;
				m_LocationLVValuePlusText.gameObject.SetActive(true);
			}
			break;
		}
	}

	/// <summary>
	/// Has nothing to clear.
	/// </summary>
	public void SetEmpty()
	{

	}
}
