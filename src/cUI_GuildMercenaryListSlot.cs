using UnityEngine;

/// <summary> 聯盟傭兵列表物件 </summary>
public class cUI_GuildMercenaryListSlot : MonoBehaviour
{
    /// <summary> Frame </summary>
    public tk2dSprite m_Frame = null;
    /// <summary> 市民 icon </summary>
    public tk2dSprite m_CitizenIcon = null;
    /// <summary> 市民 遮罩 </summary>
    public tk2dSprite m_CitizenMask = null;
    /// <summary> 星 </summary>
    public tk2dSprite m_StarIcon = null;
    /// <summary> LV </summary>
    public TMPro.TextMeshPro m_LVText = null;
    /// <summary> 花費 </summary>
    public TMPro.TextMeshPro m_CostText = null;
    /// <summary> TextHP </summary>
    public TextMesh m_HPText = null;
    /// <summary> 品質 quility HP </summary>
    public tk2dSprite m_HPQuilitySprite = null;
    /// <summary> TextAttack </summary>
    public TextMesh m_AttackText = null;
    /// <summary> 品質 quility Attack </summary>
    public tk2dSprite m_AttackQuilitySprite = null;
    /// <summary> TextDefense </summary>
    public TextMesh m_DefenseText = null;
    /// <summary> 品質 quility Defense </summary>
    public tk2dSprite m_DefenseQuilitySprite = null;
    /// <summary> 角色名稱 </summary>
    public SmartTextMesh m_RoleName = null;
    /// <summary> 選擇框 </summary>
    public GameObject m_SelectContent = null;

    public tk2dUIItem m_ItemButton = null;

    // 傭兵屬性資料庫 DBID
    public int m_roleDBID = -1;

    // test
    public tk2dTextMesh m_TextDebugDBID = null;

    /// <summary> 停用 </summary>
    public bool m_Disable = false;

    public void SetData(MercenaryData mercenayrData)
    {
        S_Citizen_Tmp citizen_Tmp = GameDataDB.CitizenDB.GetData(mercenayrData.tmpID);

        // A missing template returns before anything is set, so a reused slot keeps the previous
        // mercenary's id, images and text.
        if (citizen_Tmp == null)
        {
            Mit2DUtility.DebugErrorLogForUnityEditor("SetData - can't find citizen template");
            return;
        }

        // 傭兵屬性資料庫 DBID
        m_roleDBID = mercenayrData.roleDBID;

        // test
        m_TextDebugDBID.text = string.Empty;
        m_TextDebugDBID.gameObject.SetActive(false);

        if (!m_CitizenIcon.SetSprite(citizen_Tmp.ResID))
        {
            Debug.LogWarning("Resources can't find! CitizenTempleteID: " + citizen_Tmp.GUID + ", ResID: " + citizen_Tmp.ResID);
        }

        // 身體星級 frame color
        string frameName = "Frame1_Star" + citizen_Tmp.StarLV.ToString();
        m_Frame.SetSprite(frameName);

        // 身體星級
        string spriteName = "Icon_Star" + citizen_Tmp.StarLV.ToString();
        m_StarIcon.SetSprite(spriteName);

        m_LVText.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), mercenayrData.normalLV);
        m_CostText.text = string.Format("{0:N0}", mercenayrData.cost);
        m_HPText.text = string.Format("{0:N0}", mercenayrData.maxHP);  //提昇前
        m_HPQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(mercenayrData.quility_MaxHP));
        // Attack is shown as damage per second from the template and the raw attack value, not as
        // the raw number.
        m_AttackText.text = string.Format("{0:N0} /s", Mit2DUtility.GetAttackDPS(citizen_Tmp, mercenayrData.attack));
        m_AttackQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(mercenayrData.quility_Attack));
        m_DefenseText.text = string.Format("{0:N0}", mercenayrData.defense);       //提昇前
        m_DefenseQuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(mercenayrData.quility_Defense));
        m_RoleName.UnwrappedText = mercenayrData.roleName;

        // A mercenary that is already hired is masked and its button disabled. Otherwise both are
        // restored, so reused slots stay correct.
        if (Singleton<GUIGuildMenu>.instance.m_GuildMercenary.CheckIfMercenaryHired(m_roleDBID))
        {
            SetCitizenDisable(true);
        }
        else
        {
            SetCitizenDisable(false);
        }
    }

    /// <summary> 設定 市民 停用 </summary>
    private void SetCitizenDisable(bool isDisable)
    {
        m_CitizenMask.gameObject.SetActive(isDisable);
        m_ItemButton.enabled = !isDisable;
    }
}
