/*
 * Scene helper that walks MapManager's building data and acts on the Building component on each
 * building's tile. It shows or hides bunker deploy points and tower attack ranges, and shifts
 * bunker deploy indices after the map expands. It also tests whether the mouse is over a resource
 * icon. Initialize must be called before any other method, since it caches the map manager they
 * all use.
 */
using System.Collections.Generic;
using System.Collections.Generic;
using GameFramework;
using guid = System.Int32;
using AlvaVia;
using UnityEngine;
using buildingdata = System.Collections.Generic.Dictionary<int,S_BuildingData>;
using tile = System.Collections.Generic.Dictionary<uint,TileData>;
using tileA = System.Collections.Generic.Dictionary<uint,System.Collections.Generic.Dictionary<uint,TileData>>;

public class UnitManager : MonoBehaviour
{
    MapManager m_MapManager;

    public UnitManager()
    {
    }


    // Use this for initialization
    public void Start()
    {
    }

    public void Initialize()
    {
        m_MapManager = Project2App.instance.mapManager;
    }

    public void ShowBunkerDeployInfo(int unitGUID)
    {
        //add part
        buildingdata buildingdatalist = m_MapManager.GetBuildingData();
        // Bunkers other than unitGUID that are not disabled get their deploy points computed and
        // then shown; the hide method undoes this in reverse order.
        foreach (var buildingData in buildingdatalist)
        {
            S_Unit_Tmp unitData = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);

            if (unitData.Type == ENUM_UnitType.ENUM_UnitType_Bunker
                && buildingData.Value.guid != unitGUID && buildingData.Value.state != ENUM_BuildingState.ENUM_BuildingState_Disable)
            {
                // The Building is taken from layer 1 of the tile at the building's stored x and y.
                Building building = m_MapManager.GetTile((uint)buildingData.Value.x, (uint)buildingData.Value.y).GetLayer1().GetComponent<Building>();
                building.GetDeployPoint();
                building.ShowDeployPoint();
            }
        }
    }

    public void HideBunkerDeployInfo(int unitGUID)
    {
        //add part
        foreach (var buildingData in m_MapManager.GetBuildingData())
        {
            S_Unit_Tmp unitData = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);

            if (unitData.Type == ENUM_UnitType.ENUM_UnitType_Bunker
                && buildingData.Value.guid != unitGUID && buildingData.Value.state != ENUM_BuildingState.ENUM_BuildingState_Disable)
            {
                Building building = m_MapManager.GetTile((uint)buildingData.Value.x, (uint)buildingData.Value.y).GetLayer1().GetComponent<Building>();
                // Hides first, then clears the points that ShowBunkerDeployInfo computed.
                building.HideDeployPoint();
                building.ClearDeployPoint();
            }
        }
    }

    public void UpdateBunkerDeployIndexForMapExpand()
    {
        
        //buildings defPosIndex
        foreach (var buildingData in m_MapManager.GetBuildingData())
        {
            S_Unit_Tmp unitData = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);
            
            if (unitData.Type == ENUM_UnitType.ENUM_UnitType_Bunker)
            {
                
                // Checks three slots and skips any whose citizenGUID is -1.
                for (int j = 0; j < 3; j++)
                {
                    if (buildingData.Value.bunker.citizenGUID[j] != -1)
                    {
                        // Adds 128 to each occupied slot's index, e.g. 5 becomes 133. The shift is
                        // not idempotent, so a second call adds another 128.
                        buildingData.Value.bunker.defPosIndex[j] += 128;
                    }
                }
                
            }
        }

    }

    public void ShowTowerAttackRange(bool highLight)
    {
        
        foreach (var buildingData in m_MapManager.GetBuildingData())
        {
            S_Unit_Tmp unitData = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);

            if (unitData.Type == ENUM_UnitType.ENUM_UnitType_Tower)
            {
                m_MapManager.GetTile((uint)buildingData.Value.x, (uint)buildingData.Value.y).GetLayer1().GetComponent<Building>().ShowAttackRangeCollider(highLight);
            }
        }
    }

    public void HideTowerAttackRange()
    {
        foreach (var buildingData in m_MapManager.GetBuildingData())
        {
            S_Unit_Tmp unitData = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);

            if (unitData.Type == ENUM_UnitType.ENUM_UnitType_Tower)
            {
                m_MapManager.GetTile((uint)buildingData.Value.x, (uint)buildingData.Value.y).GetLayer1().GetComponent<Building>().HideAttackRangeCollider();
            }
        }
    }

    public bool IsOnResourceIcon()
    {
        foreach (var buildingData in m_MapManager.GetBuildingData())
        {
            S_Unit_Tmp unitData = GameDataDB.UnitDB.GetData(buildingData.Value.tmpID);

            // Only business buildings, as decided by C_RoleDataEx.IsBizBuildingUnit, are tested.
            if (!C_RoleDataEx.IsBizBuildingUnit(unitData.Type) )
                continue;

            Building building = m_MapManager.GetTile((uint)buildingData.Value.x, (uint)buildingData.Value.y).GetLayer1().GetComponent<Building>();
            // Buildings whose resource icon is inactive in the hierarchy are skipped; the others
            // are raycast from the main camera through the mouse position.
            if (building != null && building.ResourceIconCollider.gameObject.activeInHierarchy)
            {
                Ray ray = Project2App.instance.mit2DSystem.GetMainCamera().camera.ScreenPointToRay(Input.mousePosition);
                RaycastHit hitinfo = new RaycastHit();
                if (building.ResourceIconCollider.Raycast(ray, out hitinfo, Mathf.Infinity) == true)
                {
                    // Returns at the first hit; false means no active icon was under the cursor.
                    return true;
                }
            }
        }

        return false;
    }

}
