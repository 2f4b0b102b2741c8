/*
 * Bunker building that, when its template has a skill entry, adds a radius indicator child sized
 * to the attack range. In normal mode the indicator stays hidden until the bunker is selected and
 * is hidden again on deselect. In other modes it stays active with its renderer off.
 */
using AlvaVia;
using UnityEngine;

public class UnitBunker : Building
{
    GameObject m_SkillRangeCollider;

    public UnitBunker()
    {
    }

    public GameObject SkillRangeCollider
    {
        get { return m_SkillRangeCollider; }
    }

    // Use this for initialization
    public override void Init(int guid, Tile tile, bool isNew)
    {
        base.Init(guid, tile, isNew);
        // No indicator is made when the skill lookup fails, so later code checks
        // m_SkillRangeCollider for null.
        S_Skill_Tmp skillData = GameDataDB.SkillDB.GetData(m_BuildingTemplete.SkillID_N);
        if (skillData != null)
        {
            m_SkillRangeCollider = Instantiate(Resources.Load("Prefabs/Selector/RadiusIndicator")) as GameObject;
            m_SkillRangeCollider.transform.parent = gameObject.transform;
            m_SkillRangeCollider.name = "SkillRangeCollider";
            Vector3 pos = gameObject.transform.position;
            pos.y += 48;
            m_SkillRangeCollider.transform.position = pos;
            // Scale is the maximum attack range over 8; e.g. a range of 20 gives a scale of 2.5 on
            // x and y.
            m_SkillRangeCollider.transform.localScale = new Vector3(m_BuildingTemplete.Attr.AttackRangeMax / 8f, m_BuildingTemplete.Attr.AttackRangeMax / 8f, 1f);
            
            if (Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Normal)
            {
                m_SkillRangeCollider.SetActive(false);
            }
            else
            {
                m_SkillRangeCollider.SetActive(true);
                m_SkillRangeCollider.GetComponent<Renderer>().enabled = false;
            }
        }
    }

    public override void OnSelect()
    {
        base.OnSelect();
        {
            if (m_SkillRangeCollider != null)
            {
                m_SkillRangeCollider.SetActive(true);
            }
        }
    }

    override public bool DeSelect()
    {
        bool result = base.DeSelect();
        {
            if (m_SkillRangeCollider != null)
            {
                m_SkillRangeCollider.SetActive(false);
            }
        }

        return result;
    }
}
