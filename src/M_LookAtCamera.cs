/*
 * Turns the object toward the main camera in LateUpdate, either freely or only around the vertical
 * axis, then yaws it by the faceType angle in degrees. If no main camera exists, it keeps looking
 * for one, and it stops updating while the renderer is not visible.
 */
using UnityEngine;

public class M_LookAtCamera : MonoBehaviour
{
	
	public enum LookType{
		Free,
		Horizontal
	};
	
	public enum FaceType{
		Forward 	= 0,
		Back 		= 180,
		Left 		= 90,
		Right		= -90
	};
	
	public LookType lookType ;
	public FaceType faceType ;
	
	private GameObject cameraToLookAt ;
	
	private void Start ( )
	{
		if(Camera.main != null) {
			cameraToLookAt = Camera.main.gameObject;
		}
	}
	
	private void LateUpdate ( )
	{
		// A frame that only finds the camera returns without turning, so the first turn happens on
		// the next frame.
		if(cameraToLookAt == null) {
			if(Camera.main != null) {
				cameraToLookAt = Camera.main.gameObject;
			}
			
			return;
		}
		
		if( lookType == LookType.Horizontal ) {
			Vector3 v = cameraToLookAt.transform.position - transform.position;
			// Subtracting only the height difference puts the target at the object's own height,
			// so the turn stays level.
			v.x = v.z = 0.0f;
			transform.LookAt( cameraToLookAt.transform.position - v , transform.up ) ;
			transform.Rotate ( Vector3.up, (float)faceType ) ;
		}
		else {			
			transform.LookAt( cameraToLookAt.transform , transform.up ) ;
			transform.Rotate ( Vector3.up, (float)faceType ) ;
		}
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
