/*
 * Plays a sprite-sheet animation by stepping a frame index through a tile grid and showing one
 * tile through the main texture offset. The scale and frame count are fixed in Start. Each Update
 * adds the frame time, and once m_DelaySecond has passed it moves the index by m_Increase. The
 * index then wraps at the frame count, or playback stops on the last frame when neither Loop nor
 * Pingpong is set.
 */
using UnityEngine;

//
//	need object that render Mesh 
//	need apply material to object
//
//	Editor
//		Loop		 : turn Loop ON/OFF
//		DelaySecond  : delay time on each frame
//


public class M_GIFfast : MonoBehaviour
{
	
	//	refer to UV
	public int m_UVAnimationTileX = 4;
	public int m_UVAnimationTileY = 4;
	
	public bool m_Loop ;
	public bool m_Pingpong ;
	public bool m_Stop ;
	public float m_DelaySecond;
	
	private int m_TextureCount ;
	private int m_TexureIndex ;
	private float m_DeltaTime = 0;
	private Vector2 m_TextureSize ;
	private int m_Increase = 1;
	
	private void Start ( )
	{
		m_TextureSize = new Vector2 ( 1.0f/m_UVAnimationTileX, 1.0f/m_UVAnimationTileY ) ;	
		// This is the total number of frames, used both for the last-frame test and as the wrap
		// divisor.
		m_TextureCount = m_UVAnimationTileX * m_UVAnimationTileY ;
		renderer.material.SetTextureScale ("_MainTex", m_TextureSize);
		setTextureUV();
	}
	
	private void Update ( )
	{
		if(m_Stop)
			return;
		
		// With both modes set, each Update logs this error and the frame never changes.
		if(m_Pingpong && m_Loop) {
			Debug.LogError("Pingpong & Loop can't be True at the same time");
			return;
		}
		
		m_DeltaTime += Time.deltaTime;
		if(m_DeltaTime < m_DelaySecond) {
			return;
		}
		
		if(m_Pingpong) {
			PingpongProgress();
		}
		else if( m_TexureIndex == m_TextureCount-1 && !m_Loop) {
			m_Stop = true ;
			return;
		}
		
		// In ping-pong mode, PingpongProgress only picks the direction and this call applies the
		// step: in a 4x4 grid, index 15 turns the step to -1, so the next frame is 14.
		LoopProgress();
		
		m_TexureIndex = m_TexureIndex % m_TextureCount ;
		
		setTextureUV();
	}
	
	private void PingpongProgress ()
	{
		if( m_TexureIndex == m_TextureCount-1 )
			m_Increase = -1 ;
		else if( m_TexureIndex == 0 )
			m_Increase = 1 ;	
	}
	
	private void LoopProgress ()
	{
		m_TexureIndex += m_Increase ;
		m_DeltaTime = 0;
	}
	
	private void setTextureUV ()
	{
		int uIndex = m_TexureIndex % m_UVAnimationTileX ;
		int vIndex = m_TexureIndex / m_UVAnimationTileX ;
		
		// Row 0 sits at the top of the texture: in a 4x4 grid, index 4 gives offset (0, 0.5).
		Vector2 offset = new Vector2 ( uIndex * m_TextureSize.x, 1.0f - m_TextureSize.y - vIndex * m_TextureSize.y ) ;
		renderer.material.SetTextureOffset ("_MainTex", offset);
	}
	
	private void OnBecameVisible ()
	{
		enabled = true ;
	}
	
	private void OnBecameInvisible ()
	{
		enabled = false ;
	}
}
