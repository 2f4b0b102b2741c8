/*
 * Plays the same drag-cast fire-stone strike using effects wired in the inspector: progressEffect,
 * flameEffect and kernelEffect are reactivated and reused on each cast instead of being loaded,
 * and each impact clones hitEffectRefObj. The press point A is the impact point, and the release
 * sets B 300 units from A in the drag direction. The effect falls onto A, rolls on to B and is
 * deactivated on arrival, and Update jitters the camera from launch until impact.
 */
using UnityEngine;

public class GodPower1Test : MonoBehaviour
{
	// Fields ==========================================
	public GameObject progressEffect;
	public GameObject flameEffect;
	public GameObject kernelEffect;
	public GameObject hitEffectRefObj;
	private float m_ShakeDecay = 0.005f;
	/// <summary>
	/// Starting at 4, the value Update tests against, means no jitter until CastGodPower sets it to
	/// 0; each frame after that adds m_ShakeDecay.
	/// </summary>
	private float m_ShakeIntensity = 4.0f;
	private Vector3 m_TargetPosA;
	private Vector3 m_TargetPosB;
	private Vector3 m_CameraOriginPosition;

	// Unity Methods ===================================
	void Start()
	{
	
	}

	void Update()
	{
		if( Input.GetMouseButtonDown( 0 ) )
		{ 
			m_TargetPosA = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			m_TargetPosA.z = ((m_TargetPosA.y - 10000.0f) * 0.00001f) - 0.1f;
		} 
		
		if( Input.GetMouseButtonUp( 0 ) )
		{
			m_TargetPosB = Camera.main.ScreenToWorldPoint( Input.mousePosition );
			m_TargetPosB.z = ((m_TargetPosB.y - 10000.0f) * 0.00001f) - 0.1f;
			Vector3 _Vectormath = m_TargetPosB - m_TargetPosA;
			_Vectormath.Normalize();
			m_TargetPosB = m_TargetPosA + (_Vectormath * 300.0f);
			CastGodPower();
		}
		
		if( m_ShakeIntensity < 4.0f )
		{
			Camera.main.gameObject.transform.position = m_CameraOriginPosition + Random.insideUnitSphere * m_ShakeIntensity;
			m_ShakeIntensity += m_ShakeDecay;
		}
	}

	private void CastGodPower()
	{
		progressEffect.SetActive(true);
		// The flame is switched back on here because OnGodPowerHit hides it during the previous
		// cast.
		flameEffect.SetActive(true);
		float _Angle = Mit2DUtility.AngleBetweenPoints(m_TargetPosA, m_TargetPosB);
		
		if(Mathf.Abs(_Angle) <= 90.0f)	// 능력발동 지점이 오른쪽인 경우.
		{
			progressEffect.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 45.0f);
			progressEffect.transform.position = new Vector3(m_TargetPosA.x - 900.0f, m_TargetPosA.y + 1000.0f, m_TargetPosA.z);
		}
		else	// 능력발동 지점이 왼쪽인 경우.
		{
			progressEffect.transform.localEulerAngles = new Vector3(0.0f, 0.0f, -45.0f);
			progressEffect.transform.position = new Vector3(m_TargetPosA.x + 900.0f, m_TargetPosA.y + 1000.0f, m_TargetPosA.z);
		}
		
		iTween.MoveTo(progressEffect, iTween.Hash("position", m_TargetPosA, "speed", 1500, "easetype", iTween.EaseType.easeInCubic, 
		                                          "oncomplete", "OnGodPowerHit", "oncompletetarget", this.gameObject));
		m_CameraOriginPosition = Camera.main.gameObject.transform.position;
		m_ShakeIntensity = 0.0f;
	}
	
	private void OnGodPowerHit()	// 부딪혔을때
	{
		Camera.main.gameObject.transform.position = m_CameraOriginPosition;
		m_ShakeIntensity = 4.0f;
		flameEffect.SetActive(false);
		progressEffect.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		kernelEffect.GetComponent<tk2dSprite>().SetSprite("FIREBALL_TEST05");
		GameObject _HitEffect = Instantiate(hitEffectRefObj) as GameObject;
		// Instantiate copies the active state of hitEffectRefObj, so the clone is activated
		// explicitly and shows even when the template is inactive.
		_HitEffect.SetActive(true);
		_HitEffect.transform.position = new Vector3(m_TargetPosA.x, m_TargetPosA.y - 10f, m_TargetPosA.z - 0.1f);
		iTween.MoveTo(progressEffect, iTween.Hash("position", m_TargetPosB, "speed", 200, "easetype", iTween.EaseType.easeInOutQuint,
		                                            "oncomplete", "OnGodPowerEnd", "oncompletetarget", this.gameObject));
		iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("amount", new Vector3(15.0f, 15.0f, 15.0f), 
		                                                         "time", 1.2f));
	}
	
	private void OnGodPowerEnd()
	{
		// The effect is only deactivated, not destroyed, so the next CastGodPower can reuse it.
		progressEffect.SetActive(false);
	}
}
