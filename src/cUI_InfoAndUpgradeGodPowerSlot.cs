/*
 * Shows one god power entry in the info-and-upgrade screen. Init must run first to find the icon,
 * value and requirement children under the slot. SetData reads the unit template and building data
 * held by the GUIInfoAndUpgrade singleton and takes the power's level and stored count from the
 * player's data at that position. It then builds the god power template ID from position and
 * level. When the building level meets the power's EnableLv, it shows the stored count against
 * MaxHeap. Otherwise it shows a red 0/0, a requirement text and a disabled icon.
 */
using UnityEngine;

/// <summary> InfoAssign 物件 </summary>
public class cUI_InfoAndUpgradeGodPowerSlot
{
    /// <summary> 物件按鈕 </summary>
    public tk2dUIItem m_Base = null;
    /// <summary> 神力圖示 </summary>
    public tk2dSprite m_GodPowerSprite = null;
    /// <summary> 神力數值文字 </summary>
    public TextMesh m_GodPowerValueText = null;
    /// <summary> 神力需求文字 </summary>
    public TextMesh m_GodPowerNeedText = null;

    private S_ItemMall_Tmp m_ItemMallTemplete;

    // 初始化
    //輸入父物件
    public void Init(GameObject GameObjectParent)
    {
        m_Base = GameObjectParent.GetComponent<tk2dUIItem>();

        //神力圖示
        m_GodPowerSprite = m_Base.transform.Find("GodPowerSprite").GetComponent<tk2dSprite>();
        //神力數值文字
        m_GodPowerValueText = m_Base.transform.Find("GodPowerValueText").GetComponent<TextMesh>();
        //神力需求文字
        m_GodPowerNeedText = m_Base.transform.Find("GodPowerNeedText").GetComponent<TextMesh>();
        // The requirement text is shown only by SetData, and only when the power is locked.
        m_GodPowerNeedText.gameObject.SetActive(false);
    }

    /// <summary> 帶入通用神力資訊 </summary>
    public void SetData(int GodPowerIndex)
    {
        // 如果是 宮殿 投入時 m_UnitTemplete 是空的
        if (Singleton<GUIInfoAndUpgrade>.instance.m_UnitTemplete == null)
        {
            // Without a unit template the method returns before touching any display, so the slot
            // keeps its previous state.
            return;
        }

        // The icon is turned on and both labels off. The branches below turn on the label that
        // applies.
        m_GodPowerSprite.gameObject.SetActive(true);
        m_GodPowerValueText.gameObject.SetActive(false);
        m_GodPowerNeedText.gameObject.SetActive(false);

        //建築解開等級
        int BuildingEnableLv = 1;

        //1.取得建築解開等級
        BuildingEnableLv = Singleton<GUIInfoAndUpgrade>.instance.m_UnitTemplete.Level;

        //判斷此神力是否可用
        bool IsGodPowerEnable = false;

        // 迴轉數
        int reverseCount = 1;
        // 儲存量
        int canStoreCapacity = 0;

        // 建築物資料不等於 null 代表都已經投入且已經升級、改變過了
        if (Singleton<GUIInfoAndUpgrade>.instance.m_BuildingData != null)
        {
            // Looks the power up by position. With no building data, or no power at this position,
            // the level stays 1 and the count stays 0.
            S_GodPower godPowerData = Project2App.instance.roleSystem.GetRoleData().GetGodPower_ByPos(GodPowerIndex);

            // 如果可以取得神力資料，代表之前就曾經開啟
            // 如果不行，代表建築被升到 lv2，可以開啟後面的神力
            if (godPowerData != null)
            {
                // 取得具體的迴轉等級數值
                reverseCount = godPowerData.lv;
                //取得某個神力現有的數量
                canStoreCapacity = godPowerData.nowCount;
            }
        }

        //4.根據神力位置與等級計算樣版 ID
        int godPowerTempIndex = (GodPowerIndex + 1) * 10 + reverseCount;
        //5.取得神力並帶入Templete
        S_GodPower_Tmp godPowerTemplete = GameDataDB.GodPowerDB.GetData(godPowerTempIndex);

        //6.判斷獲得的Templete是否是null
        if (godPowerTemplete == null)
        {
            // Template IDs are (position + 1) * 10 + level, e.g. position 0 at level 1 gives 11
            // and position 2 at level 3 gives 33. When that ID has no template, only a log is
            // written and both labels stay hidden.
            Debug.Log("無法取得神力樣版 GUID: " + godPowerTempIndex);
        }
        else
        {
            //e.取得技能Id
            S_Skill_Tmp skillTemplete = GameDataDB.SkillDB.GetData(godPowerTemplete.SkillTmpID);

            // A missing skill template only skips the icon update. The enable check and labels
            // below still run.
            if (skillTemplete == null)
            {
                Debug.Log("無法取得神力的技能樣版 skillTmpID: " + godPowerTemplete.SkillTmpID);
            }
            else
            {
                if (!m_GodPowerSprite.SetSprite(godPowerTemplete.SkillIconResID))
                {
                    Debug.LogWarning(string.Format("Resources can't find! GodPowerTmpID: {0}, SkillIconResID: {1}", 
                        godPowerTemplete.SkillTmpID, godPowerTemplete.SkillIconResID));
                }
            }

            // The power is enabled when the building template's level reaches its EnableLv, e.g.
            // level 3 against EnableLv 2.
            if (BuildingEnableLv >= godPowerTemplete.EnableLv)
            {
                IsGodPowerEnable = true;
            }

            //Base上的名稱和數量
            m_GodPowerValueText.text = (GodPowerIndex + 1) + "." + godPowerTemplete.Name_CH;

            if (IsGodPowerEnable)
            {
                m_GodPowerValueText.color = Color.white;

                // Normal and Upgrade both show count / MaxHeap, but Upgrade does so only when
                // template ID + 1 exists. In other show types, or when that template is missing,
                // the label keeps the position-and-name text set above.
                switch (Singleton<GUIInfoAndUpgrade>.instance.m_UIShowType)
                {
                    case ENUM_InfoAndUpgradeShowType.Normal:
                        {
                            // N0 adds group separators for the current culture, e.g. 1234 and 5000
                            // become 1,234 / 5,000.
                            m_GodPowerValueText.text = string.Format("{0:N0} / {1:N0}", canStoreCapacity, godPowerTemplete.MaxHeap);
                        }
                        break;
                    case ENUM_InfoAndUpgradeShowType.Upgrade:
                        {
                            //下一個神力的模板
                            S_GodPower_Tmp nextGodPowerTemplete = GameDataDB.GodPowerDB.GetData(godPowerTempIndex + 1);

                            if (nextGodPowerTemplete == null)
                            {
                                Debug.Log("無法取得神力樣版 GUID: " + (godPowerTempIndex + 1));
                            }
                            else
                            {
                                // 只有單純的 目前神力
                                m_GodPowerValueText.text = string.Format("{0:N0} / {1:N0}", canStoreCapacity, godPowerTemplete.MaxHeap);
                            }
                        }
                        break;
                }

                m_GodPowerValueText.gameObject.SetActive(true);
            }
            else
            {
                // 數值文字的部分
                m_GodPowerValueText.color = Color.red;
                // A locked power shows a red 0/0 regardless of its stored count.
                m_GodPowerValueText.text = "0/0";

                //需求文字
                m_GodPowerNeedText.text = string.Format(GameDataDB.StrID(4001), godPowerTemplete.EnableLv);
                //GodPowerSprite
                string spriteName = string.Format("{0}Disable_new", godPowerTemplete.SkillIconResID.Replace("new", string.Empty));
                // The disabled icon name removes every "new" from SkillIconResID and appends
                // Disable_new, e.g. IconFire_new becomes IconFire_Disable_new.
                m_GodPowerSprite.SetSprite(spriteName);

                // The requirement text is string 4001 with EnableLv filled in.
                m_GodPowerNeedText.gameObject.SetActive(true);
            }
        }
    }

    /// <summary> 空的神力時使用的 </summary>
    public void SetEmpty()
    {
    }
}
