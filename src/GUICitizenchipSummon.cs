using UnityEngine;
using System;
using System.Collections.Generic;

using DG.Tweening;

using TMPro;
#if !UNITY_EDITOR
using Tapjoy;
#endif


[Prefab("Prefabs/HUD/Menu/CitizenchipSummonMenu")]
public class GUICitizenchipSummon : Singleton<GUICitizenchipSummon>
{
    public class S_SummonTimesData
    {
        public S_ItemMall_Tmp   m_SummonItem;
        public int              m_RemainTimes;
        public bool             m_Continuous;

        public S_SummonTimesData()
        {
            m_RemainTimes = 0;
            m_Continuous = false;
        }
    }

    // 開始播放召喚動畫用
    public ENUM_GachaType m_GachaType { get; private set; }
    public int m_SummonGUID { get; private set; }
    public GUICitizenchipSummon.S_SummonTimesData m_NowSummonTimesData = new GUICitizenchipSummon.S_SummonTimesData();

    // 動畫播放時間
    public const float m_PlaySummonAniTime = 5.5f;
    public const float m_PlayCitizenAniTime = 4f;
    public const float m_PlayGiftBoxSummonAniTime = 7.0f;

    // 右上來源商城ID
    public int m_ItemmallGUID;

    public tk2dUIItem m_SkipButton;         // 跳過按鈕
    public tk2dUIItem m_ReturnButton;       // 點到有市民可以關掉用

    public GameObject m_CitizenContent;     // 市民內容物件
    public TextMesh m_NameText;             // 市民名字
    public TextMesh m_TypeText;             // │ 市民
    public tk2dSprite m_TypeArrow;          // arrow
    public TextMesh m_TypeNameText;         // 中華小姐
    public tk2dSpriteFromTexture m_IconSprite;       // 市民圖示
    public tk2dSpriteFromTexture m_IconSpriteShadow; // 市民圖示陰影 - 出現動畫時用的
    public tk2dSprite   m_IconSpriteColor;          // for effect, 市民圖示, m_IconSprite也有color屬性，但是作用不了...
    public tk2dSprite   m_IconSpriteShadowColor;     // 市民明亮陰影
    
    public tk2dSprite m_starLevel;          // 市民星等
    public tk2dSprite m_LockSprite;         // 市民上鎖時會出現的Sprite

    // 卡盒用
    public GameObject m_GiftBoxContent;
    public tk2dSpriteFromTexture m_GiftBoxIconSprite;
    public tk2dSpriteFromTexture m_GiftBoxIconSpriteShadow;
    public tk2dSprite   m_GiftBoxIconSpriteColor;        // for effect, m_GiftBoxIconSprite不作用...
    public tk2dSprite   m_GiftBoxIconSpriteShadowColor;  // for effect
    public TextMesh m_GiftboxNameText;                   // 卡盒名字
    public TextMeshPro  m_GiftBoxAmountText;             // 卡盒數量

    private GameObject m_SummonEffect;          // 召喚動畫物件
    private GameObject m_StarEffect;            // 星星動畫
    public GameObject m_GiftBoxSummonEffect;    // 卡盒召喚動畫物件
    public GameObject m_GiftBoxAmountEffect;    // 卡盒星星動畫
    public List<GameObject> m_SummonEffectList = new List<GameObject>();
    public List<GameObject> m_StarEffectList = new List<GameObject>();
    public List<GameObject> m_IncomStarEffectList = new List<GameObject>();

    // 市民能力值
    public GameObject m_StatusContent;         // 市民能力內容物件
    public tk2dSlicedSprite m_StatusShortBG;   // 市民能力短背景
    public tk2dSlicedSprite m_StatusLongBG;    // 市民能力長背景
    public S_Status[] m_Status = new S_Status[5];

    // 上鎖功能
    public tk2dUIItem m_LockButton;            // 上鎖按鈕
    public tk2dSprite m_LockButtonIcon;        // 上鎖icon

    public tk2dSlicedSprite m_BG_Left;         // 左邊待機BG
    public tk2dSlicedSprite m_BG_Right;        // 右邊BG

    // 自己的再次召喚，並非自動再次召喚
    public GameObject m_AgainButtonContent;    // 再召喚物件
    public tk2dUIItem m_AgainSummonButton;     // 再召喚
    public TextMesh m_AgainSummonButtonText;
    public tk2dSprite m_AgainSummonButton_Disable; // 再召喚 Disable
    
    public tk2dUIItem m_CitizenListButton;     // 市民清單
    public TextMesh m_CitizenListButtonText;

    // 市民圖示Effect
    private Sequence m_EffectSequence1; 
    private Sequence m_EffectSequence2;

    //--------------------------------------------------------------------------------
	protected virtual void Awake()
	{
        m_TypeText.text = string.Format("│ {0}", GameDataDB.StrID(119));
        
        Bounds bounds = m_TypeText.renderer.bounds;
        Vector3 arrowPos = m_TypeArrow.transform.localPosition;
        arrowPos.x = m_TypeText.transform.localPosition.x + bounds.size.x + 10;
        m_TypeArrow.transform.localPosition = arrowPos;

        bounds = m_TypeArrow.renderer.bounds;
        Vector3 typePosition = m_TypeNameText.transform.localPosition;
        typePosition.x = m_TypeArrow.transform.localPosition.x + (bounds.extents.x) + 5;
        m_TypeNameText.transform.localPosition = typePosition;

        m_AgainSummonButtonText.text = GameDataDB.StrID(3114);
        m_CitizenListButtonText.text = GameDataDB.StrID(3601);
	}

    //--------------------------------------------------------------------------------
    void Start ()
    {
        InitPos();

        m_SkipButton.OnClickUIItem     += OnSkipButtonClick;
        m_ReturnButton.OnClickUIItem   += OnReturnButtonClick;
        m_AgainSummonButton.OnClickUIItem += OnAgainSummonButtonClick;
        m_CitizenListButton.OnClickUIItem += OnCitizenListButtonClick;
        m_LockButton.OnClickUIItem += OnLockButtonClick;

        // init
        BoxCollider skipCollider = m_SkipButton.GetComponent<BoxCollider>();
        skipCollider.size = new Vector3(SpriteHelper.GetScreenWidthForUI(), SpriteHelper.GetScreenHeightForUI(), 1);

        m_BG_Left.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2, SpriteHelper.GetScreenHeightForUI());
        m_BG_Right.dimensions = new Vector3(SpriteHelper.GetScreenWidthForUI() / 2, SpriteHelper.GetScreenHeightForUI());
    }

    //--------------------------------------------------------------------------------
    private void InitUI()
    {
        m_CitizenContent.gameObject.SetActive(false);
        m_GiftBoxContent.gameObject.SetActive(false);
        m_StatusContent.gameObject.SetActive(false);
        m_AgainButtonContent.gameObject.SetActive(false);

        m_LockButtonIcon.SetSprite("Icon_Lock");
        m_LockSprite.gameObject.SetActive(false);

        m_IconSpriteColor.color = new Color(0, 0, 0);

        // Preload市民Texture
        S_CitizenData roleData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_SummonGUID, out roleData);

        if (roleData != null)
        {
            S_Citizen_Tmp tmpData = GameDataDB.CitizenDB.GetData(roleData.tmpID);
            if (tmpData != null)
            {
                string iconStriteName = SpriteHelper.GetCitizenWholeSpriteName(tmpData.ResID, tmpData.StarLV);
                Project2App.instance.m_TextureManager.DoPreLoadTexture(iconStriteName, SetCitizenTexture);
            }
            else
            {
                Debug.LogError("取居民樣板錯誤, GUID:" + roleData.tmpID);
            }
        }
        else
        {
            Debug.LogError("取居民資料錯誤, m_SummonGUID:" + m_SummonGUID);
        }
    }

    public override void Open()
    {
        SetButtonEnable(false);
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

    public void SetButtonEnable(bool bEnable)
    {
        m_SkipButton.enabled = !bEnable;
        m_ReturnButton.enabled = bEnable;
    }

    public void SetSummonTimesData(S_ItemMall_Tmp  itemMallTemplate, int remainTimes, bool bContinuous)
    {
        m_NowSummonTimesData.m_SummonItem = itemMallTemplate;
        m_NowSummonTimesData.m_RemainTimes = remainTimes;
        m_NowSummonTimesData.m_Continuous = bContinuous;
    }

    //--------------------------------------------------------------------------------
    #region Animation
    public void UpdateCountdown(float Value)
    {
    }

    // 動畫第一段：從外面收吸過來
    public void PlaySummonAni (ENUM_GachaType gachaType, int GUID)
    {
        m_GachaType = gachaType;
        m_SummonGUID = GUID;
        InitUI();

        if (m_GachaType == ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox)
        {
            SetCitizenStatus(GUID);
            SetCitizenSummonEffect();

            // 是否有第一次市民
            if (Project2App.instance.m_GameDataManager.m_GameSystemData.IsInSummonedCitizen(GUID) == false)
            {
                Singleton<GUIDialogue>.instance.AddCitizenDialogue(GUID);            
				Project2App.instance.m_GameDataManager.m_GameSystemData.AddSummonedCitizen(GUID);
            }
        }
        else
        {
            SetGiftBoxSummonEffect();
        }
    }

    private void StopLoopSoundEffect()
    {
        SoundEffect.GetAudioSource().loop = false;
    }

    private void WaterDropToGroundSoundEffect()
    {
        // 水滴落地
        Project2App.PlaySoundEffectOneShotByGUID(20114);
    }

    private void LightBallHitCenter()
    {
        // 光球撞地
        Project2App.PlaySoundEffectOneShotByGUID(20116);
    }

    private void AbilitySSoundEffect()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20116);
    }

    private void StopAllAbilityEffect()
    {
        foreach(GameObject effect in m_IncomStarEffectList)
        {
            effect.SetActive(false);
        }
    }

    private void ShowAbilityEffect1()
    {
        m_IncomStarEffectList[0].gameObject.SetActive(false);
        m_IncomStarEffectList[0].gameObject.SetActive(true);
        m_IncomStarEffectList[0].transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(0f, 119f));
        this.Invoke("AbilitySSoundEffect", 0.2f);
    }

    private void ShowAbilityEffect2()
    {
        m_IncomStarEffectList[1].gameObject.SetActive(false);
        m_IncomStarEffectList[1].gameObject.SetActive(true);
        m_IncomStarEffectList[1].transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(120f, 239f));
        this.Invoke("AbilitySSoundEffect", 0.2f);
    }

    private void ShowAbilityEffect3()
    {
        m_IncomStarEffectList[2].gameObject.SetActive(false);
        m_IncomStarEffectList[2].gameObject.SetActive(true);
        m_IncomStarEffectList[2].transform.localEulerAngles = new Vector3(0, 0, UnityEngine.Random.Range(240f, 359f));
        this.Invoke("AbilitySSoundEffect", 0.2f);
    }

    private void CancelAbilityEffect()
    {
        StopAllAbilityEffect();
        this.CancelInvoke("ShowAbilityEffect1");
        this.CancelInvoke("ShowAbilityEffect2");
        this.CancelInvoke("ShowAbilityEffect3");

        StopLoopSoundEffect();
        this.CancelInvoke("StopLoopSoundEffect");
        this.CancelInvoke("WaterDropToGroundSoundEffect");
        this.CancelInvoke("LightBallHitCenter");
        this.CancelInvoke("AbilitySSoundEffect");

        // 如果召喚動畫，Sound Effect的部分也要關掉
        SoundEffect.Stop();
    }

    private void SetCitizenSummonEffect()
    {
        S_CitizenData roleData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_SummonGUID, out roleData);
        S_Citizen_Tmp tmpData = GameDataDB.CitizenDB.GetData(roleData.tmpID);

        m_SummonEffect = m_SummonEffectList[tmpData.StarLV - 1];
        m_SummonEffect.SetActive(true);

        m_StarEffect = m_StarEffectList[tmpData.StarLV - 1];
        m_StarEffect.SetActive(true);

        m_IconSpriteShadow.gameObject.SetActive(false);

        float fromValue = m_PlaySummonAniTime;
        float toValue = 0;
        float time = fromValue - toValue;

        iTween.Stop(this.gameObject);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", fromValue, "to", toValue, "time", time, "onupdate", "UpdateCountdown", "oncomplete", "OnSummonAniComplete"));
        UpdateCountdown(fromValue);

        this.Invoke("StopLoopSoundEffect", 6f);
        this.Invoke("WaterDropToGroundSoundEffect", 1.5f);

        this.Invoke("LightBallHitCenter", 3.5f);
        this.Invoke("LightBallHitCenter", 4.0f);
        this.Invoke("LightBallHitCenter", 4.1f);
        this.Invoke("LightBallHitCenter", 4.18f);
        this.Invoke("LightBallHitCenter", 4.25f);
               
        if(tmpData.Type != ENUM_CitizenType.ENUM_CitizenType_STUFF)
        {
            int quility = -1;
            quility = C_RoleDataEx.CalCitizenQuility(roleData.quility_MaxHP);
            if (quility == 0)
            {
                this.Invoke("ShowAbilityEffect1", 2.3f);
            }

            quility = C_RoleDataEx.CalCitizenQuility(roleData.quility_Attack);
            if (quility == 0)
            {
                this.Invoke("ShowAbilityEffect2", 2.9f);
            }

            quility = C_RoleDataEx.CalCitizenQuility(roleData.quility_Defense);
            if (quility == 0)
            {
                this.Invoke("ShowAbilityEffect3", 3.5f);
            }
        }
        
        Project2App.PlaySoundEffectLoopByGUID(20115);
    }

    // 動畫第二段：市民往上飛到畫面中間，開始漸進出現市民圖示
    public void PlayCitizenAni()
    {
        float fromValue = m_PlayCitizenAniTime;
        float toValue = 0;
        float time = fromValue - toValue;

        iTween.Stop(this.gameObject);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", fromValue, "to", toValue, "time", time, "onupdate", "UpdateCountdown", "oncomplete", "OnCitizenAniComplete"));
        UpdateCountdown(fromValue);
    }

    public void ShowSummonCitizen(bool showEffect)
    {
        m_CitizenContent.gameObject.SetActive(true);
        m_StatusContent.gameObject.SetActive(true);
        m_AgainButtonContent.gameObject.SetActive(true);

        // 先隱藏能力值
        ShowStatusUI(false);

        S_CitizenData roleData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_SummonGUID, out roleData);

        if (roleData != null)
        {
            S_Citizen_Tmp tmpData = GameDataDB.CitizenDB.GetData(roleData.tmpID);
            if (tmpData != null)
            {
                m_NameText.text = string.Format("{0}", GUICitizenListNew_Full.GetCitizenName(roleData.nameID));
                m_NameText.GetComponent<DalvitixOutlineText>().UpdateFont();

                m_TypeNameText.text = string.Format("{0}", tmpData.VocName_CH);
                m_TypeNameText.GetComponent<DalvitixOutlineText>().UpdateFont();

                string iconStriteName = SpriteHelper.GetCitizenWholeSpriteName(tmpData.ResID, tmpData.StarLV);
                string starIconName = string.Format("Big_Icon_Star{0}", tmpData.StarLV);

                m_starLevel.SetSprite(starIconName);
                m_starLevel.gameObject.SetActive(false);

                Vector3 LockSpriteLocalPos = m_LockSprite.transform.localPosition;
                LockSpriteLocalPos.x = m_TypeNameText.transform.localPosition.x + m_TypeNameText.renderer.bounds.size.x + m_LockSprite.GetBounds().size.x / 2;
                m_LockSprite.transform.localPosition = LockSpriteLocalPos;

                if (m_EffectSequence1 != null)
                {
                    m_EffectSequence1.Kill();
                    m_EffectSequence2.Kill();
                    m_EffectSequence1 = m_EffectSequence2 = null;
                }

                if (showEffect)
                {
                    m_IconSpriteColor.color = new Color(0, 0, 0);
                    m_IconSprite.transform.localScale = new Vector3(0, 0, 1);

                    m_EffectSequence1 = DOTween.Sequence()
                        .Append(m_IconSprite.transform.DOScale(new Vector3(2, 2, 1), 0.1f).SetEase(Ease.Linear))
                        .Append(m_IconSprite.transform.DOScale(new Vector3(1.13f, 1.13f, 1), 0.1f).SetEase(Ease.Linear))
                        .Append(DOTween.To(() => m_IconSpriteColor.color, x => m_IconSpriteColor.color = x, new Color(1.0f, 1.0f, 1.0f, 1.0f), 1.8f).SetEase(Ease.Linear));
                        
                    m_IconSpriteShadowColor.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    m_IconSpriteShadow.transform.localScale = new Vector3(1.13f, 1.13f, 1);
                    m_IconSpriteShadow.gameObject.SetActive(true);
                    m_EffectSequence2 = DOTween.Sequence()
                        .Append(m_IconSpriteShadow.transform.DOScale(new Vector3(1.33f, 1.33f, 1), 1f).SetEase(Ease.Linear))
                        .Join(DOTween.To(() => m_IconSpriteShadowColor.color, x => m_IconSpriteShadowColor.color = x, new Color(1.0f, 1.0f, 1.0f, 0.0f), 1f).SetEase(Ease.Linear));

                    this.Invoke("CitizenShowUpSoundEffect", 0.2f);
                    this.Invoke("StarShowUpSoundEffect", 0.2f);
                }
                else
                {
                    m_IconSpriteColor.color = new Color(1, 1, 1);
                    m_IconSprite.transform.localScale = new Vector3(1.13f, 1.13f, 1);
                    m_IconSpriteShadow.gameObject.SetActive(false);
                    m_starLevel.gameObject.SetActive(true);

                    // 市民第一次對話
                    Singleton<GUIDialogue>.instance.ShowFirstCitizenDialogue();
                }
            }
        }
    }

    private void SetCitizenTexture(Texture texture)
    {
        m_IconSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1), texture, tk2dBaseSprite.Anchor.MiddleCenter);
        m_IconSpriteShadow.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }

    private void SetCitizenStatus(int GUID)
    {
        S_CitizenData roleData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(GUID, out roleData);

        if (roleData == null)
            return;

        //生命值
        int hp = Mathf.FloorToInt(roleData.maxHP);
        if (hp <= 0)
        {
            m_Status[0].m_Text.text = "--";
            m_Status[0].m_QuilitySprite.gameObject.SetActive(false);
        }
        else
        {
            m_Status[0].m_Text.text = string.Format("{0:N0}", hp);
            m_Status[0].m_QuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(roleData.quility_MaxHP));
            m_Status[0].m_QuilitySprite.gameObject.SetActive(true);
        }

        //攻擊力
        int attack = GUICitizenListNew_Full.GetCitizenAttackDPS(roleData.guid);
        if (attack <= 0)
        {
            m_Status[1].m_Text.text = "--";
            m_Status[1].m_QuilitySprite.gameObject.SetActive(false);
        }
        else
        {
            m_Status[1].m_Text.text = string.Format("{0:N0}/s", attack);
            m_Status[1].m_QuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(roleData.quility_Attack));
            m_Status[1].m_QuilitySprite.gameObject.SetActive(true);
        }

        //防禦力
        int defence = Mathf.FloorToInt(roleData.defense);
        if (defence <= 0)
        {
            m_Status[2].m_Text.text = "--";
            m_Status[2].m_QuilitySprite.gameObject.SetActive(false);
        }
        else
        {
            m_Status[2].m_Text.text = string.Format("{0:N0}", defence);
            m_Status[2].m_QuilitySprite.SetSprite(GUISummonResult.GetQuilitySpriteName(roleData.quility_Defense));
            m_Status[2].m_QuilitySprite.gameObject.SetActive(true);
        }

        //產生金錢
        int profit = roleData.gold;
        m_Status[3].m_Text.text = Dalvitix2DUtility.ConvertProduceAbility(profit);

        //產生SP
        int sp = roleData.sp;
        m_Status[4].m_Text.text = Dalvitix2DUtility.ConvertProduceAbility(sp);
    }

    private void SetGiftBoxSummonEffect()
    {
        m_GiftBoxSummonEffect.SetActive(true);
        m_GiftBoxAmountEffect.SetActive(true);

        m_IconSpriteShadow.gameObject.SetActive(false);

        float fromValue = m_PlayGiftBoxSummonAniTime;
        float toValue = 0;
        float time = fromValue - toValue;

        iTween.Stop(this.gameObject);
        iTween.ValueTo(this.gameObject, iTween.Hash("from", fromValue, "to", toValue, "time", time, "onupdate", "UpdateCountdown", "oncomplete", "OnCitizenAniComplete"));

        m_GiftBoxAmountText.gameObject.SetActive(false);

        this.Invoke("WaterDropToGroundSoundEffect", 1.5f);
        this.Invoke("StopLoopSoundEffect", 4.0f);
        this.Invoke("SetGiftBoxEffect", 4.1f);

        Project2App.PlaySoundEffectLoopByGUID(20115);
    }

    private void SetGiftBoxEffect()
    {
        ShowGiftBoxEffect(true);
    }

    private void ShowGiftBoxEffect(bool showEffect)
    {
        m_GiftBoxContent.gameObject.SetActive(true);

        S_GiftBox_Tmp tmpData = GameDataDB.GiftBoxDB.GetData(m_SummonGUID);
        if (tmpData != null)
        {
            m_GiftboxNameText.text = tmpData.Name_CH;
            m_GiftboxNameText.GetComponent<DalvitixOutlineText>().UpdateFont();

            S_GiftData giftData = tmpData.Gifts[0];
            int iconID = 13006 + ((int)giftData.Type - 7);
            string spriteName = string.Format("I_Icon{0}", iconID);

            Project2App.instance.m_TextureManager.DoPreLoadTexture(spriteName, SetGiftTexture);

            m_GiftBoxAmountText.text = string.Format("X{0}", giftData.Count);

            if (m_EffectSequence1 != null)
            {
                m_EffectSequence1.Kill();
                m_EffectSequence2.Kill();
                m_EffectSequence1 = m_EffectSequence2 = null;
            }

            if (showEffect)
            {
                m_GiftBoxIconSpriteColor.color = new Color(0, 0, 0);
                m_GiftBoxIconSprite.transform.localScale = new Vector3(0, 0, 1);

                m_EffectSequence1 = DOTween.Sequence()
                    .Append(m_GiftBoxIconSprite.transform.DOScale(new Vector3(2, 2, 1), 0.1f).SetEase(Ease.Linear))
                    .Append(m_GiftBoxIconSprite.transform.DOScale(new Vector3(1f, 1f, 1), 0.1f).SetEase(Ease.Linear))
                    .Append(DOTween.To(() => m_GiftBoxIconSpriteColor.color, x => m_GiftBoxIconSpriteColor.color = x, new Color(1.0f, 1.0f, 1.0f, 1.0f), 1.8f).SetEase(Ease.Linear));

                m_GiftBoxIconSpriteShadowColor.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                m_GiftBoxIconSpriteShadow.transform.localScale = new Vector3(1f, 1f, 1);
                m_GiftBoxIconSpriteShadow.gameObject.SetActive(true);
                m_EffectSequence2 = DOTween.Sequence()
                    .Append(m_GiftBoxIconSpriteShadow.transform.DOScale(new Vector3(1.2f, 1.2f, 1), 1f).SetEase(Ease.Linear))
                    .Join(DOTween.To(() => m_GiftBoxIconSpriteShadowColor.color, x => m_GiftBoxIconSpriteShadowColor.color = x, new Color(1.0f, 1.0f, 1.0f, 0.0f), 1f).SetEase(Ease.Linear));

                this.Invoke("CitizenShowUpSoundEffect", 0.2f);
                this.Invoke("ShowGiftBoxAmount", 0.4f);
            }
            else
            {
                m_GiftBoxIconSpriteColor.color = new Color(1, 1, 1);
                m_GiftBoxIconSprite.transform.localScale = new Vector3(1, 1, 1);
                m_GiftBoxIconSpriteShadow.gameObject.SetActive(false);
            }
        }
    }

    private void SetGiftTexture(Texture texture)
    {
        m_GiftBoxIconSprite.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1), texture, tk2dBaseSprite.Anchor.MiddleCenter);
        m_GiftBoxIconSpriteShadow.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1), texture, tk2dBaseSprite.Anchor.MiddleCenter);
    }

    private void ShowGiftBoxAmount()
    {
        StarShowUpSoundEffect();
        m_GiftBoxAmountText.gameObject.SetActive(true);
    }

    private void CancelGiftBoxEffectInvoke()
    {
        StopLoopSoundEffect();
        this.CancelInvoke("SetGiftBoxEffect");
        this.CancelInvoke("ShowGiftBoxAmount");
    }
     
    private void CitizenShowUpSoundEffect()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20118);
    }
    private void StarShowUpSoundEffect()
    {
        Project2App.PlaySoundEffectOneShotByGUID(20122);
    }
    private void CancelAllCitizenSoundEffect()
    {
        this.CancelInvoke("CitizenShowUpSoundEffect");
    }

    public void OnSummonAniComplete()
    {
        ShowSummonCitizen(true);
        PlayCitizenAni();
    }

    public void OnCitizenAniComplete()
    {
        StopAllEffectObject();           
        StopAllAbilityEffect();
        ShowSummonCitizen(false);
        SetButtonEnable(true);
        ShowStatusUI(true);
    }

    // 召喚動畫結束才能按
    private void ShowStatusUI(bool isCompleted)
    {
        if (isCompleted)
        {
            m_StatusShortBG.gameObject.SetActive(false);
            m_StatusLongBG.gameObject.SetActive(true);
            m_LockButton.gameObject.SetActive(true);
            m_AgainSummonButton.gameObject.SetActive(true);
            m_CitizenListButton.gameObject.SetActive(true);

            //根據可抽次數來決定能不能再次召喚
            if (Dalvitix2DUtility.GetCitizenChipCanChangeAmountByGUID(m_ItemmallGUID) > 0)
            {
                m_AgainSummonButton_Disable.gameObject.SetActive(false);
                m_AgainSummonButton.enabled = true;
            }
            else
            {
                m_AgainSummonButton_Disable.gameObject.SetActive(true);
                m_AgainSummonButton.enabled = false;
            }
        }
        else
        {
            m_StatusShortBG.gameObject.SetActive(true);
            m_StatusLongBG.gameObject.SetActive(false);
            m_LockButton.gameObject.SetActive(false);
            m_AgainSummonButton.gameObject.SetActive(false);
            m_CitizenListButton.gameObject.SetActive(false);
        }
    }

	private void StopAllEffectObject()
	{
		if (m_SummonEffect != null) {
			m_SummonEffect.SetActive (false);
			m_SummonEffect = null;
			m_StarEffect.SetActive (false);
			m_StarEffect = null;
		}
		m_GiftBoxSummonEffect.SetActive (false);
		m_GiftBoxAmountEffect.SetActive (false);
	}
    #endregion

    #region Button	
	private void OnSkipButtonClick(tk2dUIItem uiItem)
	{
        if (m_SkipButton.enabled == false)
            return;

        StopAllEffectObject();           
        CancelAbilityEffect();
        CancelAllCitizenSoundEffect();

		CancelGiftBoxEffectInvoke ();

        SetButtonEnable(true);
        ShowStatusUI(true);

        iTween.Stop(this.gameObject);

        if (m_GachaType == ENUM_GachaType.ENUM_GachaType_Citizen_GiftBox)
        {
            ShowSummonCitizen(false);
        }
        
        OnCitizenAniComplete();
	}

    private void OnReturnButtonClick(tk2dUIItem uiItem)
    {
        Close();
    }
    
    private void OnAgainSummonButtonClick(tk2dUIItem uiItem)
    {
        // 檢查是否已經滿位了
        int remain = Project2App.instance.roleSystem.GetRoleData().GetCitizenRemainingSpace();
        if (remain <= 0)
        {
            if (CheckIfCanBuyMaxCitizen() == false)
                return;
            
            ShowOpenCitizenListOrBuyMaxCitizenMessage();
            return;
        }

        if (Dalvitix2DUtility.GetCitizenChipCanChangeAmountByGUID(m_ItemmallGUID) > 0)
        {
            Singleton<GUIItemMall>.instance.CallCitizenSummon();
        }
        else
        {
           Debug.LogError("OnAgainSummonButtonClick - 可召喚次數 <= 0");
        }
    }

    private bool CheckIfCanBuyMaxCitizen()
    {
        bool isCanBuy = Dalvitix2DUtility.CheckIfCanBuyMaxCitizen();

        if (!isCanBuy)
        {
            Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
            Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(3122));
            Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(102));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601));
            Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnCitizenListButtonClick);
            Singleton<GUIOKCancelBox>.instance.OpenEX();
        }

        return isCanBuy;
    }

    private void ShowOpenCitizenListOrBuyMaxCitizenMessage()
    {
        Singleton<GUIOKCancelBox>.instance.SetTitle(GameDataDB.StrID(7015));
        Singleton<GUIOKCancelBox>.instance.SetMessage(GameDataDB.StrID(7016));

        Singleton<GUIOKCancelBox>.instance.SetCancelButtonText(GameDataDB.StrID(1424));
        Singleton<GUIOKCancelBox>.instance.SetOKButtonText(GameDataDB.StrID(3601));

        Singleton<GUIOKCancelBox>.instance.SetCancelButtonOnClick(SetCallStore);
        Singleton<GUIOKCancelBox>.instance.SetOKButtonOnClick(OnCitizenListButtonClick);

        Singleton<GUIOKCancelBox>.instance.OpenEX();
    }

    public void SetCallStore(tk2dUIItem uiItem)
    {
        Close();
        Singleton<GUIItemMall>.instance.m_TagToggleButtonGroup.SelectedIndex = 1;
    }

    private void OnCitizenListButtonClick(tk2dUIItem uiItem)
    {
        Close();
        Singleton<GUIItemMall>.instance.Close();
        Singleton<GUICitizenListNew_Full>.instance.OpenEX();
    }

    private void OnLockButtonClick(tk2dUIItem uiItem)
    {
        S_CitizenData roleData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_SummonGUID, out roleData);

        if (roleData == null)
            return;

        // 反向鎖
        JsonSlot_Farm.SetCitizenStaffLock(m_SummonGUID, Convert.ToInt32(!roleData.optionFlag.StuffLock));
    }

    public void RefreshLockStatus()
    {
        S_CitizenData roleData = null;
        Project2App.instance.roleSystem.GetRoleData().citizenData.TryGetValue(m_SummonGUID, out roleData);

        if (roleData == null)
            return;
        
        if (roleData.optionFlag.StuffLock)
        {
            m_LockButtonIcon.SetSprite("Icon_Unlock");
        }
        else
        {
            m_LockButtonIcon.SetSprite("Icon_Lock");
        }
        m_LockSprite.gameObject.SetActive(roleData.optionFlag.StuffLock);
    }
	#endregion
}
