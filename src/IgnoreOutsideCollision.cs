/*
 * Makes every enabled collider on this object and its children ignore collisions with
 * outsideCollider. This runs at Start and again on each call to ignoreCollision.
 */
using UnityEngine;

public class IgnoreOutsideCollision : MonoBehaviour {

	public Collider outsideCollider ;
	
	void Start () {
		ignoreCollision();
	}
	
	void Update () {
	}
	
	public void ignoreCollision(){
		
		Collider[] colliders = GetComponentsInChildren<Collider>() ;
		
		foreach( Collider c in colliders){
			if( c.enabled == false)
				continue ;

			if( c != outsideCollider) {
				Physics.IgnoreCollision(c, outsideCollider);
			}
		}
	}
}
