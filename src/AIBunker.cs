/*
 * Holds the per-bunker data a bunker behaviour reads during combat, looked up once by GUID in
 * Init. Init fetches the map's bunker unit, the defense side's building and temporary building
 * data for that GUID, and the unit template named by the building's tmpID. Each lookup depends on
 * the one before it.
 */
using UnityEngine;

public class AIBunker : MonoBehaviour
{
    /// <summary>
    /// GUID
    /// </summary>
    public int GUID
    {
        get
        {
            return m_GUID;
        }
    }
    private int m_GUID;

    /// <summary>
    /// Bunker對象
    /// </summary>
    private UnitBunker m_Bunker;

    /// <summary>
    /// _S_BuildingData
    /// </summary>
    public S_BuildingData BuildingData
    {
        get
        {
            return m_BuildingData;
        }
    }
    private S_BuildingData m_BuildingData;

    /// <summary>
    /// _S_TempBuildingData
    /// </summary>
    public S_TempBuildingData TempBuildingData
    {
        get
        {
            return m_TempBuildingData;
        }
    }
    private S_TempBuildingData m_TempBuildingData;

    /// <summary>
    /// _S_Unit_Tmp
    /// </summary>
    public S_Unit_Tmp BuildingTemplete
    {
        get
        {
            return m_BuildingTemplete;
        }
    }
    private S_Unit_Tmp m_BuildingTemplete;

    /// <summary>
    /// 初始化
    /// </summary>
    /// <param name="guid">GUID</param>
    public void Init(int guid)
    {
        m_GUID = guid;

        // The `as` cast gives null when the building found for this GUID is not a UnitBunker.
        m_Bunker = Project2App.instance.mapManager.FindBuilding(m_GUID) as UnitBunker;

        // Each failed lookup below logs a warning and returns. The fields after it keep their
        // default null, so callers must not assume all three getters are filled.
        m_BuildingData = Project2App.instance.combatManager.DefenseSideRoleData.buildingData[m_GUID];
        if (m_BuildingData == null)
        {
            Debug.LogWarning("m_BuildingData == null");
            return;
        }

        m_TempBuildingData = Project2App.instance.combatManager.DefenseSideRoleData.tempBuildingData[m_GUID];
        if (m_TempBuildingData == null)
        {
            Debug.LogWarning("m_TempBuildingData == null");
            return;
        }
        // The template lookup needs the building data for its tmpID, which is why the null checks
        // run in this order.
        m_BuildingTemplete = GameDataDB.UnitDB.GetData(m_BuildingData.tmpID);
        if (m_BuildingTemplete == null)
        {
            Debug.LogWarning("m_BuildingTemplete == null");
            return;
        }
    }
}
