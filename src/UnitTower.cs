/*
 * Tower building whose sprite frames act as 16 facing angles, turned at random while idle.
 * Rotation only runs when the template's MoveSpeed is exactly 1 and the game is not in combat
 * mode. StartRotate picks a target and direction. UpdateRotate then steps one frame per interval
 * until it reaches the target, and schedules the next StartRotate in 5 to 10 seconds. Upgrading
 * stops this, and completing or cancelling work resumes it.
 */
using UnityEngine;

public class UnitTower : Building
{
    tk2dSpriteAnimator m_SpriteAnimator;
    int m_TargetAngle;
    int m_CurrentAngle;
    int m_RotateDir;
    public float m_RotateSpeed = 1f;
    float m_RotateInterval;

    public override void Init(int guid, Tile tile, bool isNew)
    {
        base.Init(guid, tile, isNew);
        if (m_BuildingTemplete.Attr.MoveSpeed == 1f)
        {
            m_SpriteAnimator = GetComponent<tk2dSpriteAnimator>();
            m_SpriteAnimator.Stop();
        }
        if( Project2App.instance.mapManager.GameMode == ENUM_GameMode.ENUM_GameMode_Combat )
        {
            return;
        }

        if (m_BuildingTemplete.Attr.MoveSpeed == 1f)
        {
            ResetAndStopRotate();
            // With the default m_RotateSpeed of 1, each frame step takes 0.125 seconds.
            m_RotateInterval = m_RotateSpeed / 8f;
            Invoke("StartRotate", UnityEngine.Random.Range(5f, 10f));
            // A tower still being built or upgraded is reset again, which also cancels the
            // StartRotate just scheduled.
            if (m_State == ENUM_BuildingState.ENUM_BuildingState_Init || m_State == ENUM_BuildingState.ENUM_BuildingState_Upgrade)
            {
                ResetAndStopRotate();
            }
        }
    }
	
    void StartRotate()
    {
        S_Skill_Tmp skillDB =  GameDataDB.SkillDB.GetData(m_BuildingTemplete.SkillID_N);
        int amount = 0;
        // Cross-type missiles turn 4 frames; others turn 2 or 3, since Random.Range excludes its
        // integer upper bound.
        if (skillDB.Missile_Type == ENUM_MissileType.ENUM_MissileType_Cross)
        {
            amount = 4;
        }
        else
        {
            amount = Random.Range(2, 4);
        }
        int dir = Random.Range(0, 2);
        if (dir == 0)
        {
            m_RotateDir = -1;
            // Targets wrap modulo 16; e.g. from current 1, turning left by 3 gives -2, stored as
            // 14, and UpdateRotate then shows 0, 15, 14 and stops.
            m_TargetAngle = m_CurrentAngle - amount;
            if (m_TargetAngle < 0)
            {
                m_TargetAngle = 16 + m_TargetAngle;
            }
        }
        else
        {
            m_RotateDir = 1;
            m_TargetAngle = m_CurrentAngle + amount;
            if (m_TargetAngle >= 16)
            {
                m_TargetAngle = m_TargetAngle - 16;
            }
        }
        InvokeRepeating("UpdateRotate", m_RotateInterval, m_RotateInterval);
    }

    void UpdateRotate()
    {
        m_CurrentAngle += m_RotateDir;
        // Keeps the angle within 0 to 15 when a step crosses the wrap point.
        if (m_CurrentAngle == -1)
        {
            m_CurrentAngle = 15;
        }
        else if (m_CurrentAngle == 16)
        {
            m_CurrentAngle = 0;
        }
        m_SpriteAnimator.SetFrame(m_CurrentAngle);
        if (m_CurrentAngle == m_TargetAngle)
        {
            CancelInvoke("UpdateRotate");
            Invoke("StartRotate", UnityEngine.Random.Range(5f, 10f));
        }
    }

    void ResetAndStopRotate()
    {
        // Resets to frame 4 and cancels both timers, leaving the tower still until ContinueRotate
        // or a new Invoke.
        m_CurrentAngle = 4;
        m_SpriteAnimator.SetFrame(m_CurrentAngle);
        CancelInvoke("StartRotate");
        CancelInvoke("UpdateRotate");
    }

    public void ContinueRotate()
    {
        m_SpriteAnimator.Stop();
        Invoke("StartRotate", UnityEngine.Random.Range(5f, 10f));
    }

    public override void Upgrade()
    {
        base.Upgrade();
        if (m_BuildingTemplete.Attr.MoveSpeed == 1f)
        {
            ResetAndStopRotate();
        }
    }

    public override void UpgradeComplete()
    {
        base.UpgradeComplete();
        if (m_BuildingTemplete.Attr.MoveSpeed == 1f)
        {
            ContinueRotate();
        }
    }

    public override void BuildingComplete()
    {
        base.BuildingComplete();
        if (m_BuildingTemplete.Attr.MoveSpeed == 1f)
        {
            ContinueRotate();
        }
    }

    public override void UpgradeCancel()
    {
        base.UpgradeCancel();
        if (m_BuildingTemplete.Attr.MoveSpeed == 1f)
        {
            ContinueRotate();
        }
    }
}
