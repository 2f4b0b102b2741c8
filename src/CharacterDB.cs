/*
 * Builds the character resource DB lazily: the first query for an unknown ID creates and adds that
 * entry. CreateResource uses the resource type and the packing info that InitDB stores, so InitDB
 * must run before any query.
 */
using UnityEngine;

/// <summary>
/// 角色資源庫。沒有資料表列出角色資源的名稱，所以第一次查詢某個名稱時才把它加入資源庫
/// </summary>
public class CharacterDB : TResourceDB<ICharacter>
{
	private bool m_bInResource = false;
	private int m_ResourcePackTime = 0;
	private ENUM_ResourceType m_ResourceType;

	public override bool InitDB(ENUM_ResourceType RType)
	{
		if (!base.InitDB(RType)) { return false; }

		m_ResourceType = RType;
		// Fills the in-resource flag and the pack time through ref for later CreateResource calls.
		PackingInfoMgr.GetNowPackingInfo(ENUM_GameResourceType.Character, ref m_bInResource, ref m_ResourcePackTime);
		return true;
	}

	public override IAssetElement GetResource(ResourceQuery Query)
	{
		// Skips creation for a null DB, a null query, an empty ID or an ID already present.
		if (m_DB != null && Query != null && Query.ID != null && Query.ID.Length > 0 && !m_DB.ContainsKey(Query.ID))
		{
			ICharacter InstObj = CreateResource<ICharacter, Character_Resource, Character_AssetBundle>(m_ResourceType, m_bInResource, m_ResourcePackTime, Query.ID);
			if (InstObj != null)
			{
				m_DB.Add(Query.ID, InstObj);
			}
			else
			{
				Debug.LogWarning("CharacterDB:無法將[" + Query.ID + "]加入資源庫");
			}
		}

		// Always defers to the base lookup, including when creation failed.
		return base.GetResource(Query);
	}

	public override void ReleaseAssetBundle()
	{
		foreach (IAssetElement Data in m_DB.Values)
		{
			// Only entries located in an AssetBundle are released.
			if (Data.GetAssetLocation() != ENUM_AssetLocation.AssetBundle) { continue; }

			Data.Release();
		}
	}
}
