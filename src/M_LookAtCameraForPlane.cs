/*
 * Points the object at the main camera each LateUpdate, then tips it 90 degrees about its own x
 * axis. It keeps looking for a main camera until one exists and pauses while not visible.
 */
using UnityEngine;

public class M_LookAtCameraForPlane : MonoBehaviour
{	
	private GameObject cameraToLookAt ;
	
	private void Start ( )
	{
		if(Camera.main != null) {
			cameraToLookAt = Camera.main.gameObject;
		}
	}
	
	private void LateUpdate ( )
	{
		if(cameraToLookAt == null) {
			if(Camera.main != null) {
				cameraToLookAt = Camera.main.gameObject;
			}
			return;
		}
		
		transform.LookAt( cameraToLookAt.transform ) ;
		transform.Rotate ( 90.0f , 0.0f , 0.0f ) ;
	}
	
	
	private void OnBecameVisible ()
	{
		enabled = true;
	}
	
	private void OnBecameInvisible ()
	{
		enabled = false;
	}
}
