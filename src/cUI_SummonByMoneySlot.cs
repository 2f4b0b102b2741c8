/*
 * Fills one summon-screen purchase slot for a mall item bought with currency. Init finds the child
 * widgets under fixed paths and creates a yoyo rotation tween on the flare sprite, paused at once
 * and keyed by a name made from the slot and sprite names. SetData shows either the discounted or
 * the normal price, restarting that tween only for discounts. It greys the slot out when the
 * player's gacha level for the item's money type is below the level taken from the item GUID, and
 * for the matching newbie free mall-point item it shows a countdown to the next daily reset. Init
 * must run before SetData, which uses the found components and the tween name.
 */
using UnityEngine;
using System;
using Holoville.HOTween;
using MiniJSON;
using TMPro;

public class cUI_SummonByMoneySlot : cUI_SummonBaseSlot
{
    //旋轉資料
    public string m_RotateAniName;
    /// <summary>
    /// Local rotation of the flare sprite as found in the prefab; the tween's end rotation is
    /// derived from it.
    /// </summary>
    private Quaternion m_FlareOriLocalRotation;

    //button
    public tk2dSlicedSprite m_BaseSprite_Disable;
    public tk2dSprite m_FlareSprite;

    //文字區
    public GameObject m_PercentContent;
    public TextMeshPro m_PercentText;

    public GameObject m_MoneyIconTop;
    public TextMeshPro m_MoneyTopText;
    public TextMeshPro m_NormalMoneyText;

    public GameObject m_DiscountsContent;
    public TextMeshPro m_OriMoneyText;
    public TextMeshPro m_DiscountsMoneyText;

    //升級扭蛋
    public tk2dUIItem m_UpgradeButton;
    public TextMesh m_UpgradeText;
    public TextMeshPro m_UpgradeMoneyText;
    public tk2dSlicedSprite m_UpgradeSprite_Disable;

    //三角號(selsct frame)
    public tk2dSlicedSprite m_TriangleSprite;

    //抽到新扭蛋等上後特效(isnpector抓，美術請勿移除Prefeb上的資料)
    public GameObject m_LvUpEffect;

    // 作為是否為新上的扭蛋
    public tk2dSprite m_NewSprite;

    //倒數時間文字(DateLongText)
    public TextMesh m_CountdownText;

    /// <summary>
    /// The index only matters for a parent named ItemSlotButton_Normal_Select, where it is appended
    /// to m_Base's name so that each such slot gets its own tween name.
    /// </summary>
    public virtual void Init(GameObject GameObjectParent, int index)
    {
        base.Init(GameObjectParent);

        //====================================================================================
        //button
        m_BaseSprite_Disable = GameObjectParent.transform.Find("ButtonGraphic/ButtonGraphic_Disable").GetComponent<tk2dSlicedSprite>();
        m_FlareSprite = GameObjectParent.transform.Find("ButtonGraphic/IconSprite/FlareSprite").GetComponent<tk2dSprite>();
        // Read before the tween is built, so the flare swings relative to its prefab rotation.
        m_FlareOriLocalRotation = m_FlareSprite.transform.localRotation;

        //====================================================================================
        //文字區

        m_PercentContent = GameObjectParent.transform.Find("ButtonGraphic/IconSprite/PercentContent").gameObject;
        m_PercentText = m_PercentContent.transform.Find("PercentText").GetComponent<TextMeshPro>();

        m_MoneyIconTop = GameObjectParent.transform.Find("ButtonGraphic/NameContent/MoneyIconTop").gameObject;
        m_MoneyTopText = GameObjectParent.transform.Find("ButtonGraphic/NameContent/MoneyIconTop/MoneyTopText").GetComponent<TextMeshPro>();
        m_NormalMoneyText = GameObjectParent.transform.Find("ButtonGraphic/MoneyIcon/NormalMoneyText").GetComponent<TextMeshPro>();

        m_DiscountsContent = GameObjectParent.transform.Find("ButtonGraphic/MoneyIcon/DiscountsContent").gameObject;
        m_OriMoneyText = m_DiscountsContent.transform.Find("OriMoneyText").GetComponent<TextMeshPro>();
        m_DiscountsMoneyText = m_DiscountsContent.transform.Find("DiscountsMoneyText").GetComponent<TextMeshPro>();

        //升級扭蛋
        m_UpgradeButton = GameObjectParent.transform.Find("ButtonGraphic/UpgradeButton").GetComponent<tk2dUIItem>();
        m_UpgradeText = m_UpgradeButton.transform.Find("ButtonGraphic/Text").GetComponent<TextMesh>();
        // The upgrade label is set once here from string 3109; SetData never changes it.
        m_UpgradeText.text = GameDataDB.StrID(3109);
        m_UpgradeMoneyText = m_UpgradeButton.transform.Find("ButtonGraphic/MoneyIcon/MoneyText").GetComponent<TextMeshPro>();
        m_UpgradeSprite_Disable = m_UpgradeButton.transform.Find("ButtonGraphic_Disable").GetComponent<tk2dSlicedSprite>();
        m_UpgradeSprite_Disable.gameObject.SetActive(false);

        // 新扭蛋貼圖
        if (GameObjectParent.transform.Find("ButtonGraphic/NameContent/NewSprite") != null)
            m_NewSprite = GameObjectParent.transform.Find("ButtonGraphic/NameContent/NewSprite").GetComponent<tk2dSprite>();

        //====================================================================================
        if (GameObjectParent.transform.Find("ButtonGraphic/CountDownText") != null)
        {
            m_CountdownText = GameObjectParent.transform.Find("ButtonGraphic/CountDownText").GetComponent<TextMesh>();
        }

        //====================================================================================
        //三角號
        m_TriangleSprite = GameObjectParent.transform.Find("ButtonGraphic/SelectedFrame/TriangleSprite").GetComponent<tk2dSlicedSprite>();

        //====================================================================================
        //抽到卡牌等級提升後特效
        Transform LvUpEffect = GameObjectParent.transform.Find("Ui_SummonEffect_SoulLvup");

        if (LvUpEffect != null)
        {
            m_LvUpEffect = LvUpEffect.gameObject;
        }

        //====================================================================================
        //唯一化資料
        if (GameObjectParent.name == "ItemSlotButton_Normal_Select")
        {
            m_Base.name += index.ToString();
        }
        // Tween id used by every HOTween.Pause and Restart call in this class.
        m_RotateAniName = string.Format("{0}+{1}", m_Base.name, m_FlareSprite.name);

        Quaternion EndRotation = new Quaternion(m_FlareOriLocalRotation.x, m_FlareOriLocalRotation.y, m_FlareOriLocalRotation.z + 180, m_FlareOriLocalRotation.w);

        // The tween is created and then paused at once, so the flare stays still until SetData
        // finds a discount.
        SpriteHelper.RotateToYoyo(m_FlareSprite.transform, EndRotation, 1f, 0, m_RotateAniName);
        HOTween.Pause(m_RotateAniName);
    }

    /// <summary>
    /// Null data leaves the slot unchanged. A missing gacha template logs and returns after
    /// base.SetData, so the price and state widgets keep whatever an earlier call set.
    /// </summary>
    public override void SetData(S_ItemMall_Tmp sData)
    {
        if (sData == null)
            return;

        base.SetData(sData);

        //針對類型為扭蛋的來做處理
        S_Gacha_Tmp sGachaData = GameDataDB.GachaDB.GetData(sData.GUID);

        if (sGachaData == null)
        {
            Debug.Log("找不到轉蛋的樣板資料，GUID: " + sData.GUID);
            return;
        }

        ///////////////////////////////////////////////////////////////////
        ///
        m_FlareSprite.gameObject.SetActive(false);
        m_PercentContent.SetActive(false);
        m_DiscountsContent.SetActive(false);
        m_NormalMoneyText.gameObject.SetActive(false);

        // 設置折扣社會資料
        int discountPrice = sData.DiscountPrice;
        HOTween.Pause(m_RotateAniName);

        // -1 means no discount. Example: Price 1000, Discount 20, DiscountPrice 800 shows 20% in
        // the percent text, 1000 as the original price, and 800 in both the discount and top money
        // texts, all formatted with N0 (group separators, no decimals).
        if (discountPrice != -1)
        {
            HOTween.Restart(m_RotateAniName);
            m_FlareSprite.gameObject.SetActive(true);
            m_PercentContent.SetActive(true);
            m_DiscountsContent.SetActive(true);

            m_PercentText.text = string.Format("{0:N0}%", sData.Discount);
            m_OriMoneyText.text = string.Format("{0:N0}", sData.Price);
            m_MoneyTopText.text = m_DiscountsMoneyText.text = string.Format("{0:N0}", discountPrice);
        }
        else
        {
            m_NormalMoneyText.gameObject.SetActive(true);
            //正常價格
            if (sData.Price <= 0)
            {
                m_MoneyTopText.text = m_NormalMoneyText.text = GameDataDB.StrID(183);
            }
            else
            {
                m_MoneyTopText.text = m_NormalMoneyText.text = string.Format("{0:N0}", sData.Price);
            }
        }
        m_UpgradeButton.gameObject.SetActive(false);

        //可不可以進行扭蛋等上
        int Lv_IM = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_IM;
        int Lv_SP = Project2App.instance.roleSystem.GetRoleData().baseRoleData.gachaLv_SP;

        //轉蛋等級(當做等級需求)
        int currGachaLv = sData.GetGUID() % 10 + 1;

        string resID = "G_" + sData.IconResID;

        // The icon texture is requested by its id with a G_ prefix, and the base class's
        // SetTexture is passed as the callback.
        Project2App.instance.m_TextureManager.DoPreLoadTexture(resID,
                                                                new BrabeRix.TextureLoaded(SetTexture));
        // The enabled look with the triangle shown is the default; money types other than the two
        // cases below keep it.
        m_BaseSprite_Disable.gameObject.SetActive(false);
        m_TriangleSprite.gameObject.SetActive(true);

        if (m_CountdownText != null)
        {
            m_CountdownText.gameObject.SetActive(false);
        }

        switch (sData.MoneyType)
        {
            case ENUM_MoneyType.ENUM_MoneyType_SP:
                //已經到極限等級
                if (Lv_SP < currGachaLv)
                {
                    m_BaseSprite_Disable.gameObject.SetActive(true);
                    m_TriangleSprite.gameObject.SetActive(false);
                }
                break;

            case ENUM_MoneyType.ENUM_MoneyType_ItemMallPoint:
                //已經到極限等級
                if (Lv_IM < currGachaLv && sData.MaxBuyCount == -1)
                {
                    m_BaseSprite_Disable.gameObject.SetActive(true);
                }
                //顯示免費抽獎倒數
                else if (sData.GetGUID() == 220 + Project2App.instance.roleSystem.GetRoleData().tempRoleData.gachaNewbieFreeProgress)
                {
                    m_BaseSprite_Disable.gameObject.SetActive(true);
                    // Both times use UTC shifted by the app's correction offset, so the reset hour
                    // is applied in that shifted clock.
                    DateTime currentTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
                    //取得下個重置時間
                    DateTime resetTime = DateTime.UtcNow + Project2App.instance.CorrectionTime;
                    // The reset is at midnight plus the daily reset hour; if the current time is
                    // already past it, the next day's reset is used. Example: 15:30 with reset
                    // hour 5 gives 05:00 the next day, a span of 13h30m.
                    resetTime = resetTime.Date;
                    resetTime = resetTime.AddHours(Project2App.instance.m_GameSysDailyResetHour);

                    TimeSpan timerSpan = TimeSpan.Zero; //計時器的剩餘時間 (根據game的時區來運算)
                    //如果當前系統時間已經大於理想重置時間，表示該時間要移至明日
                    if (currentTime > resetTime)
                    {
                        resetTime = resetTime.AddDays(1);
                    }

                    timerSpan = resetTime - currentTime;
                    // String 3124 is placed before the remaining time, which Mit2DUtility formats.
                    string strTime = string.Format("{0} {1}", GameDataDB.StrID(3124), Mit2DUtility.TimeSpanToMixMinuteString(timerSpan));
                    if (m_CountdownText != null)
                    {
                        m_CountdownText.text = strTime;
                        m_CountdownText.gameObject.SetActive(true);
                    }
                }
                m_TriangleSprite.gameObject.SetActive(false);
                break;
        }

        // 設置新扭蛋貼圖
        if (m_NewSprite != null)
        {
            // The NEW badge follows Mit2DUtility's check for this GUID, and only when the slot has
            // the sprite.
            if (Mit2DUtility.CheckIfIsNewGacha(sData.GetGUID()))
            {
                m_NewSprite.gameObject.SetActive(true);
            }
            else
            {
                m_NewSprite.gameObject.SetActive(false);
            }
        }
    }
    public override void SetEmpty()
    {
        base.SetEmpty();
    }

    /// <summary>
    /// Shows either the top price or the name label, never both; m_NameText comes from the base
    /// slot.
    /// </summary>
    public void ShowMoneyTop(bool show)
    {
        m_MoneyIconTop.gameObject.SetActive(show);
        m_NameText.gameObject.SetActive(!show);
    }
}
