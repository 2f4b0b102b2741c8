/*
 * Holds numeric IDs for music (10000 range) and sound effects (20000 range), and resolves a sound
 * name to its AudioClip through the resource manager's Sound database. GetClip returns a clip when
 * the entry already holds its asset, or, for a Resource-located entry, after Resource_IsLoaded has
 * been called. An AssetBundle entry without an asset gives null, and
 * SoundResourceManager.PreLoadSound falls back to a bundle download in that case. ClearAudioClips
 * empties the static clip cache.
 */
using UnityEngine;

public static class SoundClipGenerator
{
    #region 音樂ID
    /// <summary>音樂-OP</summary>
    public const int MUSIC_OP_ID = 10000;
    /// <summary>音樂-登入</summary>
    public const int MUSIC_LOGIN_ID = 10001;
    /// <summary>音樂-主介面</summary>
    public const int MUSIC_MAIN_ID = 10010;
    /// <summary>音樂-召喚</summary>
    public const int MUSIC_GUISUMMON_ID = 10011;
    /// <summary>音樂-兵營</summary>
    public const int MUSIC_GUIBARRACKI_ID = 10012;
    /// <summary>音樂-神殿</summary>
    public const int MUSIC_GUITEMPLE_ID = 10013;
    /// <summary>音樂-訓練場</summary>
    public const int MUSIC_GUITRANINGROOM_ID = 10014;
    /// <summary>音樂-PVP_PVE</summary>
    public const int MUSIC_GUIPVP_PVE_ID = 10020;
    #endregion

    #region 音效ID

    #region 聲光

    /// <summary>聲效-介面打開</summary>
    public const int SOUND_GUI_OPEN_ID = 20000;
    /// <summary>聲效-一般按鈕按下</summary>
    public const int SOUND_CLICK_BUTTON_ID = 20002;
    /// <summary>聲效-一般分頁按下</summary>
    public const int SOUND_CLICK_TAB_ID = 20004;
    /// <summary>聲效-常駐快捷鍵浮出</summary>
    public const int SOUND_SHOW_SIDESHOTKEY_ID = 20005;
    /// <summary>聲效-PVPPVE橫幅浮出</summary>
    public const int SOUND_SHOW_PVPPVEBALL_ID = 20007;
    /// <summary>聲效-選取欄位</summary>
    public const int SOUND_SELECT_SLOT_ID = 20009;
    /// <summary>聲效-切換開關開</summary>
    public const int SOUND_TOGGLE_ON_ID = 20010;
    /// <summary>聲效-切換開關關</summary>
    public const int SOUND_TOGGLE_OFF_ID = 20011;
    /// <summary>聲效-劍像是飛進背景入場</summary>
    public const int SOUND_SWORD_FLY_IN_ID = 20012;

    #endregion

    #region 彈跳

    /// <summary>聲效-金錢彈跳</summary>
    public const int SOUND_BOUNCE_GOLD_ID = 20020;
    /// <summary>聲效-靈魂幣彈跳</summary>
    public const int SOUND_BOUNCE_SOUL_ID = 20021;
    /// <summary>聲效-鑽石彈跳</summary>
    public const int SOUND_BOUNCE_GEM_ID = 20022;
    /// <summary>聲效-遊戲經驗彈跳</summary>
    public const int SOUND_BOUNCE_GAMEEXP_ID = 20024;

    #endregion

    #region 升級

    /// <summary>聲效-建築升級完成</summary>
    public const int SOUND_BUILDING_COMPLETE_ID = 20100;
    /// <summary>聲效-玩家升級</summary>
    public const int SOUND_GAMELV_UPGRADE_ID = 20101;
    /// <summary>聲效-召喚中</summary>
    public const int SOUND_SUMMONING_ID = 20110;
    /// <summary>聲效-完成召喚</summary>
    public const int SOUND_SUMMON_COMPLETE_ID = 20111;
    /// <summary>聲效-水滴下墜到地面</summary>
    public const int SOUND_WATER_DROP_TO_GROUND_ID = 20114;
    /// <summary>聲效-球匯合</summary>
    public const int SOUND_SUMMON_LIGHT_GET_TOGETHER_ID = 20115;
    /// <summary>聲效-球擊中中心</summary>
    public const int SOUND_LIGHT_BALL_HIT_CENTER_ID = 20116;
    /// <summary>聲效-白幕閃光</summary>
    public const int SOUND_WHITE_SCREEN_FLASH = 20117;
    /// <summary>聲效-居民出現</summary>
    public const int SOUND_CITIZEN_SHOW_UP_ID = 20118;
    /// <summary>聲效-強化完成</summary>
    public const int SOUND_INTENSIFY_COMPLETE_ID = 20121;
    /// <summary>聲效-強化等級增加</summary>
    public const int SOUND_INTENSIFY_LV_UP_ID = 20122;
    // 聲效-進化星星掉落
    public const int SOUND_EVOLUTION_STAR_FALL = 20130;
    // 聲效-進化星辰等級上升
    public const int SOUND_EVOLUTION_STAR_RANK_UP = 20131;
    // 聲效-進化星辰撞擊螢幕
    public const int SOUND_EVOLUTION_STAR_HIT_SCREEN = 20132;

    #endregion

    #region 戰鬥

    /// <summary>聲效-部隊能量輸入</summary>
    public const int SOUND_GET_TROOPS_ENERGY_ID = 20200;
    /// <summary>聲效-獲得獎勵</summary>
    public const int SOUND_GET_BONUS_ID = 20201;
    /// <summary>聲效 - 能量耗盡男版台詞 </summary>
    public const int SOUND_TROOPSONE_MALE_ID = 20203;
    /// <summary>聲效 - 能量耗盡女版台詞 </summary>
    public const int SOUND_TROOPSONE_FEMALE_ID = 20204;
    /// <summary>聲效-建築爆炸</summary>
    public const int SOUND_BUILDING_EXPLOSION_ID = 20207;
    /// <summary>聲效-佔領踏出</summary>
    public const int SOUND_OCCUPATION_ROAD_ID = 20210;
    /// <summary>聲效-傳送消失</summary>
    public const int SOUND_TELEPORT_DISAPPEAR_ID = 20211;
    /// <summary>聲效-傳送出現</summary>
    public const int SOUND_TELEPORT_APPEAR_ID = 20212;
    /// <summary>聲效-指定攻擊選取建築物</summary>
    public const int SOUND_SPECIFY_ATTACK_SELECT_BUILDING_ID = 20220;
    /// <summary>聲效-指定建築物回應男版</summary>
    public const int SOUND_SPECIFY_ATTACK_MALE_SOLDERS_RESPOND_ID = 20221;
    /// <summary>聲效-指定建築物回應女版</summary>
    public const int SOUND_SPECIFY_ATTACK_FEMALE_SOLDERS_RESPOND_ID = 20222;
    /// <summary>聲效-戰鬥總結1星出現</summary>
    public const int SOUND_COMBAT_SUMMARY_1_STAR_POP_ID = 20230;
    /// <summary>聲效-戰鬥總結2星出現</summary>
    public const int SOUND_COMBAT_SUMMARY_2_STAR_POP_ID = 20231;
    /// <summary>聲效-戰鬥總結3星出現</summary>
    public const int SOUND_COMBAT_SUMMARY_3_STAR_POP_ID = 20232;

    #endregion

    #endregion


    /// <summary>
    /// A static cache named SoundCache, shared by every caller of this class and emptied by
    /// ClearAudioClips.
    /// </summary>
    static TObjectCache<AudioClip> m_ObjectCache = new TObjectCache<AudioClip>("SoundCache");


    /// <summary>
    /// Returns null in four cases: an empty name, an unknown name, an AssetBundle entry whose asset
    /// is not yet set, or an entry whose asset stays null after the load attempt. Only the
    /// unknown-name case and the final null case log a warning.
    /// </summary>
    public static AudioClip GetClip(string SoundName)
    {
        // An empty name is rejected before any lookup, so nothing is logged for it.
        if (SoundName == null || SoundName.Length == 0) { return null; }

        ISoundClip SoundAsset;

        SoundAsset = ResourceMgr.GetResource<ISoundClip>(ENUM_GameResourceType.Sound, new ResourceQuery(SoundName));
        if (SoundAsset == null) { 
            Debug.LogWarning("資料庫中沒有["+SoundName+"]料件"); 
            return null; 
        }


        // Without a stored asset, the path depends on location. A Resource entry gets
        // Resource_IsLoaded called and falls through to read the asset again. An AssetBundle entry
        // returns null right away with no warning, so it depends on a loader such as PreLoadSound
        // to set the clip with SetGameObjectAsset.
        if (SoundAsset.GetGameObjectAsset() == null)
        {
            ENUM_AssetLocation emAssetLocation = SoundAsset.GetAssetLocation();
            switch (emAssetLocation)
            {
                case ENUM_AssetLocation.Resource:
                    SoundAsset.Resource_IsLoaded();
                    break;
                case ENUM_AssetLocation.AssetBundle:
                    return null; 
            }
        }

        // The asset is read again after the location check, so a Resource entry's asset is picked
        // up once Resource_IsLoaded has run. A clip already set by PreLoadSound skips the switch
        // and is returned here directly.
        AudioClip go = SoundAsset.GetGameObjectAsset();
        if (go == null)
        {
            Debug.LogWarning("資料庫中[" + SoundName + "]料件,無法產生Sound");
            return null;
        }

        return go; 
    }


    /// <summary>
    /// Clears only the static cache; this method does not touch the asset references held by the
    /// sound database entries.
    /// </summary>
    public static void ClearAudioClips()
    {
        m_ObjectCache.Clear();
    }

}
