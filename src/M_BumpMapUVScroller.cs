/*
 * Scrolls the material's bump map offset by elapsed time, moving horizontally and vertically at
 * separate speeds in texture units per second.
 */
using UnityEngine;

public class M_BumpMapUVScroller : MonoBehaviour
{
	
	public float m_VerticalSpeed = 0.1f;
	public float m_HorizontalSpeed = 0.1f;

	private void Update ( )
	{
		float offset = Time.time * m_VerticalSpeed;
		float offset1 = Time.time * m_HorizontalSpeed;
		renderer.material.SetTextureOffset ( "_BumpMap" , new Vector2 ( offset1 , offset ) ) ;
	}
}
