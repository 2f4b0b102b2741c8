/*
 * Turns the object toward the main camera each LateUpdate, either freely or only around the
 * vertical axis, then yaws it by the faceType angle in degrees. Updates stop while the renderer is
 * not visible.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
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
	
	private GameObject cameraToLookAt ;
	
	public LookType lookType ;
	public FaceType faceType ;
	
	private void Start ( )
	{
		cameraToLookAt = Camera.main.gameObject;
	}
	
	private void LateUpdate ( )
	{
		if( lookType == LookType.Horizontal ) {
			Vector3 v = cameraToLookAt.transform.position - transform.position;
			// Keeping only the height difference and subtracting it moves the look target to the
			// object's own height, so the object turns without tilting.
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
