/*
 * Runs a recurring ambient effect for a scene. StartShowEffect records the parent, maps the theme
 * string to an enum, and schedules ShowEffect after a random delay in seconds. ShowEffect loads
 * the theme's prefab from Resources, parents it under m_Parent and destroys it after 140 seconds.
 * For Default and Volcano it also enables one or two random children. It then reschedules itself,
 * so the cycle repeats with a fresh random delay each time. The Combat theme never schedules
 * anything.
 */
using Utility;
using System;
using UnityEngine;

/// <summary>
/// 場景中常駐的飄忽不定特效
/// 切換場景時必須辨識該場景主題來載入不同的額外特殊飄落特效
/// </summary>
public class SceneEffect : MonoBehaviour {
    /// <summary>
    /// Starts as Default, so a theme string that SetTheme does not recognize leaves Default in
    /// place on the first call.
    /// </summary>
    private ENUM_SceneTheme m_Theme = ENUM_SceneTheme.ENUM_SceneTheme_Default;    // 場景主題
    /// <summary>
    /// Set by StartShowEffect; ShowEffect attaches every spawned effect under it, so it must be set
    /// before the first scheduled call.
    /// </summary>
    private GameObject m_Parent;                                                        // 特效的父層
 
	// Use this for initialization
	void Start () {
	}

    /// <summary>
    /// 開始場景特效
    /// </summary>
    public void StartShowEffect(GameObject parent, string theme) {
        m_Parent = parent;

        // 設定場景主題
        SetTheme(theme);

        // 計算開始時間
        int count = 0;
        switch(m_Theme) {
            case ENUM_SceneTheme.ENUM_SceneTheme_Default:
                // Random.Range with int arguments excludes the maximum, so 300+1 gives a delay of
                // 180 to 300 seconds inclusive.
                count = UnityEngine.Random.Range(180, 300+1);
                break;
                
            case ENUM_SceneTheme.ENUM_SceneTheme_Combat:
                // Returns before Invoke, so ShowEffect is never scheduled in combat scenes and no
                // ambient effect appears.
                return;
                
            case ENUM_SceneTheme.ENUM_SceneTheme_Volcano:
            case ENUM_SceneTheme.ENUM_SceneTheme_Crystal:
            case ENUM_SceneTheme.ENUM_SceneTheme_Christmas:
                // Volcano, Crystal and Christmas recur more often, every 60 to 180 seconds.
                count = UnityEngine.Random.Range(60, 180+1);
                break;
            default:
                count = UnityEngine.Random.Range(180, 300+1);
                break;
        }
        
        // 倒數計時
        this.Invoke("ShowEffect", count);
    }

    /// <summary>
    /// 顯示場景子特效
    /// </summary>
    private void ShowEffect() {
        // Stays empty for any theme without a prefab, which skips spawning but still reaches the
        // reschedule below.
        string path = string.Empty;
        switch(m_Theme) {
            case ENUM_SceneTheme.ENUM_SceneTheme_Default:
                path = "Prefabs/Effect/ScreenEffect_leaf";
                break;

            case ENUM_SceneTheme.ENUM_SceneTheme_Volcano:
                path = "Prefabs/Effect/ScreenEffect_VolcanoSmoke";
                break;

            case ENUM_SceneTheme.ENUM_SceneTheme_Crystal:
                path = "Prefabs/Effect/ScreenEffect_snow";
                break;

            case ENUM_SceneTheme.ENUM_SceneTheme_Christmas:
                path = "Prefabs/Effect/ScreenEffect_cloud";
                break;
        }

        // 產生特效
        if(path != string.Empty) {
            GameObject ResObj = Resources.Load(path) as GameObject;
            if(ResObj == null) {
                // A missing prefab is only logged; the reschedule below still runs, so the same
                // error is logged every cycle.
                Debug.LogError("場景特效不存在: " + path);
            } else {
                GameObject ShowObj = Instantiate(ResObj) as GameObject;
                // Parenting keeps the effect under the scene's parent, and the timed Destroy that
                // follows removes it after 140 seconds even if it never ends on its own.
                ShowObj.transform.parent = m_Parent.transform;

                // 避免掉落或長存狀況
                Destroy(ShowObj, 140);
                
                // 隨機開啟飄落物件
                switch(m_Theme) {
                    
                    case ENUM_SceneTheme.ENUM_SceneTheme_Default: // 花轉
                        // The prefab needs children named leaf00 through leaf06, because Find
                        // returns null for a missing name and .gameObject would then throw. All
                        // seven are hidden before the random picks.
                        GameObject[] leaves = new GameObject[7];
                        for(int j = 0; j < 7; j++) {
                            leaves[j] = ShowObj.transform.Find("leaf0" + j.ToString()).gameObject;
                            leaves[j].SetActive(false);
                        }
                        
                        // Range(1, 3) gives one or two picks. Both picks can land on the same
                        // index, in which case only one leaf shows.
                        int numsleaf = UnityEngine.Random.Range(1, 3);  // 1~2個
                        for(int j = 0; j < numsleaf; j++) {
                            int rndleaf = UnityEngine.Random.Range(0, 7);
                            leaves[rndleaf].SetActive(true);
                        }
                        break;                
              
                    case ENUM_SceneTheme.ENUM_SceneTheme_Volcano: // 火山
                        GameObject[] ashs = new GameObject[6];
                        for(int j = 0; j < 6; j++) {
                            // Uses the same scheme with six children, volcano_sencesmoke00 through
                            // volcano_sencesmoke05.
                            ashs[j] = ShowObj.transform.Find("volcano_sencesmoke0" + j.ToString()).gameObject;
                            ashs[j].SetActive(false);
                        }
                        
                        int numsth = UnityEngine.Random.Range(1, 3);  // 1~2個
                        for(int j = 0; j < numsth; j++) {
                            int rndsth = UnityEngine.Random.Range(0, 6);
                            ashs[rndsth].SetActive(true);
                        }
                        break;
                        
                    // Crystal and Christmas prefabs are shown as loaded, with no children toggled.
                    case ENUM_SceneTheme.ENUM_SceneTheme_Crystal:
                        break;
                    
                    case ENUM_SceneTheme.ENUM_SceneTheme_Christmas:
                        break;
                }
            }
        }
        
        // 計算開始時間
        int count = 0;
        // Uses the same delays as StartShowEffect without the Combat case, because a Combat scene
        // is never scheduled to reach this point.
        switch(m_Theme) {
            case ENUM_SceneTheme.ENUM_SceneTheme_Default:
                count = UnityEngine.Random.Range(180, 300+1);
                break;
            case ENUM_SceneTheme.ENUM_SceneTheme_Volcano:
            case ENUM_SceneTheme.ENUM_SceneTheme_Crystal:
            case ENUM_SceneTheme.ENUM_SceneTheme_Christmas:
                count = UnityEngine.Random.Range(60, 180+1);
                break;
            default:
                count = UnityEngine.Random.Range(180, 300+1);
                break;
        }
        
        // 倒數計時
        this.Invoke("ShowEffect", count);
    }

    /// <summary>
    /// 設定場景主題
    /// </summary>
    private void SetTheme(string theme) {
        // Matches exact, case-sensitive names; any other string keeps the current m_Theme.
        switch(theme) {
            case "Default": m_Theme = ENUM_SceneTheme.ENUM_SceneTheme_Default; break;
            case "Combat": m_Theme = ENUM_SceneTheme.ENUM_SceneTheme_Combat;  break;
            case "Volcano": m_Theme = ENUM_SceneTheme.ENUM_SceneTheme_Volcano;  break;
            case "Crystal": m_Theme = ENUM_SceneTheme.ENUM_SceneTheme_Crystal;  break;
            case "Christmas": m_Theme = ENUM_SceneTheme.ENUM_SceneTheme_Christmas;  break;
        }
    }
}
