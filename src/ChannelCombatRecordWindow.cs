/*
 * Fills a singleton HUD window that shows one shared combat record: star rating, damage percent,
 * the win or loss text, both players' profiles, rewards, six deployed troop slots and a replay
 * button. Awake places the window and builds the troop slots once, and Start hooks the exit and
 * replay buttons. SetUI decides from the record type which side goes in the attacker panel and
 * which in the defender panel, then hands each side to SetAttackerInfo or SetDefenderInfo. SetUI
 * also stores the record's combat history, which OnReplayButtonClick reads and Close clears again.
 */
using System;
using UnityEngine;

[PrefabAttribute("Prefabs/HUD/Menu/ChannelCombatRecordWindow")]
public class ChannelCombatRecordWindow : Singleton<ChannelCombatRecordWindow>
{
    /// <summary>
    /// SetUI hides both arrays, then shows filled stars below the score and empty stars from the
    /// score up to the array length, so the two arrays are paired by index.
    /// </summary>
    public tk2dSprite[] m_StarIcon = new tk2dSprite[3];
    public tk2dSprite[] m_StarIcon_Empty = new tk2dSprite[3];

    public tk2dSprite m_WinLight;
    public TMPro.TextMeshPro m_PercentValue;
    public TMPro.TextMeshPro m_ResultWinText;       // 成功
    public TMPro.TextMeshPro m_ResultLoseText;      // 失敗

    public tk2dUIItem m_ExitButton;

    public tk2dSlicedSprite m_FrameBG;

    public TextMesh m_AttackerName;
    public UserHeadPicture m_AttackerHeadPicture;
    public cUI_PvpExpIcon m_AttackerPvpIcon;
    public TMPro.TextMeshPro m_AttackerPvpScore;
    public TMPro.TextMeshPro m_AttackerLv;
    public GuildFlag m_AttackerGuildFlag;
    public TextMesh m_AttackerGuildName;

    public TextMesh m_DefenderName;
    public UserHeadPicture m_DefenderHeadPicture;
    public cUI_PvpExpIcon m_DefenderPvpIcon;
    public TMPro.TextMeshPro m_DefenderPvpScore;
    public TMPro.TextMeshPro m_DefenderLv;
    public GuildFlag m_DefenderGuildFlag;
    public TextMesh m_DefenderGuildName;

    public TMPro.TextMeshPro m_GoldValueText;
    public TMPro.TextMeshPro m_SoulValueText;
    public cUI_PvpExpIcon m_ScoreValueIcon;
    public TMPro.TextMeshPro m_ScoreValueText;

    public GameObject m_AllCitizenContent;
    public GameObject m_CitizenSlotRefObj;
    /// <summary>
    /// Filled in Awake with one wrapper per cloned reference object; SetUI reuses these six slots
    /// on every call instead of creating new ones.
    /// </summary>
    public cUI_MessageCitizenSlot[] m_CitizenSlot = new cUI_MessageCitizenSlot[6];

    public tk2dUIItem m_ReplayButton;
    public TextMesh m_ReplayButtonText;
    public tk2dSprite m_ReplayButtonDisableSprite;
    public TextMesh m_DateText;

    /// <summary>
    /// Combat history of the record currently shown, set at the end of SetUI and cleared by Close;
    /// the replay button reads its combatDBID.
    /// </summary>
    public S_CombatHistory m_CombatHistory;

    virtual protected void Awake()
    {
        // Parents the window under the middle-right HUD anchor and pins its local x and y while
        // keeping its z; SetPositionZ later changes only z.
        SetParent(GUIHUD.instance.m_MiddleRightAnchor);
        Vector3 localPos = transform.localPosition;
        localPos.x = -270;
        localPos.y = -55;
        transform.localPosition = localPos;

        // The reference slot gives the first position, and its BoxCollider width plus a 4-unit gap
        // gives the spacing. With a width of 80, the slots land at startX, startX+84, startX+168
        // and so on up to startX+420.
        Vector3 startPos = m_CitizenSlotRefObj.transform.localPosition;
        Vector3 ObjSize = m_CitizenSlotRefObj.GetComponent<BoxCollider>().size;
        float xOffset = ObjSize.x + 4;
        for (int i = 0; i < 6; i++)
        {
            GameObject citizenSlot = Instantiate(m_CitizenSlotRefObj) as GameObject;
            // Each clone is activated explicitly, so it shows whatever the active state of the
            // reference object is.
            citizenSlot.SetActive(true);
            // The index is appended to the name so the six clones can be told apart in the
            // hierarchy.
            citizenSlot.name = m_CitizenSlotRefObj.name + i;
            citizenSlot.transform.parent = m_AllCitizenContent.transform;
            citizenSlot.transform.localPosition = new Vector3(startPos.x + (i * xOffset), startPos.y, startPos.z);
            m_CitizenSlot[i] = new cUI_MessageCitizenSlot();
            m_CitizenSlot[i].Init(citizenSlot);
        }

        m_ReplayButtonText.text = GameDataDB.StrID(2104);
        m_ReplayButtonText.GetComponent<MitShadowText>().UpdateFont();
    }

    public void SetPositionZ(float zValue)
    {
        Vector3 localPos = transform.localPosition;
        localPos.z = zValue;
        transform.localPosition = localPos;
    }

    void Start()
    {
        // Handlers are added in Start, which runs after Awake; both buttons use the same
        // tk2dUIItem click event.
        m_ExitButton.OnClickUIItem += this.OnCloseButtonClick;
        m_ReplayButton.OnClickUIItem += this.OnReplayButtonClick;
    }

    public override void Close()
    {
        base.Close();
        // The stored history only lives for one display of the window; the next SetUI call sets it
        // again.
        m_CombatHistory = null;
    }

    public void SetUI(S_ShareCombatHistory recordData)
    {
        // Both star sets are hidden first so nothing from a previously shown record remains; a
        // score of 2 then shows filled stars 0 and 1 and empty star 2.
        for (int i = 0; i < m_StarIcon.Length; i++)
        {
            m_StarIcon[i].gameObject.SetActive(false);
            m_StarIcon_Empty[i].gameObject.SetActive(false);
        }
        for (int i = 0; i < recordData.ComBatData.score; i++)
        {
            m_StarIcon[i].gameObject.SetActive(true);
        }
        for(int i= recordData.ComBatData.score; i < m_StarIcon.Length; i++)
        {
            m_StarIcon_Empty[i].gameObject.SetActive(true);
        }

        m_PercentValue.text = recordData.ComBatData.damagePercent + "%";

        // The record's own side takes its name, id, level and PVP exp from the record, but its
        // guild icons and name come from the local player's current guild data and not from the
        // record.
        ChannelRecordPlayerInfo atkPlayerInfo;
        atkPlayerInfo.roleName = recordData.strRoleName;
        atkPlayerInfo.openID = recordData.strOpenID;
        atkPlayerInfo.gameLv = recordData.ComBatData.iGameLv;
        atkPlayerInfo.pvpExp = recordData.ComBatData.iPvpExp;
        var myGuildData = Project2App.instance.m_GuildSystem.m_MyGuildData;
        atkPlayerInfo.guildIcon1 = myGuildData.icon1;
        atkPlayerInfo.guildIcon2 = myGuildData.icon2;
        atkPlayerInfo.guildIcon3 = myGuildData.icon3;
        atkPlayerInfo.guildName = myGuildData.guildName;

        ChannelRecordPlayerInfo defPlayerInfo;
        defPlayerInfo.roleName = recordData.ComBatData.rivalRoleName;
        defPlayerInfo.openID = recordData.ComBatData.rivalOpenID;
        defPlayerInfo.gameLv = recordData.ComBatData.rivalGameLv;
        defPlayerInfo.pvpExp = recordData.ComBatData.rivalPvpExp;
        defPlayerInfo.guildIcon1 = recordData.ComBatData.rivalGuildIcon1;
        defPlayerInfo.guildIcon2 = recordData.ComBatData.rivalGuildIcon2;
        defPlayerInfo.guildIcon3 = recordData.ComBatData.rivalGuildIcon3;
        defPlayerInfo.guildName = recordData.ComBatData.rivalGuildName;
        // Both result texts start hidden, and exactly one of them is turned back on below.
        m_ResultWinText.gameObject.SetActive(false);
        m_ResultLoseText.gameObject.SetActive(false);

        // In an attack record, the record's own side fills the attacker panel and wins when
        // damagePercent is 50 or more. Otherwise the sides swap panels and the own side wins when
        // damagePercent stays below 50. So a value of exactly 50 is a win in an attack record and
        // a loss in the other case.
        if (recordData.iType == (int)eCombatType.Attack)
        {
            SetAttackerInfo(atkPlayerInfo);
            SetDefenderInfo(defPlayerInfo);
            if (recordData.ComBatData.damagePercent >= 50)
            {
                m_WinLight.gameObject.SetActive(true);
                m_ResultWinText.gameObject.SetActive(true);
                m_ResultWinText.text = GameDataDB.StrID(4603);
            }
            else
            {
                m_WinLight.gameObject.SetActive(false);
                m_ResultLoseText.gameObject.SetActive(true);
                m_ResultLoseText.text = GameDataDB.StrID(4604);
            }
        }
        else
        {
            SetAttackerInfo(defPlayerInfo);
            SetDefenderInfo(atkPlayerInfo);
            if (recordData.ComBatData.damagePercent < 50)
            {
                m_WinLight.gameObject.SetActive(true);
                m_ResultWinText.gameObject.SetActive(true);
                m_ResultWinText.text = GameDataDB.StrID(4605);
            }
            else
            {
                m_WinLight.gameObject.SetActive(false);
                m_ResultLoseText.gameObject.SetActive(true);
                m_ResultLoseText.text = GameDataDB.StrID(4606);
            }
        }

        // VertexGradient is a struct, so this is a copy: it is edited below and assigned back to
        // colorGradient afterwards for the change to show.
        TMPro.VertexGradient scoreColor = m_ScoreValueText.colorGradient;
        // Practice fights show the same string in all three reward fields, use the alternate frame
        // sprite and draw the score in the neutral grey gradient that a zero gain also uses.
        if (recordData.ComBatData.flag.Practice)
        {
            m_FrameBG.SetSprite("SortListBG_2");

            // practice 模式
            m_GoldValueText.text = m_ScoreValueText.text = m_SoulValueText.text = GameDataDB.StrID(184);
            scoreColor.topLeft = new Color32(234, 234, 234, 255);
            scoreColor.topRight = new Color32(255, 255, 255, 255);
            scoreColor.bottomLeft = new Color32(157, 157, 157, 255);
            scoreColor.bottomRight = new Color32(158, 158, 158, 255);
        }
        else
        {
            m_FrameBG.SetSprite("SortListBG");

            // Gold and soul use the N0 format, which groups thousands and drops decimals (12345
            // becomes 12,345 in an English culture); the score gain is printed plainly.
            m_GoldValueText.text = string.Format("{0:N0}", recordData.ComBatData.gotGold);
            m_SoulValueText.text = string.Format("{0:N0}", recordData.ComBatData.gotSP);
            m_ScoreValueText.text = string.Format("{0}", recordData.ComBatData.gotPvpExp);
            // The score gradient is green for a gain, red for a loss and grey for zero.
            if (recordData.ComBatData.gotPvpExp > 0)
            {
                scoreColor.topLeft = new Color32(51, 216, 0, 255);
                scoreColor.topRight = new Color32(51, 216, 0, 255);
                scoreColor.bottomLeft = new Color32(0, 144, 7, 255);
                scoreColor.bottomRight = new Color32(0, 144, 7, 255);
            }
            else if (recordData.ComBatData.gotPvpExp < 0)
            {
                scoreColor.topLeft = new Color32(255, 29, 29, 255);
                scoreColor.topRight = new Color32(255, 29, 29, 255);
                scoreColor.bottomLeft = new Color32(195, 55, 0, 255);
                scoreColor.bottomRight = new Color32(195, 55, 0, 255);
            }
            else
            {
                scoreColor.topLeft = new Color32(234, 234, 234, 255);
                scoreColor.topRight = new Color32(255, 255, 255, 255);
                scoreColor.bottomLeft = new Color32(157, 157, 157, 255);
                scoreColor.bottomRight = new Color32(158, 158, 158, 255);
            }
        }

        m_ScoreValueText.colorGradient = scoreColor;

        // The icon is chosen from the record's iPvpExp, not from the gain shown above.
        m_ScoreValueIcon.SetSpriteByExp(recordData.ComBatData.iPvpExp);

        // 顯示出戰部隊

        for (int i = 0; i < 6; i++)
        {
            // Each slot is cleared first and then filled by id. Zero or less stays empty, and 1000
            // and above is looked up as a citizen template. Anything between is split into a god
            // power type and level: id 305 gives type 3, level 5.
            int id = recordData.ComBatData.atkTroopTmpID[i];
            m_CitizenSlot[i].SetEmpty();
            if (id <= 0)
            {
                continue;
            }
            if (id >= 1000)
            {
                S_Citizen_Tmp curCitizen = GameDataDB.CitizenDB.GetData(id);
                // A citizen id missing from the database leaves the slot empty and moves on to the
                // next troop.
                if (curCitizen == null)
                {
                    m_CitizenSlot[i].SetEmpty();
                    continue;
                }
                m_CitizenSlot[i].SetData(curCitizen);
            }
            else
            {
                int gpType = id / 100;
                int gpLv = id % 100;
                m_CitizenSlot[i].SetGodPowerData(gpType, gpLv);
            }
        }

        // A replay counts as available for three days after the combat's creation time.
        DateTime expireTime = recordData.ComBatData.createTime;
        expireTime = expireTime.AddDays(3);

        TimeSpan ts = Mit2DUtility.RemainTime(expireTime);

        Color efcolor = m_ReplayButtonText.color;
        // The replay button works only while those three days have not passed, the record has a
        // replay and it is not already a shared replay. Otherwise the button is disabled, its
        // cover sprite is shown and its label is drawn at half opacity.
        if (ts.TotalSeconds > 0 && recordData.ComBatData.flag.Replay && !recordData.ComBatData.flag.SharedReplay)
        {
            m_DateText.text = string.Format(GameDataDB.StrID(4607), Mit2DUtility.TimeSpanToString(ts));
            m_ReplayButton.enabled = true;
            m_ReplayButtonDisableSprite.gameObject.SetActive(false);
            efcolor.a = 1f;
        }
        else
        {
            m_DateText.text = GameDataDB.StrID(4608);
            m_ReplayButton.enabled = false;
            m_ReplayButtonDisableSprite.gameObject.SetActive(true);
            efcolor.a = 0.5f;
        }
        // The shadow text is refreshed after its text changes, as Awake does for the button label.
        m_DateText.GetComponent<MitShadowText>().UpdateFont();
        m_ReplayButtonText.color = efcolor;

        // Stored last, after the whole UI has been filled, for OnReplayButtonClick to use.
        m_CombatHistory = recordData.ComBatData;
    }

    private void SetAttackerInfo(ChannelRecordPlayerInfo attackerInfo)
    {
        m_AttackerName.text = attackerInfo.roleName;
        m_AttackerHeadPicture.SetFacebookID(Mit2DUtility.GetRealOpenID(attackerInfo.openID));
        m_AttackerPvpIcon.SetSpriteByExp(attackerInfo.pvpExp);
        m_AttackerPvpScore.text = attackerInfo.pvpExp.ToString();
        // The label string sits inside TextMeshPro sub tags ahead of the level number.
        m_AttackerLv.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), attackerInfo.gameLv);

        // Guild flag and name are shown together only when a guild name exists; a null or empty
        // name hides both.
        if (!string.IsNullOrEmpty(attackerInfo.guildName))
        {
            m_AttackerGuildFlag.SetFlag(attackerInfo.guildIcon1, attackerInfo.guildIcon2, attackerInfo.guildIcon3);
            m_AttackerGuildName.text = attackerInfo.guildName;
            m_AttackerGuildFlag.gameObject.SetActive(true);
            m_AttackerGuildName.gameObject.SetActive(true);
        }
        else
        {
            m_AttackerGuildFlag.gameObject.SetActive(false);
            m_AttackerGuildName.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Same steps as SetAttackerInfo, applied to the defender panel; the openID goes through
    /// GetRealOpenID before it reaches the head picture.
    /// </summary>
    private void SetDefenderInfo(ChannelRecordPlayerInfo defenderInfo)
    {
        m_DefenderName.text = defenderInfo.roleName;
        m_DefenderHeadPicture.SetFacebookID(Mit2DUtility.GetRealOpenID(defenderInfo.openID));
        m_DefenderPvpIcon.SetSpriteByExp(defenderInfo.pvpExp);
        m_DefenderPvpScore.text = defenderInfo.pvpExp.ToString();
        m_DefenderLv.text = string.Format("<sub>{0}</sub>{1}", GameDataDB.StrID(164), defenderInfo.gameLv);
        if (!string.IsNullOrEmpty(defenderInfo.guildName))
        {
            m_DefenderGuildFlag.SetFlag(defenderInfo.guildIcon1, defenderInfo.guildIcon2, defenderInfo.guildIcon3);
            m_DefenderGuildName.text = defenderInfo.guildName;
            m_DefenderGuildFlag.gameObject.SetActive(true);
            m_DefenderGuildName.gameObject.SetActive(true);
        }
        else
        {
            m_DefenderGuildFlag.gameObject.SetActive(false);
            m_DefenderGuildName.gameObject.SetActive(false);
        }
    }

    void OnCloseButtonClick(tk2dUIItem uiItem)
    {
        CloseEX();
    }

    void OnReplayButtonClick(tk2dUIItem uiItem)
    {
        // The wait indicator appears only when GetReplay returns true; on false nothing visible
        // happens here.
        if (JsonSlot_Combat.GetReplay(m_CombatHistory.combatDBID))
        {
            Singleton<GUIWaitServerResponse>.instance.Show();
        }
    }
}
