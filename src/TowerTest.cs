/*
 * Turns a 16-frame tower sprite toward m_Target one frame at a time and fires once it faces the
 * target. Every 0.5 seconds, AngleBetweenTarget maps the target's direction to a frame and starts
 * UpdateRotate stepping toward it. Reaching that frame, or already facing it, schedules
 * FireProjectile, which also plays a short recoil through chained iTween moves.
 */
using UnityEngine;

public class TowerTest : MonoBehaviour
{
	// Fields ==========================================
	public GameObject	m_Target;
	public GameObject 	m_ProjectilePrefab;

	private int			m_TargetAngle;
	private int			m_CurrentAngle;
	private int			m_OldAngle;
	private int			m_RotateDir;
	private float		m_RotateInterval;
	private GameObject	m_FirePoint;
	private Vector3		m_TowerShockPointA;
	private Vector3		m_TowerShockPointB;
	private Vector3		m_TowerShockPointC;
	public float		m_RotateSpeed = 1.0f;

	// Other methods ===================================
	public void Start()
	{
		m_CurrentAngle = 0;
		gameObject.GetComponent<tk2dSpriteAnimator>().SetFrame(m_CurrentAngle);
		// With the default speed of 1, this is 0.125 seconds per frame step.
		m_RotateInterval = m_RotateSpeed / 8.0f;
		m_FirePoint = transform.Find("FirePoint").gameObject;
		InvokeRepeating("AngleBetweenTarget", 0.5f, 0.5f);	// 시작하면 0.5초 후에 0.5초 간격으로 반복
	}

	private int AngleBetweenTarget()
	{
		CancelInvoke("UpdateRotate");
		// static float Atan2(float y, float x)    : x y에 의해 얻어지는 역 탄젠트(라디안)
		float _Angle = Mathf.Atan2(m_Target.transform.position.y - gameObject.transform.position.y, m_Target.transform.position.x - gameObject.transform.position.x) * 180.0f / 3.1415927f;

		// Frame 0 faces straight up and indices grow clockwise: 90 degrees gives |4 - 4| = 0, 45
		// gives 2, 0 gives 4, -90 gives 8 and 135 gives 20 - 6 = 14; exactly -180 matches no
		// branch and keeps the previous target.
		if(_Angle > 0.0f && _Angle <= 90.0f)
		{
			m_TargetAngle = Mathf.Abs((int)(_Angle / 22.5f) - 4);
		}
		else if(_Angle > -90.0f && _Angle <= 0.0f)
		{
			m_TargetAngle = (int)(Mathf.Abs(_Angle) / 22.5f) + 4;
		}
		else if(_Angle > -180.0f && _Angle <= -90.0f)
		{
			m_TargetAngle = (int)(Mathf.Abs(_Angle) / 22.5f) + 4;
		}
		else if(_Angle > 90.0f && _Angle <= 180.0f)
		{
			m_TargetAngle = 20 - (int)(_Angle / 22.5f);
		}

		// Angles just above 90 give 20 - 4 = 16, which wraps to 0.
		if(m_TargetAngle >= 16)
		{
			m_TargetAngle = 0;
		}

		m_OldAngle = m_CurrentAngle;

		if(m_OldAngle == m_TargetAngle)
		{
			// The IsInvoking check stops repeated 0.5 second ticks from queuing several shots
			// while one is pending.
			if(!IsInvoking("FireProjectile"))
			{
				Invoke("FireProjectile", 0.5f);
			}
			return m_TargetAngle;
		}

		// A gap of more than 8 frames is shorter the other way round: from frame 1 to 15 the
		// difference is 14, so the direction is -1 and the tower steps 1, 0, 15.
		if(Mathf.Abs(m_TargetAngle - m_OldAngle) > 8)
		{
			if(m_TargetAngle - m_OldAngle < 0)
			{
				m_RotateDir = 1;
			}
			else
			{
				m_RotateDir = -1;
			}
		}
		else
		{
			if(m_TargetAngle - m_OldAngle < 0)
			{
				m_RotateDir = -1;
			}
			else
			{
				m_RotateDir = 1;
			}
		}

		InvokeRepeating("UpdateRotate", m_RotateInterval, m_RotateInterval);

		return m_TargetAngle;
	}

	private void UpdateRotate()
	{
		m_CurrentAngle += m_RotateDir;
		
		if(m_CurrentAngle == -1)
		{
			m_CurrentAngle = 15;
		}
		else if (m_CurrentAngle == 16)
		{
			m_CurrentAngle = 0;
		}

		gameObject.GetComponent<tk2dSpriteAnimator>().SetFrame(m_CurrentAngle);

		if(m_CurrentAngle == m_TargetAngle)
		{
			CancelInvoke("UpdateRotate");
			Invoke("FireProjectile", 0.5f);
		}
	}

	private void FireProjectile()
	{
		GameObject _Projectile = Instantiate(m_ProjectilePrefab) as GameObject;
		_Projectile.SetActive(true);
		_Projectile.transform.parent = transform;
		_Projectile.transform.position = m_FirePoint.transform.position;
		_Projectile.GetComponent<ProjectileTest>().Fire(m_Target);

		// A negative distance makes MoveTowards move away from the target, so the recoil goes 5
		// units back, then 7.5 units toward the target, then home, each leg starting from the
		// previous leg's onComplete.
		m_TowerShockPointA = Vector3.MoveTowards(gameObject.transform.position, m_Target.transform.position, -5);	// 반대방향으로 5 이동
		m_TowerShockPointB = Vector3.MoveTowards( gameObject.transform.position, m_Target.transform.position, 7.5f); // 해당방향으로 7.5 이동
		m_TowerShockPointC = gameObject.transform.position;
		iTween.MoveTo(gameObject, iTween.Hash("position", m_TowerShockPointA, "time", 0.05, "easeType", iTween.EaseType.linear,
		                                                "onComplete", "ToShockPointB"));
	}

	private void ToShockPointB()
	{
		iTween.MoveTo(gameObject, iTween.Hash("position", m_TowerShockPointB, "time", 0.1, "easeType", iTween.EaseType.linear,
		                                      "onComplete", "ToShockPointC"));
	}
	
	private void ToShockPointC()
	{
		iTween.MoveTo(gameObject, iTween.Hash("position", m_TowerShockPointC, "time", 0.05, "easeType", iTween.EaseType.linear));
	}
}
