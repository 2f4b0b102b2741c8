/*
 * Moves a troop along a banana-trap slide. Init pauses the troop and tweens this object from its
 * current spot to the end tile, while run frames are flipped by hand. When the tween ends, the
 * troop resumes at the end tile with a computed slide length, and this object is destroyed.
 */
using UnityEngine;
using DG.Tweening;

public class AIBananaTroops : MonoBehaviour
{
	private tk2dSprite	m_Sprite;
	private int			m_AnimationIndex;	
	private AIOffenseTroops m_AI;
	private CombatTile	m_EndTile;
	private AIBananaTrap m_BananaTrap;
	
	private int m_SlideLength;	
	
	public void Init(GameObject tile,AIOffenseTroops troops,AIBananaTrap bananaTrap)
	{
		// The animator is removed so that only UpdateSprite changes frames.
		Destroy ( GetComponent<tk2dSpriteAnimator>() );
		m_Sprite = GetComponent<tk2dSprite>();
		m_AI = troops;
		m_EndTile =  tile.GetComponent<CombatTile>();
		m_AnimationIndex = 0;
		m_BananaTrap = bananaTrap;
		
		InvokeRepeating( "UpdateSprite" , 0.0001f , 0.1f );
		
		m_SlideLength = (int)Vector2.Distance(new Vector2(m_EndTile.x,m_EndTile.y),new Vector2(troops.m_X,troops.m_Y));
		// Takes the truncated tile distance, divides it by four and adds one: a distance of 9.5
		// gives 9, then 9/4 = 2, so the length is 3.
		m_SlideLength = m_SlideLength/4 + 1;
		
		// The target is the end tile shifted by the offset entry chosen by the troop's GUID modulo
		// 9, with z derived from the offset y.
		Vector3 pos = new Vector3(tile.transform.position.x+AITroops.m_MoveOffsets[troops.m_GUID%(9)].x,tile.transform.position.y-55+AITroops.m_MoveOffsets[troops.m_GUID%(9)].y,Mit2DUtility.CacluteZFromY(tile.transform.position.y+AITroops.m_MoveOffsets[troops.m_GUID%(9)].y)-0.0002f);
		
		float diatance = Vector3.Distance(pos,this.transform.position);
		
		float duration = diatance/(168*(troops.m_CitizenTemplete.BodySize/3));
		
		this.transform.DOMove(pos,duration).SetEase(Ease.OutSine).OnComplete(OnSlideCompleted);
		troops.SlidePause();
	}
	
	private void UpdateSprite()
	{
			if ( m_AnimationIndex == 0 )
			{
				m_Sprite.SetSprite("Run-2-0001");
				m_Sprite.FlipX = false;
			}
			else if ( m_AnimationIndex == 1 )
			{
				m_Sprite.SetSprite("Run-3-0001");
				m_Sprite.FlipX = false;
			}
			else if ( m_AnimationIndex == 2 )
			{
				m_Sprite.SetSprite("Run-3-0001");
				m_Sprite.FlipX = true;
			}
			else if ( m_AnimationIndex == 3 )
			{
				m_Sprite.SetSprite("Run-2-0001");
				m_Sprite.FlipX = true;	
			}
			
			m_AnimationIndex++;
			// Index 4 matches no branch, so the last frame holds for one extra 0.1 s tick before
			// the index wraps to 0.
			if ( m_AnimationIndex > 4 )
				m_AnimationIndex = 0;
	}
	
	private void OnSlideCompleted()
	{
		m_AI.SlideDePause(m_EndTile,m_BananaTrap,m_SlideLength);
		Destroy(this.gameObject);
	}
}
