using UnityEngine;

/// <summary>
/// Same as AddExplosionForce: one push, on Start, to every rigidbody inside m_Radius.
/// </summary>
public class M_AddExplosionForce : MonoBehaviour
{
	
	public float m_Radius = 5f;
	public float m_Power = 10f;
	public float m_UpwardsModifier = 10f;

	private void Start ( )
	{
		// Select objects in sphere at transform position
		Vector3 _origin = transform.position;
		Collider[] _cols = Physics.OverlapSphere( _origin, m_Radius);
		
		// Add explosion force to rigidbodies in selection
		foreach (Collider _col in _cols) {
			// Skips destroyed colliders and colliders that have no rigidbody.
			if (!_col) continue;
			if (!_col.rigidbody) continue;
			
			_col.rigidbody.AddExplosionForce( m_Power, _origin , m_Radius , m_UpwardsModifier);
		}
	}
}
