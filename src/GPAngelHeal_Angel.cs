/*
 * Drives one angel visual: it descends from its spawn point along a jittered path to hover above
 * its target, then stays for LiveTime. The caller sets Target, YOffset and LiveTime before
 * BeginEnterMove. iTween moves the angel and calls EnterMoveEnd by name when the path finishes;
 * that starts a short follow move, turns off the trail after 0.2 seconds and schedules EndHeal.
 * Any step that finds the target gone destroys the angel.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;

/// <summary>
/// 神力: 天使治療 - 天使物件
/// </summary>
public class GPAngelHeal_Angel : MonoBehaviour {
    private const int   m_PointCount = 8;
    private const float m_PathLength = 800F;
    private const float m_MaxPointDeviation = 100F;
    private const float m_MinPointDeviation = 50F;

    private Vector3[] m_Path;
    private Vector3 m_RootPosition;

    private GameObject m_Target;
    public GameObject Target {
        get { return m_Target; }
        set { m_Target = value; }
    }

    /// <summary>
    /// Used as the lifetime when the caller never sets LiveTime.
    /// </summary>
    private float m_LiveTime = 3F;
    public float LiveTime {
        get { return m_LiveTime; }
        set { m_LiveTime = value; }
    }

    private float m_YOffset;
    public float YOffset {
        get { return m_YOffset; }
        set { m_YOffset = value; }
    }

    void Start () {

    }

    public void BeginEnterMove() {
        GenerateRandomPath();

        iTween.MoveTo(gameObject, iTween.Hash( "path", m_Path,
                                               "time", 1F,
                                               "easetype", iTween.EaseType.easeInOutCubic,
                                               "oncomplete", "EnterMoveEnd" ));
    }

    private void GenerateRandomPath() {
        if(m_Target == null) {
            EndHeal();
            return;
        }

        m_RootPosition = transform.position;

        // Ten points: the start, eight jittered midpoints and the hover point above the target.
        m_Path = new Vector3[m_PointCount + 2];

        float maxPointDeviationStep = m_MaxPointDeviation - m_MinPointDeviation;
        // With 800 and 10 slots the step is 80, so the midpoints drop 80 to 640 units below the
        // start before the final jump to the target.
        float pointStep = m_PathLength / (m_PointCount + 2);

        m_Path[0] = m_RootPosition;
        m_Path[m_PointCount + 1] = m_Target.transform.position;
        m_Path[m_PointCount + 1].y += m_YOffset;

        for(int i = 1; i <= m_PointCount; i++) {
            // 計算偏移量
            float pointDeviation = m_MinPointDeviation + maxPointDeviationStep * ((m_PointCount + 1 - i) / (float)m_PointCount);
            float x = m_RootPosition.x + UnityEngine.Random.Range(-pointDeviation, pointDeviation);
            float y = m_RootPosition.y - pointStep * i;
            m_Path[i] = new Vector3(x, y, m_RootPosition.z);
        }
    }

    private void EnterMoveEnd() {
        if(m_Target == null) {
            EndHeal();
            return;
        }

        Vector3 position = m_Target.transform.position;
        position.y += m_YOffset;
        iTween.MoveTo(gameObject, iTween.Hash(  "position", position,
                                                "time", 0.5,
                                                "easetype", iTween.EaseType.easeOutCubic ));

        // 提前關閉軌跡
        Invoke("CloseTrailEffect", 0.2f);
        // After the final move, the angel lingers for LiveTime seconds and then destroys itself.
        Invoke("EndHeal", m_LiveTime);
    }

    private void UpdatePosition() {
        if(m_Target == null) {
            EndHeal();
            return;
        }

        // Same half-second eased move toward the point YOffset above the target as the follow in
        // EnterMoveEnd.
        Vector3 position = m_Target.transform.position;
        position.y += m_YOffset;
        iTween.MoveTo(gameObject, iTween.Hash(  "position", position,
                                                "time", 0.5,
                                                "easetype", iTween.EaseType.easeOutCubic ));
    }

    private void CloseTrailEffect() {
        // Expects a TrailRenderer on the same object.
        gameObject.GetComponent<TrailRenderer>().enabled = false;
    }

    public void EndHeal() {
        Destroy(gameObject);
    }
}
