/*
 * Plays the projectile flight without dealing damage, using values set in the inspector. Fire aims
 * 68 above the target, derives flight time and arc height the same way Projectile does, and runs
 * the root, offset and rotate tweens, with the rotation done by iTween instead of DOTween. When
 * the root's linear move finishes, iTween calls HitTarget, which destroys the object.
 */
using UnityEngine;

public class ProjectileTest : MonoBehaviour
{
    /// <summary>
    /// Flight time is distance / (Speed * 48); with the default 5 a distance of 240 takes 1 s.
    /// </summary>
    public float Speed = 5f;
    public ENUM_PROJECTILE_PATH Path = ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_STRAIGHT;
    public GameObject ProjectileObj;
    public GameObject ObjectForOffset;
    public GameObject ObjectForRotate;  // suppose refer to sun
    public bool IsNeedRotate;

    GameObject m_Target = null;
    private float m_FlyTime = 1f;
    private float m_FlyHeight = 0f;

    public void Fire(GameObject target)
    {
        m_Target = target;
        Vector3 attackVector = m_Target.transform.position;
        attackVector.y = attackVector.y + 68f;

        float distance = Vector3.Distance(attackVector, transform.position);
        m_FlyTime = distance / (Speed * 48f);

        switch (Path)
        {
            case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_STRAIGHT:
                m_FlyHeight = 0f;
                break;
            case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_PARABOLA_LOW:
                m_FlyHeight = 50f;
                break;
            case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_PARABOLA_MEDIUM:
                m_FlyHeight = 100f;
                break;
            case ENUM_PROJECTILE_PATH.ENUM_PROJECTILE_PATH_PARABOLA_HIGH:
                m_FlyHeight = 200f;
                break;
            default:
                m_FlyHeight = 100;
                break;
        }
        
        m_FlyHeight = distance / 600f * m_FlyHeight;  // 跟隨攻擊目標距離調整拋物線高度

        // The rotation runs even on a straight path, where initial and final angles only differ by
        // the tenth-of-distance lift.
        if (IsNeedRotate)
        {
            Vector3 vectorForOffset = Vector3.Lerp(attackVector, transform.position, 0.5f);
            vectorForOffset.y += m_FlyHeight;
            float xDistance = Mathf.Abs(attackVector.x - transform.position.x);
            float yDistance = xDistance * 0.1f;
            float initialRotate = Mathf.Atan2(vectorForOffset.y - gameObject.transform.position.y, vectorForOffset.x - gameObject.transform.position.x) * 180 / Mathf.PI;
            float finalRotate = Mathf.Atan2(attackVector.y - (vectorForOffset.y + yDistance), attackVector.x - vectorForOffset.x) * 180 / Mathf.PI;  // 理想角度為追蹤,但因子彈形狀關係會重疊
            ObjectForRotate.transform.localEulerAngles = new Vector3(ObjectForRotate.transform.localEulerAngles.x, ObjectForRotate.transform.localEulerAngles.y, initialRotate);
            iTween.RotateTo(ObjectForRotate, iTween.Hash("z", finalRotate, "time", m_FlyTime, "easeType", iTween.EaseType.easeInSine));
        }

        // Unlike Projectile, these arc tweens run even when m_FlyHeight is zero, moving the child
        // by zero.
        iTween.MoveBy(ObjectForOffset, iTween.Hash("y", m_FlyHeight, "time", m_FlyTime * 0.6f, "easeType", iTween.EaseType.easeOutQuad));
        iTween.MoveBy(ObjectForOffset, iTween.Hash("y", -m_FlyHeight, "time", m_FlyTime * 0.4f, "delay", m_FlyTime * 0.6f, "easeType", iTween.EaseType.easeInCubic));
        // onComplete fires when the linear move ends, so the object is destroyed on arrival.
        iTween.MoveTo(gameObject, iTween.Hash("position", attackVector, "time", m_FlyTime, "easeType", iTween.EaseType.linear, "onComplete", "HitTarget"));
    }
    
    void HitTarget()
    {
        CleanUp();
    }

    void CleanUp()
    {
        Destroy(gameObject);
    }
}
