/*
 * Plays a sprite-sheet animation over an m_UVAnimationTileX by m_UVAnimationTileY grid, showing
 * one tile through the main texture offset. Each Update adds the frame time. Once the current
 * delay has passed, it moves the frame index by m_Increase, picks a new random delay between
 * m_DelaySecondMin and m_DelaySecondMax, and shifts the offset to the new tile. The texture scale
 * is set only in Start.
 */
using UnityEngine;
using System;

public class M_GIFRandom : MonoBehaviour
{
	
	//	refer to UV
	public int m_UVAnimationTileX = 4;
	public int m_UVAnimationTileY = 4;
	
	public bool m_Loop ;
	public bool m_Pingpong ;
	public bool m_Stop ;
	public float m_DelaySecondMin;
	public float m_DelaySecondMax;
	
	/// <summary>
	/// This starts at zero, so the first frame step happens on the first Update.
	/// </summary>
	private float m_DelaySecond ;
	private int m_TexureIndex ;
	private float m_DeltaTime = 0;
	private Vector2 m_TextureSize ;
	private int m_Increase = 1;
	
	private void Start ( )
	{
		m_TextureSize = new Vector2 ( 1.0f/m_UVAnimationTileX, 1.0f/m_UVAnimationTileY ) ;	
		renderer.material.SetTextureScale ("_MainTex", m_TextureSize);
		setTextureUV();		
	}
	
	private void Update ( )
	{
		if(m_Stop)
			return;
		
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
		else if(m_TexureIndex == m_UVAnimationTileX * m_UVAnimationTileY - 1 && !m_Loop) {
			m_Stop = true ;
			return;
		}
		
		LoopProgress();
		RandomProgress();
		
		// A looping step from the last frame lands here: in a 4x4 grid, 15 + 1 = 16 wraps to 0.
		m_TexureIndex = m_TexureIndex % ( m_UVAnimationTileX * m_UVAnimationTileY ) ;
		setTextureUV();
	}
	
	private void PingpongProgress ()
	{
		if( m_TexureIndex == m_UVAnimationTileX * m_UVAnimationTileY - 1 )
			m_Increase = -1 ;
		else if( m_TexureIndex == 0 )
			m_Increase = 1 ;	
	}
	
	private void LoopProgress ()
	{
		m_TexureIndex += m_Increase ;
		m_DeltaTime = 0;
	}
	
	private void RandomProgress()
	{
		m_DelaySecond = UnityEngine.Random.Range(m_DelaySecondMin, m_DelaySecondMax );
	}
	
	private void setTextureUV ()
	{
		int uIndex = m_TexureIndex % m_UVAnimationTileX ;
		int vIndex = m_TexureIndex / m_UVAnimationTileX ;
		
		// In a 4x4 grid, index 6 is column 2 and row 1, so the offset is (0.5, 0.5).
		Vector2 offset = new Vector2 ( uIndex * m_TextureSize.x, 1.0f - m_TextureSize.y - vIndex * m_TextureSize.y ) ;
		renderer.material.SetTextureOffset ("_MainTex", offset);
	}
	
	private void OnBecameVisible()
	{
		enabled = true ;
	}
	
	private void OnBecameInvisible()
	{
		enabled = false ;
	}
}
