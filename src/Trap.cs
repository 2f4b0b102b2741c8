/*
 * A 2x2 trap unit. In combat mode it builds a hidden radius indicator child and stores that
 * child's polygon points scaled to its size. In road edit mode, selecting it enables the HUD
 * storage button and deselecting disables it again.
 */
using AI;
using GameFramework;
using AlvaVia;
using UnityEngine;

public class Trap : Unit
{
    /// <summary>
    /// Filled only in combat mode by Init; stays null otherwise.
    /// </summary>
    public Vector2[] m_SelfRangeColliderPoints;
    public GameObject m_SelfRangeCollider;    //檢查周遭障礙物距離
    AITrap m_AI;

    public Trap()
    {
    }

    public AITrap AI
    {
        get { return m_AI; }
        set { m_AI = value; }
    }

    // Use this for initialization
    public void Init(int guid, Tile tile)
    {
        m_Animator = GetComponent<tk2dSpriteAnimator>();
        // Size is set before Unit.Init; Flash uses it to pick the 2x2 effect prefab.
        m_SizeX = 2;
        m_SizeY = 2;
        Init(tile);
        if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat)
        {
            m_SelfRangeCollider = Instantiate(Resources.Load("Prefabs/Selector/RadiusIndicator")) as GameObject;
            m_SelfRangeCollider.tag = "DefenseSideBuilding"; //ModifyForBetaTest
            m_SelfRangeCollider.transform.parent = gameObject.transform;
            Vector3 pos = gameObject.transform.position;
            pos.y += 48;
            m_SelfRangeCollider.transform.position = pos;
            // With the renderer off, the indicator acts only as an invisible collider.
            m_SelfRangeCollider.GetComponent<Renderer>().enabled = false;
            m_SelfRangeCollider.transform.localScale = new Vector3(0.225f, 0.225f, 1f);   //插路障半徑改畫二倍 調整新的scale
            m_SelfRangeCollider.SetActive(true);
            PolygonCollider2D collider = m_SelfRangeCollider.GetComponent<PolygonCollider2D>();
            m_SelfRangeColliderPoints = collider.points;
            // Multiplies each point by the indicator's local scale so the stored points match its
            // drawn size; e.g. a point at (100, 40) becomes (22.5, 9).
            for (int i=0; i<collider.GetTotalPointCount(); ++i)
            {
                m_SelfRangeColliderPoints[i].x = m_SelfRangeColliderPoints[i].x * m_SelfRangeCollider.transform.localScale.x;
                m_SelfRangeColliderPoints[i].y = m_SelfRangeColliderPoints[i].y * m_SelfRangeCollider.transform.localScale.y;
            }
        }
    }


    //onselect
    public override void OnSelect()
    {
        base.OnSelect();
        if (Project2App.instance.mapManager.RoadEditMode == true)
        {
            GUIHUD.instance.m_RCStorageButtonDisableMask.SetActive(false);
            GUIHUD.instance.m_RCStorageButton.enabled = true;
        }
    }

    //des
    virtual public bool DeSelect()
    {
        base.DeSelect();
        // Also clears the tile's selection flag, and the method always returns true.
        m_LocatedTile.IsOnSelect = false;
        if (Project2App.instance.mapManager.RoadEditMode == true)
        {
            GUIHUD.instance.m_RCStorageButtonDisableMask.SetActive(true);
            GUIHUD.instance.m_RCStorageButton.enabled = false;
        }

        return true;
    }
}
