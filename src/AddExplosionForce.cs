using UnityEngine;

public class AddExplosionForce : MonoBehaviour {
	
	public float radius = 5f;
	public float power = 10f;
	public float upwardsModifier = 10f;
	
	/// <summary>
	/// Pushes every rigidbody within radius once, on the first frame only; later bodies entering
	/// the sphere are not affected.
	/// </summary>
	void Start() {
		// Select objects in sphere at transform position
		Vector3 _origin = transform.position;
		Collider[] _cols = Physics.OverlapSphere(_origin, radius);
		
		// Add explosion force to rigidbodies in selection
		foreach (Collider _col in _cols) {
			// Skips null or destroyed colliders in the returned array.
			if (!_col) continue;
			if (_col.rigidbody) {
				_col.rigidbody.AddExplosionForce(power, _origin, radius, upwardsModifier);
			}
		}
	}
}
