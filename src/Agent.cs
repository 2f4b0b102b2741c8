using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 地圖上行走角色的基底 (市民、工人、觀光客、玩家觀光客、浪人)。
/// Walks tile by tile along the A* path of MapManager (iTween, so iTween.Stop halts it), calls Step
/// at every node and ReachDestination at the last one; a building as destination hides the agent
/// (it went inside). The working loop walks around the working building's path nodes.
/// </summary>
public class Agent : MonoBehaviour
{
	/// <summary>
	/// Walking speed in world units per second (speed-based tweens).
	/// </summary>
	public const float WALK_SPEED = 40.0f;

	protected int m_GUID;
	protected AgentManager m_AgentManager;
	protected MapManager m_MapManager;
	protected Renderer m_MeshRenderer;
	protected tk2dSpriteAnimator m_Animator;
	protected tk2dSprite m_Sprite;

	// 行走
	protected Tile m_LocatedTile;
	protected List<S_PathNode> m_PathNodes = new List<S_PathNode>();
	protected int m_PathNodeIndex;
	protected Vector2 m_LastNodePos;
	protected bool m_ForceReachDestination;
	private Building m_DestinationBuilding;

	// 工作
	protected Building m_WorkingBuilding;
	protected List<Vector3> m_WorkingPaths;
	protected List<Vector3> m_WorkingPathsNodeList;
	protected int m_WorkingPathNodeIdex;
	protected string[] m_WorkingAnimationNames = new string[] { "nWork" };

	public int GUID
	{
		get { return m_GUID; }
	}

	public Renderer Renderer
	{
		get { return m_MeshRenderer; }
	}

	public Building WorkingBuilding
	{
		get { return m_WorkingBuilding; }
		set { m_WorkingBuilding = value; }
	}

	public List<Vector3> WorkingPaths
	{
		get { return m_WorkingPaths; }
	}

	/// <summary>
	/// 初始化
	/// </summary>
	public virtual void Init(int guid)
	{
		m_GUID = guid;
		m_MapManager = Project2App.instance.mapManager;
		m_AgentManager = m_MapManager.AgentManager;
		m_MeshRenderer = gameObject.renderer;
		m_Animator = GetComponent<tk2dSpriteAnimator>();
		m_Sprite = GetComponent<tk2dSprite>();

		Reset();
	}

	/// <summary>
	/// 從物件池取回或道路變更後，清除行走狀態 (所在區塊、路徑)；工作中的繞行不受影響。
	/// </summary>
	public virtual void Reset()
	{
		iTween.Stop(gameObject);
		CancelInvoke("BeginWalk");

		m_LocatedTile = null;
		m_PathNodes.Clear();
		m_PathNodeIndex = 0;
		m_ForceReachDestination = false;
		m_DestinationBuilding = null;
	}

	/// <summary>
	/// 停止移動
	/// </summary>
	public virtual void Stop()
	{
		iTween.Stop(gameObject);
		transform.DOKill(false);
	}

	public virtual void Hide()
	{
		if (m_MeshRenderer != null)
			m_MeshRenderer.enabled = false;
	}

	public virtual void Show()
	{
		if (m_MeshRenderer != null)
			m_MeshRenderer.enabled = true;
	}

	/// <summary>
	/// 到達目的地 (子類別處理)
	/// </summary>
	public virtual void ReachDestination()
	{
	}

	#region 行走

	public void Goto(Tile src, Tile dest, float delay, bool showWarning)
	{
		GotoTile(src, null, dest, null, delay, showWarning);
	}

	public void Goto(Tile src, Building dest, float delay, bool showWarning)
	{
		GotoTile(src, null, dest != null ? dest.GetEntryTile() : null, dest, delay, showWarning);
	}

	public void Goto(Building src, Tile dest, float delay, bool showWarning)
	{
		GotoTile(src != null ? src.GetEntryTile() : null, src, dest, null, delay, showWarning);
	}

	public void Goto(Building src, Building dest, float delay, bool showWarning)
	{
		GotoTile(src != null ? src.GetEntryTile() : null, src, dest != null ? dest.GetEntryTile() : null, dest, delay, showWarning);
	}

	/// <summary>
	/// 從目前所在區塊出發 (沒有則隨機道路)
	/// </summary>
	public void Goto(Tile dest, float delay, bool showWarning)
	{
		Goto(m_LocatedTile != null ? m_LocatedTile : FindRandomRoadTile(), dest, delay, showWarning);
	}

	public void Goto(Building dest, float delay, bool showWarning)
	{
		Goto(m_LocatedTile != null ? m_LocatedTile : FindRandomRoadTile(), dest, delay, showWarning);
	}

	/// <summary>
	/// Finds the path, then after delay seconds (spent inside the source building, if any) starts
	/// walking. Without a path the agent is put on the destination and arrives after the delay.
	/// </summary>
	private void GotoTile(Tile srcTile, Building srcBuilding, Tile destTile, Building destBuilding, float delay, bool showWarning)
	{
		if (srcTile == null || destTile == null)
		{
			if (showWarning)
				Debug.LogWarning("Agent.Goto: 起點或終點不存在 " + gameObject.name);
			return;
		}

		Stop();
		CancelInvoke("BeginWalk");
		CancelInvoke("ReachDestination");

		m_DestinationBuilding = destBuilding;
		m_ForceReachDestination = false;
		m_PathNodes.Clear();
		m_PathNodeIndex = 0;

		if (srcBuilding != null)
		{
			Hide();
		}

		int sx = (int)srcTile.GetX();
		int sy = (int)srcTile.GetY();
		int tx = (int)destTile.GetX();
		int ty = (int)destTile.GetY();

		if (m_MapManager.AStarFindPath(sx, sy, tx, ty, showWarning))
		{
			m_MapManager.CalcuDirection();
			m_PathNodes.AddRange(m_MapManager.GetPathNodes());
		}

		if (m_PathNodes.Count == 0)
		{
			// No road between them (or already there): the path is the start and the destination,
			// as A* gives it, and the agent is put on the destination and arrives after at least a
			// second, so a caller that goes on from ReachDestination never loops within one frame.
			delay = Mathf.Max(delay, 1.0f);
			Hide();
			S_PathNode node = new S_PathNode();
			node.x = sx;
			node.y = sy;
			node.dir = eDirection.INVALID_DIR;
			m_PathNodes.Add(node);
			node.x = tx;
			node.y = ty;
			m_PathNodes.Add(node);
			transform.position = GetNodePosition(node);
		}
		else
			transform.position = GetNodePosition(m_PathNodes[0]);

		if (delay > 0.0f)
			Invoke("BeginWalk", delay);
		else
			BeginWalk();
	}

	private void BeginWalk()
	{
		if (!m_MapManager.IsDeployMode())
		{
			Show();
		}

		m_PathNodeIndex = 0;
		Step();
	}

	/// <summary>
	/// 到達一個路徑節點: 更新所在區塊，往下一節點移動；最後一節點則到達目的地。
	/// </summary>
	public virtual void Step()
	{
		if (m_PathNodes.Count == 0)
			return;

		if (m_PathNodeIndex >= m_PathNodes.Count)
			m_PathNodeIndex = m_PathNodes.Count - 1;

		S_PathNode node = m_PathNodes[m_PathNodeIndex];
		Tile tile = m_MapManager.GetTile((uint)node.x, (uint)node.y);
		if (tile != null)
		{
			m_LocatedTile = tile;
		}
		m_LastNodePos = new Vector2(transform.position.x, transform.position.y);

		if (m_ForceReachDestination || m_PathNodeIndex >= m_PathNodes.Count - 1)
		{
			// A forced stop ends on the road, not inside the destination.
			if (!m_ForceReachDestination && m_DestinationBuilding != null)
			{
				Hide();
			}
			m_ForceReachDestination = false;
			m_DestinationBuilding = null;
			ReachDestination();
			return;
		}

		PlayAnimation("nWalk", node.dir);

		m_PathNodeIndex++;
		Vector3 target = GetNodePosition(m_PathNodes[m_PathNodeIndex]);
		iTween.MoveTo(gameObject, iTween.Hash("position", target, "speed", WALK_SPEED, "easetype", iTween.EaseType.linear, "oncomplete", "Step"));
	}

	/// <summary>
	/// 節點的世界座標 (區塊位置，z 依 y 排序)
	/// </summary>
	protected Vector3 GetNodePosition(S_PathNode node)
	{
		Tile tile = m_MapManager.GetTile((uint)node.x, (uint)node.y);
		if (tile == null)
			return transform.position;

		Vector3 pos = tile.transform.position;
		pos.z = MinoLinUtility.CacluteZFromY(pos.y);
		return pos;
	}

	/// <summary>
	/// 隨機找一塊道路區塊 (沒有道路則 null)
	/// </summary>
	public Tile FindRandomRoadTile()
	{
		List<Tile> roads = new List<Tile>();
		uint maxX = m_MapManager.MapMaxX();
		uint maxY = m_MapManager.MapMaxY();
		for (uint y = 0; y <= maxY; y++)
		{
			for (uint x = 0; x <= maxX; x++)
			{
				Tile tile = m_MapManager.GetTile(x, y);
				if (tile != null && tile.GetTileType() == ENUM_UnitType.ENUM_UnitType_Road)
				{
					roads.Add(tile);
				}
			}
		}

		if (roads.Count == 0)
			return null;

		return roads[UnityEngine.Random.Range(0, roads.Count)];
	}

	#endregion

	#region 動畫

	/// <summary>
	/// 播放有方向的動作: clip "-UR"/"-BR"，左方向以水平翻轉。INVALID_DIR 保持目前方向。
	/// </summary>
	public void PlayAnimation(string clipName, eDirection dir)
	{
		if (m_Animator == null)
			return;

		string suffix;
		bool flip;
		switch (dir)
		{
			case eDirection.DIR_NE:
				suffix = "-UR"; flip = false;
				break;
			case eDirection.DIR_SE:
				suffix = "-BR"; flip = false;
				break;
			case eDirection.DIR_SW:
				suffix = "-BR"; flip = true;
				break;
			case eDirection.DIR_NW:
				suffix = "-UR"; flip = true;
				break;
			default:
				suffix = "-BR"; flip = m_Sprite != null && m_Sprite.FlipX;
				if (m_Animator.CurrentClip != null && m_Animator.CurrentClip.name != null && m_Animator.CurrentClip.name.Length >= 3)
				{
					suffix = m_Animator.CurrentClip.name.Substring(m_Animator.CurrentClip.name.Length - 3, 3);
				}
				break;
		}

		m_Animator.Play(clipName + suffix);
		if (m_Sprite != null)
			m_Sprite.FlipX = flip;
	}

	/// <summary>
	/// 由目前位置朝向 target 的方向 (同一點時朝右下)
	/// </summary>
	protected eDirection CalcuDirection(Vector3 target)
	{
		float dx = target.x - transform.position.x;
		float dy = target.y - transform.position.y;
		if (Mathf.Abs(dx) < 0.01f && Mathf.Abs(dy) < 0.01f)
			return eDirection.DIR_SE;

		if (dy >= 0)
			return dx >= 0 ? eDirection.DIR_NE : eDirection.DIR_NW;
		return dx >= 0 ? eDirection.DIR_SE : eDirection.DIR_SW;
	}

	#endregion

	#region 工作

	/// <summary>
	/// 開始工作: building 為 null 時延續原本的工作建築。出現在建築的路徑起點，然後繞行工作。
	/// </summary>
	public virtual void StartWorking(Building building)
	{
		if (building != null)
			m_WorkingBuilding = building;

		if (m_WorkingBuilding == null)
			return;

		Stop();
		CancelInvoke("BeginWalk");

		m_WorkingPaths = m_WorkingBuilding.GetWorkingPath();
		// Node 0 is the door and node 1 the centre; the ring around the building is walked.
		m_WorkingPathsNodeList = new List<Vector3>();
		for (int i = 2; i < m_WorkingPaths.Count; i++)
		{
			m_WorkingPathsNodeList.Add(m_WorkingPaths[i]);
		}
		m_WorkingPathNodeIdex = 0;

		transform.position = m_WorkingPaths[0];
		if (!m_MapManager.IsDeployMode())
		{
			Show();
		}

		WorkingStep1();
	}

	/// <summary>
	/// 工作第一步: 走到繞行路徑的下一個點
	/// </summary>
	protected virtual void WorkingStep1()
	{
		if (m_WorkingPathsNodeList == null || m_WorkingPathsNodeList.Count == 0)
			return;

		m_WorkingPathNodeIdex = (m_WorkingPathNodeIdex + 1) % m_WorkingPathsNodeList.Count;
		Vector3 target = m_WorkingPathsNodeList[m_WorkingPathNodeIdex];

		PlayAnimation("nWalk", CalcuDirection(target));
		transform.DOKill(false);
		transform.DOMove(target, WALK_SPEED, false).SetSpeedBased().SetEase(Ease.Linear).OnComplete(WorkingStep2);
	}

	/// <summary>
	/// 工作第二步: 面向建築播放工作動作
	/// </summary>
	protected virtual void WorkingStep2()
	{
		if (m_WorkingAnimationNames == null || m_WorkingAnimationNames.Length == 0)
			return;

		string clipName = m_WorkingAnimationNames[UnityEngine.Random.Range(0, m_WorkingAnimationNames.Length)];
		eDirection dir = eDirection.DIR_SE;
		if (m_WorkingPaths != null && m_WorkingPaths.Count > 1)
		{
			dir = CalcuDirection(m_WorkingPaths[1]);
		}
		PlayAnimation(clipName, dir);
	}

	#endregion
}
