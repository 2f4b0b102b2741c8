using UnityEngine;

/// <summary>
/// Draws a jagged bolt from this object toward the target, adding one LineRenderer vertex per step,
/// then destroys itself.
/// </summary>
public class ElectronicBoltTest : MonoBehaviour
{
	// Fields ==========================================
	public float		segmentLength	= 10; 	// 전체 버텍스중에서 몇 칸마다 버텍스를 찍을건지에 대한 값.
	private int 		m_Counter		= 1;
	public float 		speed			= 0.1f;
	private Vector3 	m_TargetPosition;
	public float		delay;
	public float		destroy;
	private float		m_Distance;			// 버텍스 시작포인트와 끝포인트간의 거리.
	private int			m_Fragments;		// 버텍스 시작포인트와 끝포인트간의 거리 / 버텍스간격. 시작포인트와 끝포인트 사이에 몇개의 버텍스가 들어가는지.
	private float 		m_Interval;			// 버텍스 찍는 시간간격. 버텍스찍는 시간을 전체 세그먼트개수로 나눔.
	public float		deviation			= 5.0f;	// 편차
	public float		targetOffset;
	public float		percent				= 100.0f;
	public Transform	target;
	private LineRenderer m_LineRenderer;
	private int			m_FragmentsPercent;

	// Unity singal methods ============================
	void Start()
	{
		// init property
		m_LineRenderer = GetComponent<LineRenderer>();
		m_LineRenderer.SetVertexCount(1);
		m_LineRenderer.SetPosition(0, transform.position);
		m_TargetPosition = target.position;
		// The target point is raised 55 units above the target's position.
		m_TargetPosition.y += 55.0f;

		m_TargetPosition.x += Random.Range(-targetOffset, targetOffset);
		m_TargetPosition.y += Random.Range(-targetOffset, targetOffset);

		m_Distance 			= Vector3.Distance(transform.position, m_TargetPosition);
		// Example: a distance of 105 with segmentLength 10 gives 10 fragments.
		m_Fragments 		= (int)(m_Distance / segmentLength); // segmentLength은 변수에 할당된값으로 10을 할당해뒀음.
		// A percent below 100 stops the bolt short of the target; with 10 fragments, 50 percent
		// gives 5 vertices after the start.
		m_FragmentsPercent	= (int)(m_Fragments * (percent / 100.0f));
		// Example: speed 0.1 over 10 fragments puts a vertex every 0.01 seconds. Zero fragments
		// makes this divide by zero.
		m_Interval 			= speed / m_Fragments;
		// do the electronic bolt stuff
		Invoke("Step", delay); 
	}
	
	// Other methods ===================================
	private void Step()
	{
		if(m_Counter <= m_FragmentsPercent)	// 버텍스 찍는 순서가 마지막 번호에 도달하기 전까지 Invoke를 반복.
		{
			m_LineRenderer.SetVertexCount(m_Counter + 1);
			
			// The vertex lies m_Counter/m_Fragments of the way along the line and is then jittered
			// on x and y by up to deviation.
			float normalizedStep = Mathf.Lerp(0, m_Distance, (float)m_Counter / (float)m_Fragments);
			Vector3 stepPosition = normalizedStep * Vector3.Normalize(m_TargetPosition-transform.position) + transform.position;
			stepPosition.x += Random.Range(-deviation, deviation);
			stepPosition.y += Random.Range(-deviation, deviation);
			m_LineRenderer.SetPosition(m_Counter, stepPosition);
			
			m_Counter++;
			
			Invoke("Step", m_Interval);
		}
		else
		{
			Invoke("Destroy", destroy);
		}
	}

	private void Destroy()
	{
		Object.Destroy(gameObject);
	}
}
