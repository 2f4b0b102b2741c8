/*
 * Runs a trap that, when a troop steps between tiles of two different units, applies the trap's
 * skill through troops.Polymorph, then cools down for TriggerInterval milliseconds before
 * re-arming. Active arms it. The end of the Trigger clip calls Idle, which schedules Active, and
 * Pause and DePause keep the remaining cooldown through m_IdleTime and m_PauseTime. Live triggers
 * record a replay key naming the troop, and Trigger(int) plays one back by GUID.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIPolymorphTrap : AITrap
{
    public void Init(int guid)
    {
        base.Init(guid);
        m_Animator.AnimationCompleted += AnimationCompletedHandler;

        m_State = ENUM_TrapState.ENUM_Trap_None;
    }


    public void Active()
    {
        // Init leaves the state None, so the first arming shows the idle clip; later ones play
        // Transfer first.
        if (m_State == ENUM_TrapState.ENUM_Trap_None)
        {
            m_Animator.Play("Idle");
        }
        else
        {
            m_Animator.Play("Transfer");
        }

        // -1 tells DePause that no cooldown is running.
        m_IdleTime = -1.0f;
        m_State = ENUM_TrapState.ENUM_Trap_Active;
    }


    public void Idle()
    {
        m_IdleTime = Time.time;
        m_Animator.Play("Disable");
        m_State = ENUM_TrapState.ENUM_Trap_Idle;
        // TriggerInterval is in milliseconds; Invoke takes seconds.
        Invoke("Active", m_Templete.TriggerInterval / 1000.0f);
    }


    public void Stop()
    {
        CancelInvoke();
    }


    public void Pause(float duration)
    {
        m_Trap.CombatPause(duration);
        m_PauseTime = Time.time;
        CancelInvoke();
        m_Animator.Pause();
        Invoke("DePause", duration);
        m_State = ENUM_TrapState.ENUM_Trap_Pause;
    }


    public void DePause()
    {
        // Example: interval 4000, idle from t=5 and paused at t=6 leave 3 seconds before Active.
        if (m_IdleTime != -1.0f)
        {
            float howLong = m_Templete.TriggerInterval / 1000.0f;
            float leftHowLong = howLong - (m_PauseTime - m_IdleTime);
            Invoke("Active", leftHowLong);
        }
        else
        {
            m_State = ENUM_TrapState.ENUM_Trap_Active;
        }

        m_Animator.Resume();
    }


    public void Trigger(AIOffenseTroops troops, int pathNodeIndex)
    {
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            // Path checks run only in live mode; in replay the named troop is polymorphed
            // directly.
            if (troops.PathNodeIndex < 2)
            {
                return;
            }

            S_PathNode lastNode = troops.PathNodes[pathNodeIndex - 1];
            S_PathNode nowNode = troops.PathNodes[pathNodeIndex];
            if (lastNode.x == -1 || lastNode.y == -1 || nowNode.x == -1 || nowNode.y == -1)
            {
                return;
            }

            int lastTileIndex = Project2App.instance.combatManager.GetTileIndex(lastNode.x, lastNode.y);
            Tile lastTile = Project2App.instance.mapManager.GetTile((uint)lastTileIndex);
            int nowTileIndex = Project2App.instance.combatManager.GetTileIndex(nowNode.x, nowNode.y);
            Tile nowTile = Project2App.instance.mapManager.GetTile((uint)nowTileIndex);
            // Tiles reporting the same unit GUID mean the step stays within one unit, so nothing
            // fires.
            if (lastTile.GetUnitGUID() == nowTile.GetUnitGUID())
            {
                return;
            }
        }
        
        m_Animator.Play("Trigger");
        troops.Polymorph(m_Skill);

        m_State = ENUM_TrapState.ENUM_Trap_Trigger;

        if (m_Skill.Effect_Sound != null)
        {
            SoundEffect.PlayOneShot(m_Skill.Effect_Sound);
        }

        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            m_ReplayKeyData = new ReplayKeyData();
            m_ReplayKeyData.time = Time.time - Project2App.instance.combatManager.GetCombatData().combatStartTime;
            m_ReplayKeyData.type = ENUM_ReplayKeyType.ENUM_ReplayKeyType_TriggerTrap;
            m_ReplayKeyData.guid = m_GUID;
            m_ReplayKeyData.targets = new List<int>();
            // Only the troop GUID is recorded, matching Trigger(int).
            m_ReplayKeyData.targets.Add(troops.m_GUID);
            Project2App.instance.combatManager.AddReplayKeyData(m_ReplayKeyData);
        }
    }


    public void Trigger(int troppsGUID)
    {
        AIOffenseTroops troops = Project2App.instance.combatManager.FindOffenseTroopsAI(troppsGUID);
        if (troops == null)
        {
            return;
        }

        // With replay mode on, the path checks are skipped and -1 is never used as an index.
        Trigger(troops, -1);
    }


    void AnimationCompletedHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        switch (clip.name)
        {
            case "Transfer":
                m_Animator.Play("Idle");
                break;

            // The cooldown starts once the trigger clip ends.
            case "Trigger":
                Idle();
                break;

            default:
                break;
        }
    }
}
