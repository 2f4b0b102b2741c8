/*
 * Runs a trap that, after a troop steps between tiles of two different units, sends a copy of that
 * troop sliding along its heading to the last road tile, then cools down before re-arming. Active
 * arms it. Trigger clones the troop, and the end of the Trigger clip calls Idle, which schedules
 * Active after TriggerInterval milliseconds. Pause and DePause keep the remaining cooldown through
 * m_IdleTime and m_PauseTime. Live triggers are recorded as replay keys, which Trigger(int, int)
 * plays back using the stored end tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIBananaTrap : AITrap
{
    private int m_EndTile;

    public void Init(int guid)
    {
        base.Init(guid);
        m_Animator.AnimationCompleted += AnimationCompletedHandler;

        m_State = ENUM_TrapState.ENUM_Trap_None;
    }


    public void Active()
    {
        // Init leaves the state None, so the first arming shows the idle clip directly; later ones
        // play Transfer, which AnimationCompletedHandler follows with Idle.
        if (m_State == ENUM_TrapState.ENUM_Trap_None)
        {
            m_Animator.Play("Idle");
        }
        else
        {
            m_Animator.Play("Transfer");
        }

        // -1 marks the trap as not cooling down, which DePause checks to decide whether a cooldown
        // has to be rescheduled.
        m_IdleTime = -1.0f;
        m_State = ENUM_TrapState.ENUM_Trap_Active;
    }


    public void Idle()
    {
        m_IdleTime = Time.time;
        m_Animator.Play("Disable");
        m_State = ENUM_TrapState.ENUM_Trap_Idle;
        // TriggerInterval is in milliseconds and Invoke takes seconds, so 3000 re-arms the trap 3
        // seconds later.
        Invoke("Active", m_Templete.TriggerInterval/1000.0f);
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
        // Example: interval 5000, Idle at t=10 and Pause at t=12 give 5 - (12 - 10) = 3 seconds
        // before Active; until then the state stays Pause.
        if (m_IdleTime != -1.0f)
        {
            float howLong = m_Templete.TriggerInterval/1000.0f;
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
        int endTile = -1;
        GameObject tile = null;
        if (!Project2App.instance.combatManager.IsReplayMode)
        {
            // Live mode needs a previous path node, so nothing happens while the troop's own path
            // index is below 2.
            if (troops.PathNodeIndex < 2)
            {
                return;
            }

            S_PathNode lastNode = troops.PathNodes[pathNodeIndex - 1];
            S_PathNode nowNode = troops.PathNodes[pathNodeIndex];
            // Steps where either node carries a -1 coordinate are skipped.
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

            endTile = DetermineSlideEndTile(lastNode, nowNode);
            tile = Project2App.instance.combatManager.GetCombatTile(endTile);
        }
        else
        {
            tile = Project2App.instance.combatManager.GetCombatTile(m_EndTile);
        }

        // Without a combat tile to slide to, the trap neither fires nor records a key.
        if (tile == null)
        {
            return;
        }

        // The copy's AIOffenseTroops is swapped for AIBananaTroops, which gets the target tile,
        // the original troop and this trap.
        GameObject go = Instantiate(troops.gameObject) as GameObject;
        Destroy(go.GetComponent<AIOffenseTroops>());
        go.AddComponent<AIBananaTroops>();
        go.GetComponent<AIBananaTroops>().Init(tile, troops, this);

        m_Animator.Play("Trigger");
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
            m_ReplayKeyData.targets.Add(troops.m_GUID);
            // Targets are the troop GUID then the end tile, the same order Trigger(int, int)
            // takes.
            m_ReplayKeyData.targets.Add(endTile);
            Project2App.instance.combatManager.AddReplayKeyData(m_ReplayKeyData);
        }
    }


    public void Trigger(int troppsGUID, int endTile)
    {
        AIOffenseTroops troops = Project2App.instance.combatManager.FindOffenseTroopsAI(troppsGUID);
        if (troops == null)
        {
            return;
        }

        // The replay branch of Trigger reads m_EndTile instead of the path, so -1 is never used as
        // an index.
        m_EndTile = endTile;
        Trigger(troops, -1);
    }

    void AnimationCompletedHandler(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        switch (clip.name)
        {
            case "Transfer":
                m_Animator.Play("Idle");
                break;


            case "Trigger":
                Idle();
                break;

            default:
                break;
        }
    }


    /// <summary>
    /// Returns the combat tile index where a slide from nowNode stops, or -1. The step from
    /// lastNode to nowNode gives one of four diagonal directions, each mapped to a unit step on x
    /// or y. The walk then advances until the next tile isn't road. Example: SE from (10,20), with
    /// road at (10,21) and (10,22) but not at (10,23), returns the index of (10,22); if the first
    /// step isn't road, it returns nowNode itself.
    /// </summary>
    public int DetermineSlideEndTile(S_PathNode lastNode, S_PathNode nowNode)
    {
        int endTile = -1;
        int lastTileIndex = Project2App.instance.combatManager.GetTileIndex(lastNode.x, lastNode.y);
        Tile lastTile = Project2App.instance.mapManager.GetTile((uint)lastTileIndex);
        int nowTileIndex = Project2App.instance.combatManager.GetTileIndex(nowNode.x, nowNode.y);
        Tile nowTile = Project2App.instance.mapManager.GetTile((uint)nowTileIndex);

        Vector2 directVec = Vector2.zero;
        directVec.x = (int)(nowTile.GetX() - lastTile.GetX());
        directVec.y = (int)(nowTile.GetY() - lastTile.GetY());
        eDirection direct = Project2App.instance.mapManager.Vector2toDirection(directVec);

        int applyX = 0;
        int applyY = 0;
        switch (direct)
        {
            case eDirection.DIR_NW:
                applyX = 0;
                applyY = -1;
                break;

            case eDirection.DIR_NE:
                applyX = -1;
                applyY = 0;
                break;

            case eDirection.DIR_SE:
                applyX = 0;
                applyY = 1;
                break;

            case eDirection.DIR_SW:
                applyX = 1;
                applyY = 0;
                break;

            default:
                return endTile;
        }

        S_PathNode tryNode = nowNode;
        while (true)
        {
            // Once the walk has left the 0..127 range on either axis, the loop ends and -1 is
            // returned.
            if (tryNode.x < 0 || tryNode.x >= 128
            || tryNode.y < 0 || tryNode.y >= 128)
            {
                break;
            }

            tryNode.x += applyX;
            tryNode.y += applyY;

            int tryTileIndex = Project2App.instance.combatManager.GetTileIndex(tryNode.x, tryNode.y);
            Tile tryTile = Project2App.instance.mapManager.GetTile((uint)tryTileIndex);
            
            if (tryTile.GetTileType() != ENUM_UnitType.ENUM_UnitType_Road)
            {
                tryNode.x -= applyX;
                tryNode.y -= applyY;
                return Project2App.instance.combatManager.GetCombatTileIndex(tryNode.x, tryNode.y);
            }
        }

        return endTile;
    }
}
