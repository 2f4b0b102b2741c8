/*
 * Moves the object by m_StartPosition along its own axes, then destroys it after m_LifeTime
 * seconds or, when m_LifeTime is zero or less, once its animation finishes.
 */
using System.Collections;
using UnityEngine;

public class M_DestroyHitEffect : MonoBehaviour
{
	
	//	destroy object
	public Vector3 m_StartPosition ;
	public float m_LifeTime = 0.5f ;
	private float m_DelayTime = 0.1f ;
	
	private IEnumerator Start ()
	{
		this.transform.position += this.transform.TransformDirection(m_StartPosition) ;
		
		yield return StartCoroutine(DestroyObj());
	}
	
	private IEnumerator DestroyObj ()
	{
		//	destroy object
		if( m_LifeTime > 0.0f ) {
			yield return new WaitForSeconds(m_LifeTime);
			
			Destroy (this.gameObject);
		}
		else {
			//		wait for animation to complete
			if(!this.animation) {
				StopAllCoroutines();
				yield break;
			}
			
			while(this.animation.isPlaying) {
				yield return new WaitForSeconds(m_DelayTime);
			}
			
			Destroy (this.gameObject);
		}
	}
	
}
