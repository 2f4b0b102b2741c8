using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On release, every unit in m_Targets inside the indicator gets an angel dropped from above it.
/// </summary>
public class GPAngelHealTest : MonoBehaviour
{
	public List<GameObject> 	m_Targets;				// 타겟 유닛의 인스턴스를 담아낼 리스트.
	private List<GameObject> 	m_CastTargets;			// 실제로 능력사용시 타겟이 될 오브젝트를 담을 리스트.
	private int 				m_RepeatCounter;		// 애니메이션의 반복횟수
	private const int 			m_SkillGUID			= 9001500;
	private S_Skill_Tmp 		m_SkillTemplete;
	/// <summary>
	/// The indicator's collider decides which units are hit, whether or not its renderer is shown.
	/// </summary>
	private GameObject 			m_RadiusIndicator;		// 타일을 건드리지 않는 타겟지정용 마우스 아이콘
	private GameObject 			m_TouchEffect;

	void Start()
	{
		m_CastTargets = new List<GameObject>();
		m_RadiusIndicator = Instantiate(Resources.Load("Prefabs/GodPower/GPRadiusIndicator") as GameObject) as GameObject;
		m_RadiusIndicator.transform.parent = this.gameObject.transform;
		m_RadiusIndicator.name = "GodPowerRadiusIndicator";
		m_RadiusIndicator.SetActive(false);
		m_RadiusIndicator.transform.localScale = new Vector3(0.75f, 0.75f, 1.0f);
	}
	
	void Update()
	{
		if( Input.GetMouseButtonDown( 0 ) ) 
		{ 
			m_RadiusIndicator.SetActive(true);
			m_RadiusIndicator.renderer.enabled = true;
		} 
		else if	( Input.GetMouseButton( 0 ) ) 
		{
			Vector3 _Pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			_Pos.z = -50.0f;
			m_RadiusIndicator.transform.position = _Pos;
		}
		else if	( Input.GetMouseButtonUp( 0 ) ) 
		{
			CastGodPower();
		}
	}

	/// <summary>
	/// RadiusIndicator 에 포함된 유닛들에게 능력을 사용합니다.
	/// </summary>
	private void CastGodPower()
	{
		m_CastTargets.Clear();						// RadiusIndicator에 포함된 유닛들을 리스트에 저장하기 위해 리스트 초기화.
		Vector2 _CheckTargetPos;					// RadiusIndicator 의 콜라이더안에 유닛의 위치가 포함됐는지 판별하기위해 체크할 유닛의 포지션 벡터
		foreach (GameObject _Target in m_Targets)	// RadiusIndicator에 포함된 유닛의 지정
		{
			_CheckTargetPos = new Vector3(_Target.transform.position.x, _Target.transform.position.y);
			// The check point is raised 55 units, the same offset the angel position below adds.
			_CheckTargetPos.y += 55.0f;
			if (m_RadiusIndicator.collider2D.OverlapPoint(_CheckTargetPos))	// RadiusIndicator 의 콜라이더안에 유닛의 위치가 포함되는지 판별 후 리스트에 유닛 GameObject 인스턴스 저장.
			{
				m_CastTargets.Add(_Target);
			}
		}

		foreach (GameObject _Target in m_CastTargets)	// 타겟팅된 유닛 리스트에 들어 있는 유닛들에게 능력 사용
		{
			GameObject _GPAngelHealAngel = Instantiate(Resources.Load("Prefabs/GodPower/GPAngelHeal_Angel") as GameObject) as GameObject;
			_GPAngelHealAngel.transform.parent = _Target.transform;
			_GPAngelHealAngel.transform.localPosition = new Vector3(0.0f, _Target.GetComponent<tk2dSprite>().GetBounds().size.y + 55.0f + 10.0f, -10.0f);
			_GPAngelHealAngel.GetComponent<GPAngelHeal_Angel>().Target = _Target;
			_GPAngelHealAngel.GetComponent<GPAngelHeal_Angel>().YOffset = 125.0f;
			// The angel starts 800 units above its resting spot, from which BeginEnterMove moves
			// it.
			_GPAngelHealAngel.transform.position = new Vector3(_GPAngelHealAngel.transform.position.x, _GPAngelHealAngel.transform.position.y + 800.0f, _GPAngelHealAngel.transform.position.z);
			_GPAngelHealAngel.GetComponent<GPAngelHeal_Angel>().BeginEnterMove();
		}

		m_TouchEffect = Instantiate(Resources.Load("Prefabs/GodPower/GPAngelHealTouchEffect") as GameObject) as GameObject;
		m_TouchEffect.transform.parent = this.gameObject.transform;
		m_TouchEffect.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
		// Lower y gives a smaller z, so things lower on screen draw in front; the extra 0.3 puts
		// the effect ahead of the indicator.
		m_TouchEffect.transform.position = new Vector3(m_RadiusIndicator.transform.position.x, m_RadiusIndicator.transform.position.y, ((m_RadiusIndicator.transform.position.y - 10000.0f) * 0.00001f) - 0.2f - 0.1f);
		m_RadiusIndicator.renderer.enabled = false;
	}
}
