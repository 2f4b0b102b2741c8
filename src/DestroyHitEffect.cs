/*
 * Moves the object by startPosition along its own axes. It then destroys the owner object after
 * lifeTime seconds or, when lifeTime is zero or less, once the object's animation stops playing.
 */
using UnityEngine;
using System.Collections;

public class DestroyHitEffect : MonoBehaviour {
	
	//	destroy object
	GameObject owner;
	
	public Vector3 startPosition ;
	public float lifeTime = 0.5f ;
	private float waitTime = 0.1f ;
	
	IEnumerator Start () {
		this.transform.position += this.transform.TransformDirection(startPosition) ;
		
		// owner falls back to this object's own GameObject when setObject has not set it by the
		// time Start runs.
		if(owner == null){
			this.setObject(this.gameObject);
		}
		
		yield return StartCoroutine(DestroyObj());
	}
	
	IEnumerator DestroyObj () {
		//	destroy object
		if( lifeTime > 0.0f ) {
			yield return new WaitForSeconds(lifeTime);
			
			Destroy (owner);
		}
		else {
			//		wait for animation to complete
			while(this.animation != null && this.animation.isPlaying){
				yield return new WaitForSeconds(waitTime);
			}
			
			Destroy (owner);
		}
	}
	
	public void setObject(GameObject me){
		owner = me;
	}
}
