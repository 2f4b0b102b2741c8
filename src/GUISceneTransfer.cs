/*
 * Shows the loading screen while the next scene loads in the background and holds it back until
 * the load is nearly done. Start runs the animated loading text (except on a map-expand transfer),
 * picks a tip, frees the old background textures and begins LoadLevel_CR. Update switches to the
 * new scene once progress reaches 0.9. Each tip may name a citizen portrait; otherwise a random
 * citizen of four stars or more is shown, and the portrait stays hidden until SetTexture gets the
 * loaded texture.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;



public class GUISceneTransfer : MonoBehaviour 
{
	protected static GUISceneTransfer	_instance	= null;
	public static GUISceneTransfer instance
	{
		get { return _instance; }
	}

    public SmartTextMesh m_TipText;
	public tk2dUIItem m_NextButton;
	public TextMesh m_NextBtnText;
    public TMPro.TextMeshPro m_MessageText;
    private int m_MessageIndex = 0;
    public TMPro.TextMeshPro m_CenterMessageText;
	private List<string> m_Messages = new List<string>();
    public GameObject m_SceneTransfer;
    public GameObject m_TipsContainer;
    public tk2dSpriteFromTexture m_CitizenIcon;
    private int m_LastTipIndex = -1;

    protected virtual void Awake()
	{
		_instance	= this;
	}

	// Use this for initialization
	void Start () 
	{   
        tk2dCamera cam = GameObject.Find("tk2dCamera").GetComponent<tk2dCamera>();
		if (!Project2App.instance.MapExpandTransferFlag) 
		{
			m_Messages.Add ("Loading");
			m_Messages.Add ("Loading .");
			m_Messages.Add ("Loading ..");
			m_Messages.Add ("Loading ...");
			// Cycles the four strings every 0.1 seconds, giving a dot animation of 0 to 3 dots.
			InvokeRepeating ("UpdateMessageText", 0.0001f, 0.1f);
            m_CenterMessageText.gameObject.SetActive(false);
		}

        UpdateTip();

		m_NextBtnText.text = "Next";
		m_NextButton.OnClickUIItem += new System.Action<tk2dUIItem>(OnClickNextButton);


        Project2App.instance.m_TextureManager.UnLoadTexture(Project2App.instance.BackgroundTextureName + "_back");
        Project2App.instance.m_TextureManager.UnLoadTexture(Project2App.instance.BackgroundTextureName + "_front");
        // Hidden here and shown again in ShowMessage, with the tips container shown only after the
        // opening battle has been played.
        m_TipsContainer.SetActive(false);
        m_MessageText.gameObject.SetActive(false);
        ShowMessage();
        StartCoroutine(LoadLevel_CR());
	}

    private void RandomShowCitizenIcon()
    {
        GameDataDB.CitizenDB.ResetByOrder();
        int size = GameDataDB.CitizenDB.GetDataSize();
        List<S_Citizen_Tmp> starLv4PlusCitizens = new List<S_Citizen_Tmp>();
        S_Citizen_Tmp citizenTemplate = null;
        for (int i = 0; i < size; i++)
        {
            citizenTemplate = GameDataDB.CitizenDB.GetDataByOrder();
            // Only citizens of four stars or more that are not of the STUFF type can be picked.
            if (citizenTemplate.StarLV >= 4 && citizenTemplate.Type != ENUM_CitizenType.ENUM_CitizenType_STUFF)
            {
                starLv4PlusCitizens.Add(citizenTemplate);
            }
        }
        int randomCitizenIndex = Random.Range(0, starLv4PlusCitizens.Count - 1);
        citizenTemplate = starLv4PlusCitizens[randomCitizenIndex];
        string spriteName = SpriteHelper.GetCitizenWholeSpriteName(citizenTemplate.ResID, citizenTemplate.StarLV);
        m_CitizenIcon.gameObject.SetActive(false);
        // The icon stays hidden until the texture manager calls SetTexture with the loaded
        // texture.
        Project2App.instance.m_TextureManager.DoPreLoadTexture(spriteName, SetTexture);
    }

    private void SetTexture(Texture texture)
    {
        m_CitizenIcon.Create(tk2dSpriteCollectionSize.PixelsPerMeter(1f), texture, tk2dBaseSprite.Anchor.MiddleCenter);
        m_CitizenIcon.gameObject.SetActive(true);
    }

    private void ShowMessage()
    {
        if (Project2App.instance.MapExpandTransferFlag == true)
        {
            m_CenterMessageText.gameObject.SetActive(true);
            m_CenterMessageText.text = GameDataDB.StrID(1027);
        }

        if (Project2App.instance.m_GameDataManager.m_GameSystemData.IsOpenningBattlePlayed == true)
        {
            m_TipsContainer.SetActive(true);
        }
        m_MessageText.gameObject.SetActive(true);
    }
	
	// Update is called once per frame
	void Update () 
	{
        if (async != null)
        {
            // With scene activation turned off, Unity's async load stops at 0.9 progress, so this
            // value means the load is finished and the scene can be switched on.
            if (async.progress >= 0.9f)
            {
                Debug.Log("關卡載入完成, 所耗時間: " + (Time.realtimeSinceStartup - m_LoadingBeginTime).ToString());
                async.allowSceneActivation = true;
                async = null;
            }
        }
	}

    
	private void UpdateMessageText()
	{
		m_MessageText.text = m_Messages [m_MessageIndex];
		m_MessageIndex++;
		if(m_MessageIndex >= m_Messages.Count)
		{
			m_MessageIndex = 0;
		}
	}

    private AsyncOperation async = null;
    private float m_LoadingBeginTime;
    IEnumerator LoadLevel_CR()
    {
        Debug.Log("關卡載入開始");
        m_LoadingBeginTime = Time.realtimeSinceStartup;
        switch (Project2App.instance.NextLevel)
        {
            case ENUM_Level.ENUM_Level_Manage:
                // Loads additively, so this loading screen stays up until the new scene is
                // activated.
                async = Application.LoadLevelAdditiveAsync("Main"); //Main 是 Old Name, 直接以 GUISceneTransfer.cs 方式
                break;
            case ENUM_Level.ENUM_Level_Combat:

                Project2App.instance.combatManager.PreLoadAllCitizen(false);
                
                async = Application.LoadLevelAdditiveAsync("Fight");

                break;
        }
        // Turning activation off holds the loaded scene back until Update turns it on.
        async.allowSceneActivation = false;
        yield return async;
    }

    void OnClickNextButton(tk2dUIItem uiItem)
    {
        UpdateTip(true);
    }

    void UpdateTip(bool filterCitizen = false)
    {
        List<S_LoadingTip_Tmp> tipTemplates = new List<S_LoadingTip_Tmp>();
        // Before the opening battle has been played, tips are chosen as if the castle were level
        // 1.
        int castleLv = 1;
        if (Project2App.instance.m_GameDataManager.m_GameSystemData.IsOpenningBattlePlayed == true)
        {
            castleLv = Project2App.instance.roleSystem.GetRoleData().GetCastleLv();
        }
        int size = GameDataDB.LoadingTip.GetDataSize();
        GameDataDB.LoadingTip.ResetByOrder();
        for (int i = 0; i < size; i++)
        {
            S_LoadingTip_Tmp tipTemplate = GameDataDB.LoadingTip.GetDataByOrder();
            if (castleLv >= tipTemplate.EnableLv && castleLv <= tipTemplate.DisableLv)
            {
                // When called from the Next button, tips tied to a citizen are skipped, so the
                // portrait on screen no longer matches any tip.
                if (filterCitizen == true && tipTemplate.TmpID != -1)
                    continue;
                tipTemplates.Add(tipTemplate);
            }
        }

        int tipIndex;
        // Rerolls until the pick differs from the last one, unless only one tip remains; for
        // example, with three tips and last index 1, only 0 or 2 is kept.
        do
        {
            tipIndex = Random.Range(0, tipTemplates.Count);
        }
        while (tipIndex == m_LastTipIndex && tipTemplates.Count > 1);
        m_LastTipIndex = tipIndex;

        m_TipText.UnwrappedText = tipTemplates[tipIndex].Text_CH;
        //logic之外forceUpdate上去,否則setActive()
        m_TipText.NeedsLayout = true;
        m_TipText.ForceUpdate();

        // Only the first tip picks a portrait: the tip's own citizen if TmpID is set, or a random
        // one otherwise.
        if (filterCitizen == false)
        {
            int citizenSid = tipTemplates[tipIndex].TmpID;
            if (citizenSid != -1)
            {
                S_Citizen_Tmp citizenTemplate = GameDataDB.CitizenDB.GetData(citizenSid);
                if (citizenTemplate == null)
                {
                    Mit2DUtility.DebugErrorLogForUnityEditor("取不到居民樣板:" + citizenSid);
                    return;
                }
                string spriteName = SpriteHelper.GetCitizenWholeSpriteName(citizenTemplate.ResID, citizenTemplate.StarLV);
                m_CitizenIcon.gameObject.SetActive(false);
                Project2App.instance.m_TextureManager.DoPreLoadTexture(spriteName, SetTexture);
            }
            else
            {
                RandomShowCitizenIcon();
            }
        }
    }
}
