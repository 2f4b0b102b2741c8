/*
 * Init captures the start position and scale and starts the run; nothing moves before that. Each
 * Update first may lerp the icon to a random burst point for 0.2 s, then moves it toward the
 * target. Speed depends on the type: _3 speeds up over time and _2 adds a sideways bow. The icon
 * can also shrink as it closes in. Arrive runs when the icon is within 2 units of the target or
 * the target is gone. It fires the callback with BoolAttrib and IntAttrib, then destroys the
 * object.
 */
using System;
using UnityEngine;

/// <summary>
/// 資源圖示飛行: 圖示 (金幣、靈魂、鑽石、能量...) 從生成處飛向介面上的目標圖示，抵達時以
/// (BoolAttrib, IntAttrib) 呼叫回呼，然後銷毀自己。
/// </summary>
public class ResourceIconAnimator : MonoBehaviour
{
	/// <summary>
	/// 交給抵達回呼的第一個值 (例: 是否為第一個抵達、要刷新數字)
	/// </summary>
	public bool BoolAttrib;

	/// <summary>
	/// 交給抵達回呼的第二個值 (例: 飛行前的資源數)
	/// </summary>
	public int IntAttrib;

	private Transform m_Target;
	private float m_Speed;
	private bool m_Burst;
	private ENUM_ResourceIconAnimateType m_Type;
	private Action<bool, int> m_OnArrive;
	private bool m_Shrink;

	private bool m_Running;
	private float m_ElapsedTime;
	private Vector3 m_StartPos;
	private Vector3 m_BurstPos;
	private Vector3 m_StartScale;
	private float m_StartDistance;

	private const float BURST_TIME = 0.2f;
	private const float ARRIVE_DISTANCE = 2.0f;

	/// <summary>
	/// 設定飛行。
	/// target: 目標圖示; speed: 每秒單位; burst: 先往隨機方向彈開一小段再飛;
	/// type: _1 直線、_2 弧線、_3 加速; onArrive: 抵達回呼 (first, oldValue); shrink: 接近目標時縮小。
	/// </summary>
	public void Init(Transform target, float speed, bool burst, ENUM_ResourceIconAnimateType type, Action<bool, int> onArrive, bool shrink)
	{
		m_Target = target;
		// A speed of zero or less becomes 1 unit per second.
		m_Speed = speed > 0.0f ? speed : 1.0f;
		m_Burst = burst;
		m_Type = type;
		m_OnArrive = onArrive;
		m_Shrink = shrink;

		m_StartPos = transform.position;
		m_StartScale = transform.localScale;
		// The burst point is up to 30 units left or right and 10 to 40 units above the start.
		m_BurstPos = m_StartPos + new Vector3(UnityEngine.Random.Range(-30.0f, 30.0f), UnityEngine.Random.Range(10.0f, 40.0f), 0.0f);
		// Without a target the start distance is 0, which turns off the bow and the shrinking.
		m_StartDistance = target != null ? Vector2.Distance(m_StartPos, target.position) : 0.0f;
		m_ElapsedTime = 0.0f;
		m_Running = true;
	}

	void Update()
	{
		if (!m_Running)
			return;

		if (m_Target == null)
		{
			// A destroyed target still counts as arrival, so the callback runs.
			Arrive();
			return;
		}

		m_ElapsedTime += Time.deltaTime;

		// No arrival check happens during the burst.
		if (m_Burst && m_ElapsedTime < BURST_TIME)
		{
			transform.position = Vector3.Lerp(m_StartPos, m_BurstPos, m_ElapsedTime / BURST_TIME);
			return;
		}

		Vector3 pos = transform.position;
		Vector3 target = m_Target.position;
		target.z = pos.z;

		float speed = m_Speed;
		if (m_Type == ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_3)
		{
			// The speed multiplier is 1 + 2·elapsed: ×2 at 0.5 s and ×3 at 1 s.
			speed *= 1.0f + m_ElapsedTime * 2.0f;
		}

		Vector3 next = Vector3.MoveTowards(pos, target, speed * Time.deltaTime);
		if (m_Type == ENUM_ResourceIconAnimateType.ENUM_ResourceIconAnimateType_2)
		{
			// A sideways bow that is largest half way and gone at the target.
			float distance = Vector2.Distance(next, target);
			// t runs from 1 at the start to 0 at the target, so sin(t·π) peaks half way.
			float t = m_StartDistance > 0.0f ? Mathf.Clamp01(distance / m_StartDistance) : 0.0f;
			Vector3 dir = (target - next);
			Vector3 side = new Vector3(-dir.y, dir.x, 0.0f).normalized;
			next += side * Mathf.Sin(t * Mathf.PI) * speed * Time.deltaTime * 0.5f;
		}
		transform.position = next;

		float remain = Vector2.Distance(next, target);
		if (m_Shrink && m_StartDistance > 0.0f)
		{
			// Scale goes from 1 down to 0.5: with half the start distance left, the icon is at
			// 0.75 of its start scale.
			float scale = Mathf.Lerp(0.5f, 1.0f, Mathf.Clamp01(remain / m_StartDistance));
			transform.localScale = m_StartScale * scale;
		}

		if (remain <= ARRIVE_DISTANCE)
		{
			Arrive();
		}
	}

	private void Arrive()
	{
		// Cleared before the callback so Update cannot arrive again before the deferred Destroy.
		m_Running = false;
		if (m_OnArrive != null)
		{
			m_OnArrive(BoolAttrib, IntAttrib);
		}
		Destroy(gameObject);
	}
}
