/*
 * Waits for the player to release the mouse over a road tile, then casts a tactical advance there:
 * outside replay mode it records a replay key, then asks combatManager to PortalOut, sets the
 * portal at that tile 0.2 s later and destroys itself. A press over the fight HUD cancels the cast
 * and destroys the object. In replay mode Update ignores input, so only a direct call to
 * CastTactical starts the cast.
 */
using UnityEngine;

public class TacticalAdvance : MonoBehaviour
{
    /// <summary>
    /// Set by CastTactical; from then on Update reads no more input.
    /// </summary>
    bool m_IsCasted = false;
    Tile m_RoadTile = null;

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Clears both fields so the component can take a new click.
    /// </summary>
    public void Init()
    {
        m_IsCasted = false;
        m_RoadTile = null;
    }

    // Update is called once per frame
    void Update()
    {
        if (Project2App.instance.combatManager.IsReplayMode == true
            || m_IsCasted == true)
            return;

        if (m_RoadTile != null)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            if (GUIHUDFight.instance.IsMouseOnUI())
            {
                GUIHUDFight.instance.CancelAdvanceTacticalCast();
                Destroy(gameObject);
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            // 11/3 新增設計如果在兵棋選擇範圍內,就不會導致戰術發動
            if (GUIHUDFight.instance.IsMouseOnBarrackUI())
                return;

            // 檢查當前滑鼠是否在正確的道路上
            Tile roadTile = IsCursorOnValidRoad();
            if (roadTile != null)
            {
                CastTactical(roadTile);
            }
        }
    }

    public void CastTactical(Tile roadTile)
    {
        if (Project2App.instance.combatManager.IsReplayMode == false)
        {
            // 記錄到戰鬥記錄檔
            ReplayKeyData data = new ReplayKeyData();
            // The replay time is seconds since combatStartTime, and the tile index is stored as
            // guid so the tile can be found again.
            data.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            data.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_DoTacticalAdvance;
            data.guid = (int)roadTile.GetIndex();
            Project2App.instance.combatManager.AddReplayKeyData(data);
        }
        m_RoadTile = roadTile;
        Project2App.instance.combatManager.PortalOut();
        // m_RoadTile must stay set until SetPortal reads it 0.2 s later.
        Invoke("SetPortal", 0.2f);
        Project2App.instance.combatManager.EndCastTactical(true);
        if (Project2App.instance.combatManager.IsReplayMode == false)
            GUIHUDFight.instance.SetAdvanceTacticalCasting();
        m_IsCasted = true;
    }

    void SetPortal()
    {
        Project2App.instance.combatManager.SetPortal((int)m_RoadTile.GetX(), (int)m_RoadTile.GetY());
        m_RoadTile = null;
        Project2App.PlaySoundEffectOneShotByGUID(20212);
        OnTacticalEnd();
    }

    void OnTacticalEnd()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Converts the mouse to a world point, finds a collider on the BaseTile layer and takes its
    /// main part tile. Returns that tile only when it is a road and IsRoadOccupied returns true;
    /// otherwise returns null.
    /// </summary>
    Tile IsCursorOnValidRoad()
    {
        Vector3 v3_WorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2 v2_WorldPos = new Vector2(v3_WorldPos.x, v3_WorldPos.y);
        Collider2D coll = Physics2D.OverlapPoint(v2_WorldPos, 1 << LayerMask.NameToLayer("BaseTile"));
        if (coll != null)
        {
            Tile selfTile = coll.gameObject.GetComponent<Tile>().GetMainPartTile();  // 路面自身格子
            if (selfTile != null && selfTile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
            {
                Tile tile = coll.gameObject.GetComponent<Tile>().GetMainPartTile();
                if (tile.IsRoadOccupied())
                    return tile;
            }
        }
        return null;
    }
}
