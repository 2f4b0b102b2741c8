/*
 * Fills one summon slot paid with tickets. Init finds the child widgets under fixed paths. SetData
 * loads the icon, writes a note with the castle level requirement and the sale dates, and shows
 * how many tickets the player holds. It greys out the slot when the castle level is too low, the
 * sale-time check fails, or no tickets are held. Init must run before SetData.
 */
using UnityEngine;
using System;
using TMPro;

public class cUI_SummonByTicketSlot : cUI_SummonBaseSlot
{
    //button
    public tk2dSlicedSprite m_BaseSprite_Disable;

    //文字區
    public TextMesh m_NoteText;

    public TextMeshPro m_TicketCountTop;
    public TextMeshPro m_TicketCountText;

    public override void Init(GameObject GameObjectParent)
    {
        base.Init(GameObjectParent);

        //====================================================================================
        //button
        m_BaseSprite_Disable = GameObjectParent.transform.Find("ButtonGraphic/ButtonGraphic_Disable").GetComponent<tk2dSlicedSprite>();

        //====================================================================================
        //文字區
        m_NoteText = GameObjectParent.transform.Find("ButtonGraphic/NoteText").GetComponent<TextMesh>();

        m_TicketCountTop = GameObjectParent.transform.Find("ButtonGraphic/NameContent/TicketCountTop").GetComponent<TextMeshPro>();
        m_TicketCountText = GameObjectParent.transform.Find("ButtonGraphic/TicketCountContent/TicketCountText").GetComponent<TextMeshPro>();
    }

    /// <summary>
    /// Null data leaves the slot unchanged; a missing gacha template logs and returns after
    /// base.SetData, keeping the earlier note, count and grey state.
    /// </summary>
    public override void SetData(S_ItemMall_Tmp sData)
    {
        if (sData == null)
            return;

        base.SetData(sData);

        //取得扭蛋的資料
        S_Gacha_Tmp sGachaData = GameDataDB.GachaDB.GetData(sData.GUID);

        if (sGachaData == null)
        {
            Debug.Log("找不到轉蛋的樣板資料，GUID: " + sData.GUID);
            return;
        }

        int currGachaLv = sGachaData.GetMaxLvPos() + 1;
        currGachaLv = Mathf.Min(currGachaLv, 5);

        //讀取圖片
        string resID = "G_" + sData.IconResID;

        Project2App.instance.m_TextureManager.DoPreLoadTexture(resID,
                                                                new BrabeRix.TextureLoaded(SetTexture));

        //點不起來
        bool canSelect = true;

        //設置資訊訊息
        string Info = string.Empty;

        //////////////////////////////////////
        //目前的城堡等級不夠
        if (sData.RequireLV > Project2App.instance.roleSystem.GetRoleData().GetCastleLv())
        {
            canSelect = false;

            Info += string.Format(GameDataDB.StrID(106), sData.RequireLV);
        }

        ////////////////////////////////////////
        if (sData.BeginTime != "-1" && sData.EndTime != "-1")
        {
            DateTime BeginTime = sData.GetBeginTime();
            DateTime EndTime = sData.GetEndTime();

            if (Info != string.Empty) Info += "\n";

            Info += string.Format("{0}/{1}/{2}~\n{3}/{4}/{5}",
                                    BeginTime.Year, BeginTime.Month, BeginTime.Day,
                                    EndTime.Year, EndTime.Month, EndTime.Day);
        }
        else if (sData.BeginTime != "-1")
        {
            DateTime BeginTime = sData.GetBeginTime();

            if (Info != string.Empty) Info += "\n";

            Info += string.Format("{0}/{1}/{2}起",
                                   BeginTime.Year, BeginTime.Month, BeginTime.Day);
        }
        else if (sData.EndTime != "-1")
        {
            DateTime EndTime = sData.GetEndTime();

            if (Info != string.Empty) Info += "\n";

            Info += string.Format("{0}/{1}/{2}止",
                                   EndTime.Year, EndTime.Month, EndTime.Day);
        }

        //檢查販售日期
        if (!Project2App.instance.roleSystem.GetRoleData().CheckSellTime(sData))
        {
            canSelect = false;
        }


        //文字斷字
        m_NoteText.text = TextMeshHelper.WarpWord(Info, 14);

        //////////////////////////////////////
        //所需要的票券的數量是否足夠

        S_ItemData sItemData = Project2App.instance.roleSystem.GetRoleData().GetItemData_ByItemDBFID(sData.RelationGUID);
        if (sItemData != null)
        {
            //數量目前等於0
            if (sItemData.count == 0)
                canSelect = false;

            m_TicketCountTop.text = m_TicketCountText.text = string.Format("x{0:N0}", sItemData.count);
        }
        else
        {
            //完全沒有這類型的數量
            canSelect = false;
            m_TicketCountTop.text = m_TicketCountText.text = string.Format("x{0:N0}", 0);
        }

        RemoveBaseDisableBaseCallList(m_Base.gameObject);
        // The overlay is hidden first and then shown again only when a check failed, so a reused
        // slot does not keep an old grey state.
        m_BaseSprite_Disable.gameObject.SetActive(false);

        //如果是不能買的話  將Banner設為灰色
        if (!canSelect)
        {
            m_BaseSprite_Disable.gameObject.SetActive(true);
        }
    }
    public override void SetEmpty()
    {
        base.SetEmpty();
    }

    /// <summary>
    /// Shows either the top ticket count or the name label, never both.
    /// </summary>
    public void ShowMoneyTop(bool show)
    {
        m_TicketCountTop.gameObject.SetActive(show);
        m_NameText.gameObject.SetActive(!show);
    }
}
