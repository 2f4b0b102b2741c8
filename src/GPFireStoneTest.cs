/*
 * Plays a fire-stone strike from a mouse drag: the press point A becomes the impact point, and the
 * release fixes a point B in the drag direction. CastGodPower spawns the effect prefab above and
 * to one side of A and tweens it down onto A. Its completion calls OnGodPowerHit, which switches
 * to the impact look, spawns a hit effect and tweens the effect on to B. It is destroyed 0.5
 * seconds after it arrives. From launch until impact, Update jitters the camera around the
 * position saved at launch.
 */
using UnityEngine;

public class GPFireStoneTest : MonoBehaviour
{
	private	bool			m_DoingDamage;
	private Vector3			m_TargetPosA;
	private Vector3			m_TargetPosB;
	private GameObject 		m_ProgressEffect;
	private GameObject 		m_FlameEffect;
	private GameObject 		m_KernelEffect;
	private GameObject 		m_HitEffect;
	/// <summary>
	/// Added to m_ShakeIntensity each frame while it is below m_ShakeMaxIntensity, so the jitter
	/// radius grows from 0 toward 4 over 800 frames unless OnGodPowerHit ends it first.
	/// </summary>
	private float 			m_ShakeDecay 		= 0.005f;
	private float 			m_ShakeIntensity 	= 0.0f;
	private float 			m_ShakeMaxIntensity = 4.0f;
	private Vector3 		m_CameraOriginPosition;
	private const float 	m_KernelRadius		= 40.0f;
	private const float 	m_KernelOffset		= 300.0f;
	private const int		m_SkillGUID			= 9000400;

	void Start()
	{
		// Starting at the maximum keeps Update from moving the camera until CastGodPower resets
		// the intensity to 0.
		m_ShakeIntensity = m_ShakeMaxIntensity;
	}

	void Update()
	{
		if( Input.GetMouseButtonDown( 0 ) ) { 
			m_TargetPosA = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// For example, a press at y = 0 gives z = (0 - 10000) * 0.00001 - 0.2 = -0.3.
			m_TargetPosA.z = ((m_TargetPosA.y - 10000.0f) * 0.00001f) - 0.2f;	// y오더에 따른 z값.
		} 
		
		if( Input.GetMouseButtonUp( 0 ) ) {
			m_TargetPosB = Camera.main.ScreenToWorldPoint( Input.mousePosition );
			m_TargetPosB.z = ((m_TargetPosB.y - 10000.0f) * 0.00001f) - 0.2f;
			Vector3 _Vectormath = m_TargetPosB - m_TargetPosA;
			_Vectormath.Normalize();
			// Only the drag direction is kept, so B always lies m_KernelOffset units from A
			// however far the drag went; a release on A itself leaves B equal to A, because Unity
			// normalizes a zero vector to zero.
			m_TargetPosB = m_TargetPosA + (_Vectormath * m_KernelOffset);
			CastGodPower();
		}

		if(m_ShakeIntensity < m_ShakeMaxIntensity)
		{
			Camera.main.gameObject.transform.position = m_CameraOriginPosition + Random.insideUnitSphere * m_ShakeIntensity;
			m_ShakeIntensity += m_ShakeDecay;
		}
	}

	private void CastGodPower()
	{
		m_ProgressEffect = Instantiate(Resources.Load("Prefabs/GodPower/GPFireStoneProgressEffect") as GameObject) as GameObject;	// FireStoneProgressEffect 프리팹 로드
		m_FlameEffect = m_ProgressEffect.transform.Find("Flame").gameObject;
		m_KernelEffect = m_ProgressEffect.transform.Find("Kernel").gameObject;
		float _Angle = Mit2DUtility.AngleBetweenPoints(m_TargetPosA, m_TargetPosB);

		if(Mathf.Abs(_Angle) <= 90.0f)	// 능력발동 지점이 오른쪽인 경우.
		{
			m_ProgressEffect.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 45.0f);
			m_ProgressEffect.transform.position = new Vector3(m_TargetPosA.x - 900.0f, m_TargetPosA.y + 1000.0f, m_TargetPosA.z);
		}
		else	// 능력발동 지점이 왼쪽인 경우.
		{
			m_ProgressEffect.transform.localEulerAngles = new Vector3(0.0f, 0.0f, -45.0f);
			m_ProgressEffect.transform.position = new Vector3(m_TargetPosA.x + 900.0f, m_TargetPosA.y + 1000.0f, m_TargetPosA.z);
		}
		
		iTween.MoveTo(m_ProgressEffect, iTween.Hash("position", m_TargetPosA, "speed", 1500, "easetype", iTween.EaseType.easeInCubic, 
		                                            "oncomplete", "OnGodPowerHit", "oncompletetarget", this.gameObject));
		m_CameraOriginPosition = Camera.main.gameObject.transform.position;
		m_ShakeIntensity = 0.0f;
	}

	private void OnGodPowerHit()	// 부딪혔을때
	{
		// Restoring the saved camera position and raising the intensity to the maximum stops the
		// per-frame jitter, so the iTween shake below starts from the original camera position.
		Camera.main.gameObject.transform.position = m_CameraOriginPosition;
		m_ShakeIntensity = m_ShakeMaxIntensity;
		m_FlameEffect.SetActive(false);
		m_ProgressEffect.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 0.0f);
		m_KernelEffect.GetComponent<tk2dSprite>().SetSprite("FIREBALL_TEST05");
		m_HitEffect = Instantiate(Resources.Load("Prefabs/GodPower/GPFireStoneHitEffect") as GameObject) as GameObject;
		m_HitEffect.transform.position = new Vector3(m_TargetPosA.x, m_TargetPosA.y - 10f, m_TargetPosA.z - 0.1f);
		iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("amount", new Vector3(15.0f, 15.0f, 15.0f), 
		                                                         "time", 1.2f));
		iTween.MoveTo(m_ProgressEffect, iTween.Hash("position", m_TargetPosB, "speed", 200, "easetype", iTween.EaseType.easeInOutQuint,
		                                            "oncomplete", "OnGodPowerEnd", "oncompletetarget", this.gameObject));
	}

	private void OnGodPowerEnd()
	{
		Invoke("DisableProgressEffect", 0.5f);
	}

	private void DisableProgressEffect()
	{
		m_ProgressEffect.SetActive(false);
		Destroy(m_ProgressEffect);
	}
}
