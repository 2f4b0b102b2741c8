/*
 * Drives a castle info/upgrade slot that shows either a unit template or a citizen template. Init
 * must run first: it finds the child objects by path, fills placeholder text and records the
 * ButtonGraphic size that later bounds the unit sprite. SetUnitData shows the unit group, its name
 * and level, and how many more of this unit the next castle level allows, then scales the sprite
 * down to fit. SetCitizenData shows the citizen group with its name, icon and star sprite.
 * m_Unit_Tmp and m_Citizen_Tmp record which kind was set last, and the other field is nulled.
 */
using UnityEngine;


/// <summary> InfoAssign 物件 </summary>
public class cUI_InfoAndUpgradeCastleSlot
{
    /// <summary> 物件按鈕 </summary>
    public tk2dUIItem m_Base = null;

    /// <summary> 名稱 </summary>
    public TextMesh m_NameText = null;
    //內容物件
    /// <summary> LV: </summary>
    public tk2dTextMesh m_LVTitleText = null;
    /// <summary> LV 數值 </summary>
    public tk2dTextMesh m_LVValueText = null;

    /// <summary> 士兵內容物件 </summary>
    public GameObject m_UnitContent = null;
    /// <summary> 士兵圖片 </summary>
    public tk2dSprite m_UnitSprite = null;

    public TMPro.TextMeshPro m_PlusText = null;

    /// <summary> 市民內容物件 </summary>
    public GameObject m_CitizenContent = null;
    /// <summary> 市民圖片 </summary>
    public tk2dSprite m_CitizenSprite = null;
    /// <summary> 星級圖片 </summary>
    public tk2dSprite m_StarLV = null;


    /// <summary> 單位樣板 </summary>
    public S_Unit_Tmp m_Unit_Tmp = null;
    /// <summary> 市民樣板 </summary>
    public S_Citizen_Tmp m_Citizen_Tmp = null;


    /// <summary>
    /// Size of the ButtonGraphic sliced sprite, captured once in Init and used as the fitting box
    /// for unit sprites.
    /// </summary>
    Vector2 m_BaseSize;

    // 初始化
    //輸入父物件
    public void Init(GameObject GameObjectParent)
    {
        m_Base = GameObjectParent.GetComponent<tk2dUIItem>();

        //背景
        m_BaseSize = m_Base.transform.Find("ButtonGraphic").GetComponent<tk2dSlicedSprite>().dimensions;

        //名稱
        m_NameText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/Name3DText").GetComponent<TextMesh>();
        // Placeholder name and level shown until SetUnitData or SetCitizenData writes real values.
        m_NameText.text = "名稱名稱名稱七";

        //LV:
        m_LVTitleText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/LVTitleText").GetComponent<tk2dTextMesh>();
        m_LVTitleText.text = "LV:";

        //LV 數值
        m_LVValueText = GameObjectParent.transform.Find("ButtonGraphic/MainContent/LVTitleText/LVValueText").GetComponent<tk2dTextMesh>();
        m_LVValueText.text = "99";


        //內容物件
        m_UnitContent = GameObjectParent.transform.Find("ButtonGraphic/UnitContent").gameObject;

        //士兵圖片
        m_UnitSprite = m_UnitContent.transform.Find("UnitSprite").GetComponent<tk2dSprite>();

        m_PlusText = m_UnitContent.transform.Find("PlusText").GetComponent<TMPro.TextMeshPro>();


        //內容物件
        m_CitizenContent = GameObjectParent.transform.Find("ButtonGraphic/CitizenContent").gameObject;

        //市民圖片
        m_CitizenSprite = m_CitizenContent.transform.Find("CitizenSprite").GetComponent<tk2dSprite>();

        //星級圖片
        m_StarLV = m_CitizenContent.transform.Find("StarLVSprite").GetComponent<tk2dSprite>();
    }

    /// <summary> 設定士兵資料 </summary>
    public void SetUnitData(S_Unit_Tmp sData)
    {
        // Null input returns at once and leaves the previous display untouched.
        if (sData == null)
        {
            return;
        }

        // Only one template is kept. Nulling the citizen template marks the slot as showing a
        // unit.
        m_Unit_Tmp = sData;
        m_Citizen_Tmp = null;

        m_UnitContent.SetActive(true);
        m_CitizenContent.SetActive(false);

        m_NameText.text = sData.Name_CH;
        m_LVValueText.text = sData.Level.ToString();
        // The castle data and its template are needed only for the plus count. If either is
        // missing, the method returns after writing the name and level, leaving the plus text and
        // sprite as they were.
        S_BuildingData pCastleData = Project2App.instance.roleSystem.GetRoleData().GetBuildingData_Castle();

        if (pCastleData == null)
        {
            Debug.LogWarning("pCastleData == null");
            return;
        }

        S_Unit_Tmp pCastleTemplete = GameDataDB.UnitDB.GetData(pCastleData.tmpID);

        if (pCastleTemplete == null)
        {
            Debug.LogWarning("pCastleTemplete == null, BuildingTemplete GUID: " + pCastleData.tmpID);
            return;
        }

        int nowCastleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
        // MaxCount is indexed by castle level minus one, clamped to 0, e.g. level 3 reads index 2
        // and level 0 reads index 0.
        int listLevel = System.Math.Max(nowCastleLv - 1, 0);
        int nowCastleLvUnitCount = m_Unit_Tmp.MaxCount[listLevel];
        int nextCastleLvUnitCountAdd = 0;

        // At the castle's max level there is no next level, so the added count stays 0 and the
        // label reads +0.
        if (nowCastleLv < pCastleTemplete.MaxLevel)
        {
            // This is the current level used as an index, which is the next level's entry, e.g.
            // level 3 reads index 3. The bounds check below keeps it inside MaxCount.
            int nextListLevel = System.Math.Max(nowCastleLv - 1 + 1, 0);

            if (nextListLevel < m_Unit_Tmp.MaxCount.Count)
            {
                // Example: with MaxCount 5, 8, 12 at castle level 2, the result is 12 - 8 = 4 and
                // the label reads +4.
                nextCastleLvUnitCountAdd = m_Unit_Tmp.MaxCount[nextListLevel] - nowCastleLvUnitCount;
            }
        }

        m_PlusText.text = "+" + nextCastleLvUnitCountAdd;

        if (sData.UnitResID != null)
        {
            // Scale is reset first so the measured bounds give the sprite's natural size, not a
            // reduction left from a previous unit.
            m_UnitSprite.scale = new Vector3(1, 1, 1);
            SpriteHelper.SetBuildingSprite(m_UnitSprite, sData);
            Vector3 size = m_UnitSprite.GetUntrimmedBounds().size;

            // The longer side decides the fit. A sprite already within the box keeps scale 1 and
            // is never enlarged.
            if (size.x >= size.y)
            {
                if (size.x > m_BaseSize.x)
                {
                    // Leaves a 30-unit margin, e.g. a box width of 200 and a sprite width of 340
                    // give 170 / 340 = 0.5. The same value is applied to both axes, keeping the
                    // aspect ratio.
                    float scaleValue = (m_BaseSize.x - 30) / size.x;
                    m_UnitSprite.scale = new Vector3(scaleValue, scaleValue, 1.0f);
                }
            }
            else
            {

                if (size.y > m_BaseSize.y)
                {
                    float scaleValue = (m_BaseSize.y - 30) / size.y;
                    m_UnitSprite.scale = new Vector3(scaleValue, scaleValue, 1.0f);
                }
            }


        }
    }

    /// <summary> 設定市民資料 </summary>
    public void SetCitizenData(S_Citizen_Tmp sData)
    {
        if (sData == null)
        {
            return;
        }

        // Mirrors SetUnitData: nulling the unit template marks citizen mode, and the unit group is
        // hidden.
        m_Unit_Tmp = null;
        m_Citizen_Tmp = sData;

        m_UnitContent.SetActive(false);
        m_CitizenContent.SetActive(true);

        m_NameText.text = sData.VocName_CH;
        // Citizen templates are shown at level 1 here.
        m_LVValueText.text = 1.ToString();

        // 頭像
        if (!m_CitizenSprite.SetSprite(m_Citizen_Tmp.ResID))
        {
            Debug.LogWarning("Resources can't find! CitizenTempleteID: " + sData.GUID + ", ResID: " + sData.ResID);
        }

        // 星星
        string spriteName = "Icon_Star" + sData.StarLV.ToString();
        // The star sprite follows the Icon_Star plus StarLV naming, e.g. StarLV 4 gives
        // Icon_Star4.
        m_StarLV.SetSprite(spriteName);
    }
}
