/*
 * Builds the sound database from two sources in order: the sound names attached to each skill row,
 * then every sound name in the sound table. Each name goes through AddResource, which drops empty
 * or "null" names and any name already added. A sound shared by several skills, or listed in both
 * tables, therefore gets one entry. Entries become Resource or AssetBundle variants according to
 * the Sound packing info.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundClipDB : TResourceDB<ISoundClip>
{
    private bool m_bInResource = false;
    private int m_ResourcePackTime = 0;

    public override bool InitDB(ENUM_ResourceType RType)
    {
        if (!base.InitDB(RType)) { return false; }

        PackingInfoMgr.GetNowPackingInfo(ENUM_GameResourceType.Sound, ref m_bInResource, ref m_ResourcePackTime);

        List<string> SoundList = new List<string>();

        //技能的聲音要先加入
        GameDataDB.SkillDB.ResetByOrder();
        // The row count is read after ResetByOrder, and the loop calls GetDataByOrder that many
        // times, skipping null rows.
        int iSize = GameDataDB.SkillDB.GetDataSize();
        for (int i = 0; i < iSize; i++)
        {
            S_Skill_Tmp SkillRawData = GameDataDB.SkillDB.GetDataByOrder();
            if (SkillRawData == null) { continue; }

            // One list is reused for all skills, so it is cleared before each skill fills it.
            SoundList.Clear();
            SkillRawData.GetSoundResourceName(SoundList);

            foreach (string SoundName in SoundList)
            {
                if (SoundName == null || SoundName.Length == 0 || SoundName == "null")
                { continue; }

                AddResource(RType, SoundName);
            }
        }

        //載入聲音DBC
        GameDataDB.SoundDB.ResetByOrder();
        iSize = GameDataDB.SoundDB.GetDataSize();
        for (int i = 0; i < iSize; i++)
        {
            S_Sound_Tmp SoundRawData = GameDataDB.SoundDB.GetDataByOrder();
            if (SoundRawData == null) { continue; }

            string SoundName = SoundRawData.SoundName;
            // Only null is checked here; empty and "null" names are filtered inside AddResource.
            if (SoundName == null)
            { continue; }

            AddResource(RType, SoundName);

        }

        return true;
    }

    public override void ResetDB()
    {
        base.ResetDB();
    }


    private void AddResource(ENUM_ResourceType RType, string SoundName)
    {
        if (SoundName == null || SoundName.Length == 0 || SoundName == "null")
        { return; }

        if (m_DB.ContainsKey(SoundName))
        { return; }

        ISoundClip InstObj;

        InstObj = CreateResource<ISoundClip, SoundClip_Resource, SoundClip_AssetBundle>(RType, m_bInResource, m_ResourcePackTime, SoundName);

        if (InstObj != null)
        {
            m_DB.Add(SoundName, InstObj);
        }
        else
        {
            Debug.LogWarning("SoundClipDB:無法將[" + SoundName + "]加入資源庫");
        }
    }

    public override void ReleaseAssetBundle()
    {
        foreach (IAssetElement Data in m_DB.Values)
        {
            if (Data.GetAssetLocation() != ENUM_AssetLocation.AssetBundle) { continue; }

            Data.Release();
        }
    }
}
