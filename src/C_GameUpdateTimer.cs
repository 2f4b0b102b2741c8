/*
 * Counts elapsed time against a period set by InitTimer. UpdateTimer returns true each time the
 * period is reached.
 */
using UnityEngine;

public class C_GameUpdateTimer{
    private int m_MaxTime;
    private int m_NowTime;

    public C_GameUpdateTimer()
    {

    }

    public void InitTimer(int maxTime)
    {
        m_MaxTime = maxTime;
        m_NowTime = 0;
    }

    /// <summary>
    /// 成功停下時，傳回true，需要重置
    /// </summary>
    public bool UpdateTimer(int deltaTime)
    {
         m_NowTime += deltaTime;

        if (m_NowTime < m_MaxTime)
            return false;

        // Subtracts rather than zeroing to keep the overshoot. With max 100, now 90 and delta 30
        // the total is 120, so it returns true and keeps 20.
        m_NowTime -= m_MaxTime;
        return true;
    }

    public int GetNowTimer()
    {
        return m_NowTime;
    }

}
