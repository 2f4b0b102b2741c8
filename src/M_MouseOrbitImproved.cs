/*
 * Orbits this object around m_Target. Holding the right mouse button changes yaw and pitch, and
 * the scroll wheel changes distance. LateUpdate then places the object m_Distance behind the
 * target along that rotation and faces it the same way. Nothing moves while no target is set.
 */
using UnityEngine;


/// <summary>
/// MouseOrbitImproved allows you to orbit around target - mouse rotates around target in scene,
/// Scroll wheel increases / decreases distance from target.
/// </summary>


[AddComponentMenu("Camera-Control/Mouse Orbit with zoom")]
public class M_MouseOrbitImproved : MonoBehaviour
{
	public Transform m_Target;
	
	public float m_YPositionLimit = 0.005f ;
	
	public float m_Distance = 5.0f;
	
	public float m_XSpeed = 120.0f;
	public float m_YSpeed = 120.0f;
	
	public float m_YMinLimit = -20f;
	public float m_YMaxLimit = 80f;
	
	public float m_DistanceMin = .5f;
	public float m_DistanceMax = 15f;
	
	private float m_XAngle = 0.0f;
	private float m_YAngle = 0.0f;
	
	private void Start ( )
	{
		Vector3 angles = transform.eulerAngles;
		m_XAngle = angles.y;
		m_YAngle = angles.x;
		
		// Make the rigid body not change rotation
		if (rigidbody) {
			rigidbody.freezeRotation = true;
		}
	}
	
	private void LateUpdate ( )
	{
		if (m_Target) {
			if(Input.GetMouseButton(1)) {
				// The yaw change is multiplied by m_Distance, so the same mouse movement turns
				// more degrees when the camera is farther out.
				m_XAngle += Input.GetAxis("Mouse X") * m_XSpeed * m_Distance * 0.02f;
				m_YAngle -= Input.GetAxis("Mouse Y") * m_YSpeed * 0.02f;
				
			}
			
			m_YAngle = ClampAngle(m_YAngle, m_YMinLimit, m_YMaxLimit);
			
			Quaternion rotation = Quaternion.Euler(m_YAngle, m_XAngle, 0);
			
			// Scrolling forward makes the scroll axis positive, which shortens the distance by
			// five times the axis value, always within m_DistanceMin to m_DistanceMax.
			m_Distance = Mathf.Clamp(m_Distance - Input.GetAxis("Mouse ScrollWheel") * 5, m_DistanceMin, m_DistanceMax);
			
			Vector3 position_0 = new Vector3(0.0f, 0.0f, -m_Distance) ;
			Vector3 position = rotation * position_0 + m_Target.position;
			
			// Height changes smaller than m_YPositionLimit are dropped, so the object keeps its
			// current y.
			if( Mathf.Abs(position.y - transform.position.y) < m_YPositionLimit ) {
				position.y = transform.position.y ;
			}
		
			transform.rotation = rotation;
			transform.position = position;
		}
	}
	
	/// <summary>
	/// Wraps the angle by 360 once if it lies beyond ±360, then clamps it: 370 becomes 10, and with
	/// limits of -20 to 80, 100 becomes 80.
	/// </summary>
	public static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360F)
			angle += 360F;
		if (angle > 360F)
			angle -= 360F;
		
		return Mathf.Clamp(angle, min, max);
	}
}
