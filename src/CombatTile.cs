/*
 * Places a combat tile in world space from its grid coordinates, using a separate origin for PK
 * tiles. It also records the tile's index and coordinates, and an occupancy flag that only
 * SetOccupy changes after Init.
 */
using UnityEngine;

public class CombatTile : MonoBehaviour
{
	public int index {get; private set;}
	public int x {get; private set;}
	public int y {get; private set;}
	public bool occupy {get; private set;}
	public GameObject layer0 {get; private set;}

	public void Init(int pIndex, int px, int py, bool isPKTile = false)
	{
		index = pIndex;
		x = px;
		y = py;
		occupy = false;

		int px2;
		int py2;
		if (isPKTile)
		{
			px2 = 8192 + (y - 1) * 70 / 4 - (x - 1) * 70 / 4;
			py2 = 0 + (31 - (x + y - 2)) * 12;
		}
		else
		{
			// Integer maths: x=1, y=3 gives 512 + 140/4 = 547. Each step in x+y lowers py2 by 12,
			// and pz follows py2.
			px2 = 512 + (y - 1) * 70 / 4 - (x - 1) * 70 / 4;
			py2 = 384 + ((int)Project2App.instance.mapManager.MapSizeY() * 2 - 1 - (x + y - 2)) * 12;
		}
		float pz = ((float)py2 + 12 - 10000) * 0.00001f - 0.2f;

		transform.position = new Vector3(
			px2, 
			py2, 
			pz);

		occupy = false;
	}

	public void SetOccupy(bool value)
	{
		occupy = value;
	}

	public void ShowDebugMarker()
	{
		this.gameObject.renderer.enabled = true;
	}

	public void HideDebugMarker()
	{
		this.gameObject.renderer.enabled = false;
	}
}
