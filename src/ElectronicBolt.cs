/*
 * Draws a jagged line to a target one point at a time on timers, then tells the owning
 * ElectronicAttack it arrived and removes itself after a delay. Fire starts the sequence after the
 * delay field.
 */
using UnityEngine;

public class ElectronicBolt : MonoBehaviour
{
	public float speed = 0.1f;
	public float segmentLength = 10;
	public float deviation = 5.0f;
	public float delay;
	public float destroy;
	public float targetOffset;
	public float percent = 100f;

	private LineRenderer m_LineRenderer;
	private GameObject m_Target;
	private Vector3 m_TargetPosition;
	private float m_Distance;
	private int m_Fragments;
	private float m_Interval;
	/// <summary>
	/// Vertex 0 is the start position set in Start, so new points begin at 1.
	/// </summary>
	private int m_Counter = 1;
	private int m_FragmentsPercent;
	private S_Skill_Tmp m_Skill;
	private ElectronicAttack m_Parent;
	private bool m_Chain;

	private void Start()
	{
		m_LineRenderer = GetComponent<LineRenderer>();
		m_LineRenderer.SetVertexCount(1);
		m_LineRenderer.SetPosition(0, transform.position);
	}

	public void Fire(ElectronicAttack parent, GameObject target, S_Skill_Tmp skill, bool chain)
	{
		m_Parent = parent;
		m_Target = target;
		m_Skill = skill;
		m_Chain = chain;
		
		Invoke("FirstStep", delay);
	}

	private void FirstStep()
	{
		m_TargetPosition = m_Target.transform.position;
		m_TargetPosition.y += 55f;
		m_TargetPosition.x += Random.Range (-targetOffset, targetOffset);
		m_TargetPosition.y += Random.Range (-targetOffset, targetOffset);
		m_Distance = Vector3.Distance (transform.position, m_TargetPosition);
		// A distance of 105 with segmentLength 10 gives 10 fragments. At speed 0.1 that is one
		// point every 0.01 seconds, so the whole line takes about speed seconds.
		m_Fragments = (int)(m_Distance / segmentLength);
		m_FragmentsPercent = (int)(m_Fragments * (percent / 100f));
		m_Interval = speed / m_Fragments;

		Step ();
	}

	private void Step()
	{
		// A percent below 100 stops the line early, because offsets are still spread over the full
		// fragment count.
		if (m_Counter <= m_FragmentsPercent)
		{
			m_LineRenderer.SetVertexCount(m_Counter + 1);
			float offset = Mathf.Lerp(0, m_Distance, m_Counter / (float)m_Fragments);
			Vector3 point = offset * Vector3.Normalize(m_TargetPosition - transform.position) + transform.position;
			point.x += Random.Range(-deviation, deviation);
			point.y += Random.Range(-deviation, deviation);
			m_LineRenderer.SetPosition(m_Counter, point);
			m_Counter ++;
			Invoke ("Step", m_Interval);
		}
		else
		{
			if (m_Chain == true)
			{
				m_Parent.OnChainStep ();
			}
			else
			{
				m_Parent.OnBoltEnd ();
			}
			// The parent is notified before the line fades, and the bolt lingers for destroy
			// seconds.
			Invoke ("Destroy", destroy);
		}
	}

	private void Destroy()
	{
		Destroy (gameObject);
	}
}
