/*
 * Turns the object each frame to face the Transform passed to setTarget, and does nothing while no
 * target is set.
 */
using UnityEngine;

public class M_LookAtTarget : MonoBehaviour
{
	
	private Transform target ;
	
	public void setTarget ( Transform target )
	{
		this.target = target;
	}
	
	private void Update ( )
	{
		if(target == null)
			return ;
		
		transform.LookAt( target , transform.up ) ;
	}
}
