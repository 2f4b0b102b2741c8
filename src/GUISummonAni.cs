/*
 * Plays the summon reveal menu, in one of two flows. For a citizen, it fills the stat rows, runs a
 * star-level effect on a 5.5 s iTween timer, then reveals the portrait and waits 4 s more. For a
 * gift box, it runs one 7 s timer and reveals the box icon and count at 4.1 s. Each timer's
 * oncomplete chains to the next phase, and sounds and effects are queued by method name with
 * Invoke, so the skip and break handlers cancel those same names. m_GachaType, m_SummonGUID and
 * m_NowSummonTimesData carry the current result between calls, and SetSummonTimesData must run
 * before a result completes. When a result ends, control returns to GUISummon (next result, skip
 * all) or to GUISummonResult (break).
 */
using System;
using System.Collections.Generic;
using Mit;
using Mit2D;
using UnityEngine;
using DG.Tweening;

//抽卡動畫剪影
[Prefab("Prefabs/HUD/Menu/SummonAniMenu")]
public class GUISummonAni : Singleton<GUISummonAni>
{
    /// <summary>
    /// Per-run summon settings: the mall item being summoned, how many summons remain and whether
    /// the run is continuous; BreakSummon zeroes the remaining count.
    /// </summary>
    public class S_SummonTimesData
    {
        public S_ItemMall_Tmp m_SummonItem;
        public int m_RemainTimes;
        public bool m_Continuous;

        /// <summary>
        /// m_SummonItem stays null until SetSummonTimesData assigns it, and OnCitizenAniComplete,
        /// BreakSummon and both skip handlers read its GUID.
        /// </summary>
        public S_SummonTimesData()
        {
            m_RemainTimes = 0;
            m_Continuous = false;
        }
    }

    //-----summon animation-----
    public const float m_PlaySummonAniTime = 5.5f;

    //-----information-----
    public tk2dUIItem m_BreakButton;
    public TextMesh m_BreakButtonText;
    public tk2dUIItem m_SkipAllButton;
    public TextMesh m_SkipAllButtonText;
    public tk2dUIItem m_SkipButton;
    public TextMesh m_SkipButtonText;
    //citizen
    public GameObject m_CitizenContent;
    public TextMesh m_NameText;
    public TextMesh m_TypeText;
    public tk2dSprite m_TypeArrow;
    public TextMesh m_TypeNameText;
    public tk2dSpriteFromTexture m_IconSprite;
    public tk2dSpriteFromTexture m_IconSpriteShadow;
    public tk2dSprite m_IconSpriteColor;
    public tk2dSprite m_IconSpriteShadowColor;
    public tk2dSprite m_starLevel;
    public GameObject m_GiftBoxContent;
    public tk2dSpriteFromTexture m_GiftBoxIconSprite;
    public tk2dSpriteFromTexture m_GiftBoxIconSpriteShadow;
    public tk2dSprite m_GiftBoxIconSpriteColor;
    public tk2dSprite m_GiftBoxIconSpriteShadowColor;
    public TextMesh m_GiftboxNameText;
    public TMPro.TextMeshPro m_GiftBoxAmountText;

    //-----effect object-----
    public ENUM_GachaType m_GachaType { get; private set; }
    /// <summary>
    /// Shared by every result in a run; only SetSummonTimesData and BreakSummon write it.
    /// </summary>
    public S_SummonTimesData m_NowSummonTimesData = new S_SummonTimesData();
    public int m_SummonGUID { get; private set; }
    /// <summary>
    /// Picked from m_SummonEffectList by star level; StopAllEffectObject treats non-null as
    /// "citizen effect showing" and clears it together with m_StarEffect.
    /// </summary>
    private GameObject m_SummonEffect;
    /// <summary>
    /// Indexed by StarLV - 1, so element 0 is the one-star effect and the list needs an entry for
    /// every star level that can be summoned; m_StarEffectList follows the same indexing.
    /// </summary>
    public List<GameObject> m_SummonEffectList = new List<GameObject>();
    private GameObject m_StarEffect;
    public List<GameObject> m_StarEffectList = new List<GameObject>();
    /// <summary>
    /// Needs at least three entries: index 0, 1 and 2 are the max HP, attack and defense bursts
    /// played by ShowAbilityEffect1, 2 and 3.
    /// </summary>
    public List<GameObject> m_IncomStarEffectList = new List<GameObject>();
    public GameObject m_GiftBoxSummonEffect;
    public GameObject m_GiftBoxAmountEffect;
    /// <summary>
    /// Five stat rows written by SetCitizenStatus: 0 max HP, 1 attack per second, 2 defense, 3
    /// gold, 4 sp.
    /// </summary>
    public S_Status[] m_Status = new S_Status[5];
    public tk2dSlicedSprite m_StatusContent;
    
    /// <summary>
    /// Seconds the revealed citizen stays on screen before OnCitizenAniComplete moves on.
    /// </summary>
    public const float m_PlayCitizenAniTime = 4.0f;

    /// <summary>
    /// The two DOTween sequences of the current reveal (icon and shadow); they are always created
    /// and killed as a pair.
    /// </summary>
    private Sequence m_EffectSequence1;
    private Sequence m_EffectSequence2;

    /// <summary>
    /// Length of the whole gift box flow; its timer goes straight to OnCitizenAniComplete with no
    /// second phase.
    /// </summary>
    public const float m_PlayGiftBoxSummonAniTime = 7.0f;

    //function
    protected virtual void Awake()
    {
        // The label text must be set before measuring, because the layout below depends on its
        // rendered width.
        m_TypeText.text = string.Format("│ {0}", GameDataDB.StrID(119));
        Bounds bounds;
        //字的偏移
        bounds = m_TypeText.renderer.bounds;
        Vector3 p = m_TypeArrow.transform.localPosition;
        // The arrow sits 10 units past the label's right edge (label x plus its full width); for
        // example, label x 0 and width 80 put the arrow at x 90.
        p.x = m_TypeText.transform.localPosition.x + bounds.size.x + 10;
        m_TypeArrow.transform.localPosition = p;
        //箭頭的偏移
        bounds = m_TypeArrow.renderer.bounds;
        p = m_TypeNameText.transform.localPosition;
        // The type name goes 5 units past the arrow's x plus half the arrow's width; with the
        // arrow at 90 and extents.x 6 it lands at 101.
        p.x = m_TypeArrow.transform.localPosition.x + bounds.extents.x + 5;
        m_TypeNameText.transform.localPosition = p;
    }

    // Use this for initialization
    void Start()
    {

        // Attaches the menu under GUISummon's reference point, then takes the prefab's local x/y
        // and forces z to 0.
        SetParent(Singleton<GUISummon>.instance.m_SummonAniMenu_RefPos);
        if (m_Prefab != null)
        {
            transform.localPosition = m_Prefab.transform.localPosition;
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
        }

        // The handlers are added once here; each one checks its own button's enabled flag instead
        // of being unhooked.
        m_BreakButton.OnClickUIItem += OnBreakButtonClick;
        m_SkipAllButton.OnClickUIItem += OnSkipAllButtonClick;
        m_SkipButton.OnClickUIItem += OnSkipButtonClick;

		m_BreakButtonText.text = string.Format(GameDataDB.StrID(3111), new object[] { });
		m_SkipAllButtonText.text = string.Format(GameDataDB.StrID(3112), new object[] { });

        m_SkipButtonText.text = string.Format(GameDataDB.StrID(3113), new object[] { });

        BoxCollider m_BoxCollider = m_SkipButton.GetComponent<BoxCollider>();
        // Stretches the skip button's collider to the full UI screen, so a tap anywhere on the
        // menu counts as a skip.
        m_BoxCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1.0f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Starts each open with the citizen, gift box and stat panels hidden and GUISummon's buttons
    /// disabled; the return button replaces the close button while the animation runs.
    /// </summary>
    public override void Open()
    {
        m_CitizenContent.gameObject.SetActive(false);
        m_GiftBoxContent.gameObject.SetActive(false);
        m_StatusContent.gameObject.SetActive(false);

        Singleton<GUISummon>.instance.SetButtonEnable(false);

        Singleton<GUISummon>.instance.m_CloseButton.gameObject.SetActive(false);
        Singleton<GUISummon>.instance.m_ReturnButton.gameObject.SetActive(true);

        base.Open();
    }

    public override void Close()
    {
        base.Close();
    }

    public override void CloseEX()
    {
        base.CloseEX();
    }

    /// <summary>
    /// Only the two skip buttons are toggled; the break button stays usable at all times.
    /// </summary>
    public void SetButtonEnable(bool bEnable)
    {
        m_SkipAllButton.enabled = bEnable;
        m_SkipButton.enabled = bEnable;
    }

    public void SetSummonTimesData(S_ItemMall_Tmp itemMallTemplate, int remainTimes, bool bContinuous)
    {
        m_NowSummonTimesData.m_SummonItem = itemMallTemplate;
        m_NowSummonTimesData.m_RemainTimes = remainTimes;
        m_NowSummonTimesData.m_Continuous = bContinuous;
    }

    /// <summary>
    /// Target of the iTween timers' onupdate, which passes the remaining seconds, and of one direct
    /// call with the start value; the timers' real effect is their oncomplete callback.
    /// </summary>
    public void UpdateCountdown(float Value)
    {
    }

    /// <summary>
    /// Entry point for one result. For citizens the stats are filled before the effect starts; for
    /// any other gacha type GUID is read as a gift box template ID (see ShowGiftBoxEffect).
    /// </summary>
    public void PlaySummonAni(ENUM_GachaType gachaType, int GUID)
    {
        m_CitizenContent.gameObject.SetActive(false);
        m_GiftBoxContent.gameObject.SetActive(false);
        m_StatusContent.gameObject.SetActive(false);

        m_GachaType = gachaType;
        m_SummonGUID = GUID;
        if (m_GachaType == ENUM_GachaType.ENUM_GachaType_Citizen)
        {
            SetCitizenStatus(GUID);
            SetCitizenSummonEffect();
        }
        else
        {
            SetGiftBoxSummonEffect();
        }
    }

    void StopLoopSoundEffect()
    {
        // Clears the loop flag, so the looping gacha voice ends after its current pass instead of
        // being cut off.
        SoundEffect.GetAudioSource().loop = false;
    }

    void WaterDropToGroundSoundEffect()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20114);
    }

    void LightBallHitCenter()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20116);
    }

    void AbilitySSoundEffect()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20116);
    }

    void StopAllAbilityEffect()
    {
        // Deactivates every burst, including ones that are not playing.
        foreach (GameObject gameObject in m_IncomStarEffectList)
        {
            gameObject.SetActive(false);
        }
    }

    void ShowAbilityEffect1()
    {
        // Switching the object off and back on makes its enable behaviour run again, so the burst
        // restarts even if it was already active.
        m_IncomStarEffectList[0].gameObject.SetActive(false);
        m_IncomStarEffectList[0].gameObject.SetActive(true);
        // Each of the three bursts gets a random angle in its own third of the circle (0–119,
        // 120–239, 240–359), so they never overlap in direction.
        m_IncomStarEffectList[0].transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 119f));
        Invoke("AbilitySSoundEffect", 0.2f);
    }

    void ShowAbilityEffect2()
    {
        m_IncomStarEffectList[1].gameObject.SetActive(false);
        m_IncomStarEffectList[1].gameObject.SetActive(true);
        m_IncomStarEffectList[1].transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(120f, 239f));
        Invoke("AbilitySSoundEffect", 0.2f);
    }

    void ShowAbilityEffect3()
    {
        m_IncomStarEffectList[2].gameObject.SetActive(false);
        m_IncomStarEffectList[2].gameObject.SetActive(true);
        m_IncomStarEffectList[2].transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(240f, 359f));
        Invoke("AbilitySSoundEffect", 0.2f);
    }

    /// <summary>
    /// Undoes everything SetCitizenSummonEffect queued. CancelInvoke by name drops every pending
    /// call of that name, so one call clears all five LightBallHitCenter hits and any
    /// AbilitySSoundEffect queued by bursts that already fired; SoundEffect.Stop then cuts the
    /// audio that is playing.
    /// </summary>
    void CancelAbilityEffect()
    {
        StopAllAbilityEffect();

        CancelInvoke("ShowAbilityEffect1");
        CancelInvoke("ShowAbilityEffect2");
        CancelInvoke("ShowAbilityEffect3");

        StopLoopSoundEffect();
        CancelInvoke("StopLoopSoundEffect");
        CancelInvoke("WaterDropToGroundSoundEffect");
        CancelInvoke("LightBallHitCenter");

        CancelInvoke("AbilitySSoundEffect");
        SoundEffect.Stop();
    }

    void SetCitizenSummonEffect()
    {
        S_CitizenData citizenData = null;
        // No null check here, unlike ShowSummonCitizen, so the GUID must already be in the role's
        // citizen data and StarLV must be at least 1.
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_SummonGUID, out citizenData);
        S_Citizen_Tmp citizenTemplate = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
        m_SummonEffect = m_SummonEffectList[citizenTemplate.StarLV - 1];
        m_SummonEffect.SetActive(true);
        m_StarEffect = m_StarEffectList[citizenTemplate.StarLV - 1];
        m_StarEffect.SetActive(true);
        m_IconSpriteShadow.gameObject.SetActive(false);

        // Timeline from now: water drop at 1.5 s, ability bursts at 2.3/2.9/3.5 s, light-ball hits
        // from 3.5 to 4.25 s, reveal via OnSummonAniComplete at 5.5 s, loop stop at 6 s.
        float from = m_PlaySummonAniTime;
        float to = 0.0f;
        float time = from - to;
        // Stopping the old timer first keeps a previous oncomplete from also firing.
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "time", time,
                    "onupdate", "UpdateCountdown", "oncomplete", "OnSummonAniComplete"));
        UpdateCountdown(from);


        Invoke("StopLoopSoundEffect", 6);
        Invoke("WaterDropToGroundSoundEffect", 1.5f);
        Invoke("LightBallHitCenter", 3.5f);
        Invoke("LightBallHitCenter", 4.0f);
        Invoke("LightBallHitCenter", 4.1f);
        Invoke("LightBallHitCenter", 4.18f);
        Invoke("LightBallHitCenter", 4.25f);
        // STUFF-type citizens get no ability bursts; other types get a burst only for each stat
        // whose CalCitizenQuility result is 0.
        if (citizenTemplate.Type != ENUM_CitizenType.ENUM_CitizenType_STUFF)
        {
            int quility = C_RoleDataEx.CalCitizenQuility(citizenData.quility_MaxHP);
            if (quility == 0)
            {
                Invoke("ShowAbilityEffect1", 2.3f);
            }
            quility = C_RoleDataEx.CalCitizenQuility(citizenData.quility_Attack);
            if (quility == 0)
            {
                Invoke("ShowAbilityEffect2", 2.9f);
            }
            quility = C_RoleDataEx.CalCitizenQuility(citizenData.quility_Defense);
            if (quility == 0)
            {
                Invoke("ShowAbilityEffect3", 3.5f);
            }
        }

        //Gacha Voice
        Project2App.PlaySoundEffectLoopByGUID(20115);
    }

    // 等一段時間進結果
    public void PlayCitizenAni()
    {
        // Second phase of the citizen flow: a 4 s hold on the revealed card, then
        // OnCitizenAniComplete; the iTween.Stop keeps the finished 5.5 s timer from overlapping.
        float from = m_PlayCitizenAniTime;
        float to = 0.0f;
        float time = from - to;
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "time", time,
                    "onupdate", "UpdateCountdown", "oncomplete", "OnCitizenAniComplete"));
        UpdateCountdown(from);
    }

    /// <summary>
    /// showEffect true plays the animated reveal; false (the skip path) sets the final look at
    /// once. A missing citizen or template leaves the panels active but their contents unchanged.
    /// </summary>
    public void ShowSummonCitizen(bool showEffect)
    {
        m_CitizenContent.gameObject.SetActive(true);
        m_StatusContent.gameObject.SetActive(true);


        S_CitizenData citizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_SummonGUID, out citizenData);
        if (citizenData != null)
        {
            S_Citizen_Tmp citizenTemplate = GameDataDB.CitizenDB.GetData(citizenData.tmpID);
            if (citizenTemplate != null)
            {
                m_NameText.text = string.Format("{0}", GUICitizenListNew_Full.GetCitizenName(citizenData.nameID));
                m_NameText.GetComponent<MitOutlineText>().UpdateFont();
                m_TypeNameText.text = string.Format("{0}", citizenTemplate.VocName_CH);
                m_TypeNameText.GetComponent<MitOutlineText>().UpdateFont();
                string spriteResource = SpriteHelper.GetCitizenWholeSpriteName(citizenTemplate.ResID, (int)citizenTemplate.StarLV);
                // The texture arrives through the SetCitizenTexture callback, which fills both the
                // icon and its shadow from the same image.
                Project2App.instance.m_TextureManager.DoPreLoadTexture(spriteResource, this.SetCitizenTexture);

                string starstr = "Big_Icon_Star" + citizenTemplate.StarLV;
                m_starLevel.SetSprite(starstr);
                // The star sprite is set to the citizen's star level but hidden; only the
                // non-animated branch below shows it.
                m_starLevel.gameObject.SetActive(false);

                //關掉上次動畫
                if (m_EffectSequence1 != null)
                {
                    // Only m_EffectSequence1 is null-checked because both sequences are always
                    // created together in the branch below.
                    m_EffectSequence1.Kill();
                    m_EffectSequence2.Kill();
                    m_EffectSequence1 = m_EffectSequence2 = null;
                }

                if (showEffect)
                {
                    //---角色圖片
                    m_IconSpriteColor.color = new Color(0, 0, 0);
                    // The icon starts black and at zero scale. The sequence pops it to 2x in 0.1
                    // s, settles it at 1.13x in 0.1 s, then fades black to white over 1.8 s, 2.0 s
                    // in total.
                    m_IconSprite.transform.localScale = new Vector3(0, 0, 1);
                    //角色圖片動畫
                    m_EffectSequence1 = DOTween.Sequence()
                        .Append(m_IconSprite.transform.DOScale(new Vector3(2, 2, 1), 0.1f).SetEase(Ease.InExpo))
                        .Append(m_IconSprite.transform.DOScale(new Vector3(1.13f, 1.13f, 1), 0.1f).SetEase(Ease.InExpo))
                        .Append(DOTween.To(() => m_IconSpriteColor.color, x => m_IconSpriteColor.color = x, new Color(1, 1, 1, 1), 1.8f).SetOptions(false).SetEase(Ease.InExpo));

                    //---陰影
                    m_IconSpriteShadowColor.color = new Color(1, 1, 1, 1);
                    // The shadow starts fully opaque at the icon's final 1.13x scale, then grows
                    // to 1.33x while fading to transparent over the same 1 s (Join), leaving an
                    // expanding afterglow.
                    m_IconSpriteShadow.transform.localScale = new Vector3(1.13f, 1.13f, 1);
                    m_IconSpriteShadow.gameObject.SetActive(true);
                    //陰影動畫
                    m_EffectSequence2 = DOTween.Sequence()
                        .Append(m_IconSpriteShadow.transform.DOScale(new Vector3(1.33f, 1.33f, 1), 1.0f).SetEase(Ease.InExpo))
                        .Join(DOTween.To(() => m_IconSpriteShadowColor.color, x => m_IconSpriteShadowColor.color = x, new Color(1, 1, 1, 0), 1.0f).SetOptions(false).SetEase(Ease.InExpo));

                    Invoke("CitizenShowUpSoundEffect", 0.2f);
                    Invoke("StarShowUpSoundEffect", 0.2f);
                }
                else
                {
                    //---角色圖片
                    m_IconSpriteColor.color = new Color(1, 1, 1);
                    // 1.13 matches the scale the animated branch ends on, so both paths finish at
                    // the same size.
                    m_IconSprite.transform.localScale = new Vector3(1.13f, 1.13f, 1);
                    //---陰影
                    m_IconSpriteShadow.gameObject.SetActive(false);
                    //---
                    m_starLevel.gameObject.SetActive(true);

                }
            }
        }
    }

    void SetCitizenTexture(Texture texture)
    {
        // Builds the sprite from the loaded texture at one pixel per unit, centred.
        m_IconSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dSpriteFromTexture.Anchor.MiddleCenter);

        m_IconSpriteShadow.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dSpriteFromTexture.Anchor.MiddleCenter);
    }

    /// <summary>
    /// Fills the five stat rows. Rows 0–2 floor the value and show "--" with no quality icon when
    /// the result is 0 or less; for example, maxHP 1234.9 floors to 1234 and shows as "1,234" under
    /// N0 formatting in a culture that groups with commas.
    /// </summary>
    private void SetCitizenStatus(int GUID)
    {
        S_CitizenData citizenData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(GUID, out citizenData);
        if (citizenData == null)
        {
            return;
        }

        int MaxHP = Mathf.FloorToInt(citizenData.maxHP);
        if (MaxHP <= 0)
        {
            m_Status[0].m_Text.text = string.Format("--");
            m_Status[0].m_QuilitySprite.gameObject.SetActive(false);
        }
        else
        {
            m_Status[0].m_Text.text = string.Format("{0:N0}", MaxHP);
            m_Status[0].m_QuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(citizenData.quility_MaxHP));
            m_Status[0].m_QuilitySprite.gameObject.SetActive(true);
        }

        // Attack shows a per-second figure from GUICitizenListNew_Full, not a raw stat, hence the
        // "/s" suffix.
        int attackDPS = GUICitizenListNew_Full.GetCitizenAttackDPS(citizenData.guid);
        if (attackDPS <= 0)
        {
            m_Status[1].m_Text.text = string.Format("--");
            m_Status[1].m_QuilitySprite.gameObject.SetActive(false);
        }
        else
        {
            m_Status[1].m_Text.text = string.Format("{0:N0}/s", attackDPS);
            m_Status[1].m_QuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(citizenData.quility_Attack));
            m_Status[1].m_QuilitySprite.gameObject.SetActive(true);
        }

        int Defense = Mathf.FloorToInt(citizenData.defense);
        if (Defense <= 0)
        {
            m_Status[2].m_Text.text = string.Format("--");
            m_Status[2].m_QuilitySprite.gameObject.SetActive(false);
        }
        else
        {
            m_Status[2].m_Text.text = string.Format("{0:N0}", Defense);
            m_Status[2].m_QuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(citizenData.quility_Defense));
            m_Status[2].m_QuilitySprite.gameObject.SetActive(true);
        }

        int mGold = citizenData.gold;
        // Gold and sp have no zero check; ConvertProduceAbility decides how any value is shown.
        m_Status[3].m_Text.text = Mit2DUtility.ConvertProduceAbility(mGold);

        int mSP = citizenData.sp;
        m_Status[4].m_Text.text = Mit2DUtility.ConvertProduceAbility(mSP);
    }

    void SetGiftBoxSummonEffect()
    {
        // A single 7 s timer ends straight in OnCitizenAniComplete; the reveal comes at 4.1 s,
        // just after the loop voice is released at 4 s.
        m_GiftBoxSummonEffect.SetActive(true);
        m_GiftBoxAmountEffect.SetActive(true);
        m_IconSpriteShadow.gameObject.SetActive(false);

        float from = m_PlayGiftBoxSummonAniTime;
        float to = 0.0f;
        float time = from - to;
        iTween.Stop(gameObject);
        iTween.ValueTo(gameObject, iTween.Hash("from", from, "to", to, "time", time,
                    "onupdate", "UpdateCountdown", "oncomplete", "OnCitizenAniComplete"));

        // The amount stays hidden until ShowGiftBoxAmount, or the skip handler, turns it on.
        m_GiftBoxAmountText.gameObject.SetActive(false);

        Invoke("WaterDropToGroundSoundEffect", 1.5f);
        Invoke("StopLoopSoundEffect", 4);
        Invoke("SetGiftBoxEffect", 4.1f);

        //Gacha Voice
        Project2App.PlaySoundEffectLoopByGUID(20115);
    }

    /// <summary>
    /// Parameterless wrapper, because Invoke can only call methods by name without arguments.
    /// </summary>
    void SetGiftBoxEffect()
    {
        ShowGiftBoxEffect(true);
    }

    void ShowGiftBoxEffect(bool showEffect)
    {
        m_GiftBoxContent.gameObject.SetActive(true);

        // m_SummonGUID serves as the gift box template ID here; only the first gift in the box is
        // shown.
        S_GiftBox_Tmp gift = GameDataDB.GiftBoxDB.GetData(m_SummonGUID);
        if (gift != null)
        {
            m_GiftboxNameText.text = gift.Name_CH;
            m_GiftboxNameText.GetComponent<MitOutlineText>().UpdateFont();

            S_GiftData giftData = gift.Gifts[0];
            // The icon number is offset from 13006 by the gift type minus 7; for example, a type
            // value of 8 gives "I_Icon13007".
            int imgID = 13006 + ((int)giftData.Type - 7);
            string path = string.Format("I_Icon{0}", imgID);
            Project2App.instance.m_TextureManager.DoPreLoadTexture(path, this.SetGiftTexture);
            m_GiftBoxAmountText.text = string.Format("X{0}", giftData.Count);

            //關掉上次動畫
            if (m_EffectSequence1 != null)
            {
                m_EffectSequence1.Kill();
                m_EffectSequence2.Kill();
                m_EffectSequence1 = m_EffectSequence2 = null;
            }

            if (showEffect)
            {
                //---角色圖片
                m_GiftBoxIconSpriteColor.color = new Color(0, 0, 0);
                // Same pop-and-fade as the citizen icon, but it settles at 1x, and the shadow
                // grows from 1x to 1.2x.
                m_GiftBoxIconSprite.transform.localScale = new Vector3(0, 0, 1);
                //角色圖片動畫
                m_EffectSequence1 = DOTween.Sequence()
                    .Append(m_GiftBoxIconSprite.transform.DOScale(new Vector3(2, 2, 1), 0.1f).SetEase(Ease.InExpo))
                    .Append(m_GiftBoxIconSprite.transform.DOScale(new Vector3(1, 1, 1), 0.1f).SetEase(Ease.InExpo))
                    .Append(DOTween.To(() => m_GiftBoxIconSpriteColor.color, x => m_GiftBoxIconSpriteColor.color = x, new Color(1, 1, 1, 1), 1.8f).SetOptions(false).SetEase(Ease.InExpo));

                //---陰影
                m_GiftBoxIconSpriteShadowColor.color = new Color(1, 1, 1, 1);
                m_GiftBoxIconSpriteShadow.transform.localScale = new Vector3(1, 1, 1);
                m_GiftBoxIconSpriteShadow.gameObject.SetActive(true);
                //陰影動畫
                m_EffectSequence2 = DOTween.Sequence()
                    .Append(m_GiftBoxIconSpriteShadow.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 1.0f).SetEase(Ease.InExpo))
                    .Join(DOTween.To(() => m_GiftBoxIconSpriteShadowColor.color, x => m_GiftBoxIconSpriteShadowColor.color = x, new Color(1, 1, 1, 0), 1.0f).SetOptions(false).SetEase(Ease.InExpo));

                Invoke("CitizenShowUpSoundEffect", 0.2f);
                // The count appears 0.4 s into the reveal, along with the star sound.
                Invoke("ShowGiftBoxAmount", 0.4f);
            }
            else
            {
                //---角色圖片
                m_GiftBoxIconSpriteColor.color = new Color(1, 1, 1);
                m_GiftBoxIconSprite.transform.localScale = new Vector3(1, 1, 1);
                //---陰影
                m_GiftBoxIconSpriteShadow.gameObject.SetActive(false);
            }
        }
    }

    void SetGiftTexture(Texture texture)
    {
        m_GiftBoxIconSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dSpriteFromTexture.Anchor.MiddleCenter);

        m_GiftBoxIconSpriteShadow.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1.0f), texture, tk2dSpriteFromTexture.Anchor.MiddleCenter);
    }

    void ShowGiftBoxAmount()
    {
        StarShowUpSoundEffect();
        m_GiftBoxAmountText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Cancels only the gift-box-specific calls; the shared water-drop call is cleared by
    /// CancelAbilityEffect, which both skip handlers also run.
    /// </summary>
    void CancelGiftBoxEffectInvoke()
    {
        StopLoopSoundEffect();
        CancelInvoke("SetGiftBoxEffect");
        CancelInvoke("ShowGiftBoxAmount");
    }

    void CitizenShowUpSoundEffect()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20118);
    }

    void StarShowUpSoundEffect()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20122);
    }

    void CancelAllCitizenSoundEffect()
    {
        CancelInvoke("CitizenShowUpSoundEffect");
        CancelInvoke("StarShowUpSoundEffect");
    }

    /// <summary>
    /// Fired by the 5.5 s timer: reveals the citizen with effects, then starts the 4 s hold.
    /// </summary>
    public void OnSummonAniComplete()
    {
        ShowSummonCitizen(true);
        PlayCitizenAni();
    }

    /// <summary>
    /// Ends one result. It is reached from the 4 s citizen hold, the 7 s gift box timer, or 1 s
    /// after a single skip; GUISummon then selects the summoned item's slot and shows the next
    /// result.
    /// </summary>
    public void OnCitizenAniComplete()
    {
        m_CitizenContent.gameObject.SetActive(false);
        StopAllEffectObject();
        StopAllAbilityEffect();
        
        Singleton<GUISummon>.instance.SetSelectSlotIDByGUID(m_NowSummonTimesData.m_SummonItem.GUID);
        Singleton<GUISummon>.instance.ShowNextSummonResult();
    }

    /// <summary>
    /// Stops the timer and every pending Invoke on this component at once, zeroes the remaining
    /// count, closes this menu and opens the result screen with GUISummon's buttons enabled again.
    /// </summary>
    void BreakSummon()
    {
        iTween.Stop(gameObject);
        CancelInvoke();
        StopLoopSoundEffect();

        int RemainTimes = 0;
        m_NowSummonTimesData.m_RemainTimes = RemainTimes;

        Close();
        SetButtonEnable(false);

        Singleton<GUISummon>.instance.SetButtonEnable(true);
        Singleton<GUISummonResult>.instance.Open();

        Singleton<GUISummon>.instance.SetSelectSlotIDByGUID(m_NowSummonTimesData.m_SummonItem.GUID);
    }

    void OnBreakButtonClick(tk2dUIItem uiItem)
    {
        BreakSummon();

        Singleton<GUISummon>.instance.SetSelectSlotIDByGUID(m_NowSummonTimesData.m_SummonItem.GUID);
    }

    void StopAllEffectObject()
    {
        // m_StarEffect is set together with m_SummonEffect in SetCitizenSummonEffect, so it is
        // cleared under the same check.
        if (m_SummonEffect != null)
        {
            m_SummonEffect.SetActive(false);
            m_SummonEffect = null;
            m_StarEffect.SetActive(false);
            m_StarEffect = null;
        }
        // The gift box effect objects are switched off whichever flow ran.
        m_GiftBoxSummonEffect.SetActive(false);
        m_GiftBoxAmountEffect.SetActive(false);
    }

    void OnSkipAllButtonClick(tk2dUIItem uiItem)
    {
        // The handler disables the button itself below, so later taps on this result do nothing
        // until SetButtonEnable(true).
        if (!m_SkipAllButton.enabled) return;

        StopAllEffectObject();
        CancelAbilityEffect();

        CancelAllCitizenSoundEffect();
        CancelGiftBoxEffectInvoke();
        // Drops the 1 s advance a previous single skip may have queued, so GUISummon.SkipAllSummon
        // alone decides what shows next.
        CancelInvoke("OnCitizenAniComplete");

        m_SkipAllButton.enabled = false;

        iTween.Stop(gameObject);

        Singleton<GUISummonResult>.instance.SetButtonEnable(false);
        Singleton<GUISummon>.instance.SkipAllSummon();

        Singleton<GUISummon>.instance.SetSelectSlotIDByGUID(m_NowSummonTimesData.m_SummonItem.GUID);
    }

    void OnSkipButtonClick(tk2dUIItem uiItem)
    {
        // One skip per result: the button stays disabled until SetButtonEnable(true) re-enables
        // it.
        if (!m_SkipButton.enabled) return;

        StopAllEffectObject();
        CancelAbilityEffect();
        CancelAllCitizenSoundEffect();
        CancelGiftBoxEffectInvoke();

        m_SkipButton.enabled = false;

        iTween.Stop(gameObject);

        // 直接顯示 卡片
        if (m_GachaType == ENUM_GachaType.ENUM_GachaType_Citizen)
        {
            // Shows the final card without animation; the gift box branch also shows the count,
            // which its animated path would only show after 0.4 s.
            ShowSummonCitizen(false);
        }
        else
        {
            ShowGiftBoxEffect(false);
            m_GiftBoxAmountText.gameObject.SetActive(true);
        }

		// Leaves the final card up for 1 s before moving to the next result; skip-all cancels this
		// call by name.
		Invoke("OnCitizenAniComplete", 1.0f);
	}
}


/// <summary>
/// One stat row: a value text and a quality icon. The private constructor means no other code can
/// create rows; the rows come through the serialized m_Status array.
/// </summary>
[Serializable]
public class S_Status
{
    public TextMesh m_Text;
    public tk2dSprite m_QuilitySprite;

    private S_Status()
    {
    }
}
