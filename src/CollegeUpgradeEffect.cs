/*
 * Plays a timed highlight effect on a button graphic. StartShowEffect sets the starting values,
 * and Update then moves the scale from m_beginScale to m_EndScale, fades the main sprite's colour
 * from 255 toward 105/95/85 and fades the light's alpha, all linearly over m_EffectTime seconds.
 * When the time runs out, everything snaps to its end state, the light is hidden, the locked
 * sprite is shown and the state returns to Idle.
 */
using UnityEngine;

public class EffectColor
{
    /// <summary>
    /// Current channel values are kept as floats between frames so small per-frame steps are not
    /// lost to rounding; StartShowEffect resets them to 255.
    /// </summary>
    public float nowR = 225;
    public float nowG = 225;
    public float nowB = 225;
}

public class CollegeUpgradeEffect:MonoBehaviour
{
    public EffectState m_NowState;
    float m_NowTime;
    public tk2dSprite m_MainSprite;
    public tk2dSprite m_LockedSprite;
    public tk2dSprite m_BookLight;
    public EffectColor m_MainSpriteEffectColor = new EffectColor();
    float m_LightNowA = 225;

    public float m_EffectTime = 1.0f;
    public Vector3 m_beginScale = new Vector3(1.2f, 1.2f, 1.2f);
    public Vector3 m_EndScale = new Vector3(1f, 1f, 1f);

    void Awake()
    {
        // Child lookups by path overwrite any inspector assignment of these public fields, so the
        // prefab must keep this hierarchy.
        m_MainSprite = transform.FindChild("ButtonGraphic/AnimContent/MainSprite").GetComponent<tk2dSprite>();
        m_LockedSprite = transform.FindChild("ButtonGraphic/AnimContent/LockedSprite").GetComponent<tk2dSprite>();
        m_BookLight = transform.FindChild("ButtonGraphic/AnimContent/BookLight").GetComponent<tk2dSprite>();
    }

    void Update()
    {
        if (m_NowState==EffectState.Show)
        {
            UpgradeEffectShow();
        }   
    }

    //開始播放
    public void StartShowEffect()
    {
        m_NowTime = 0;
        m_NowState = EffectState.Show;
        m_BookLight.gameObject.SetActive(true);
        transform.localScale = m_beginScale;
        m_MainSpriteEffectColor.nowR = 255;
        m_MainSpriteEffectColor.nowG = 255;
        m_MainSpriteEffectColor.nowB = 255;
        m_LightNowA = 225.0f;
        m_LockedSprite.gameObject.SetActive(false);
    }

    //播放中
    void UpgradeEffectShow()
    {
        m_NowTime += Time.deltaTime;
        if (m_NowTime>=m_EffectTime)
        {
            m_NowState = EffectState.Idle;
            transform.localScale =m_EndScale;
            m_LockedSprite.gameObject.SetActive(true);
            m_BookLight.gameObject.SetActive(false);
            m_MainSprite.color = Mit2DUtility.ConvertRGBToColor(105, 95, 85);
            return;
        }    
        // Each frame adds total change divided by duration, times frame time: going from 1.2 to
        // 1.0 over 1 second shrinks the scale by 0.2 per second, about 0.0033 per frame at 60 fps.
        Vector3 vTemp=(m_EndScale-(m_beginScale))/m_EffectTime*Time.deltaTime; //1.2 - 1.0 / 時間(m_time) *每一禎時間(variableHP/m_time)
        transform.localScale=transform.localScale+vTemp;

        //更改圖片（條件改高亮不改低亮）
        m_MainSpriteEffectColor.nowR = CalculateColor(m_MainSpriteEffectColor.nowR, 105, 255);
        m_MainSpriteEffectColor.nowG = CalculateColor(m_MainSpriteEffectColor.nowG, 95, 255);
        m_MainSpriteEffectColor.nowB = CalculateColor(m_MainSpriteEffectColor.nowB, 85, 255);
        m_MainSprite.color = Mit2DUtility.ConvertRGBToColor((int)m_MainSpriteEffectColor.nowR, (int)m_MainSpriteEffectColor.nowG, (int)m_MainSpriteEffectColor.nowB);
        
        //光圈（條件改225->0）
        m_LightNowA = CalculateColor(m_LightNowA, 0, 255);
        m_BookLight.color  = Mit2DUtility.ConvertRGBToColor(225, 225, 225, (int)m_LightNowA);
    }

    float CalculateColor(float now,float end,float begin)
    {
        // The rate depends only on end and begin, and now only serves as the base. With
        // m_EffectTime at 1, red moves from 255 toward 105 at 150 per second, or 3 per frame at a
        // 0.02 s delta.
        float AnotherColorTemp = (end - begin) / m_EffectTime * Time.deltaTime; //已現在顏色為基底所以改至end-begin +/- now = 補值

        now = now + AnotherColorTemp;
        return now;
    }
}
