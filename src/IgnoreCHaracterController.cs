using UnityEngine;

/// <summary>
/// Stops the character controller from colliding with the other enabled colliders on this object
/// and its children.
/// </summary>
public class IgnoreCHaracterController : MonoBehaviour {

	// Use this for initialization
	CharacterController controller;
	Collider[] colliders;
	
	void Start () {
		controller = GetComponent<CharacterController>();
		colliders = GetComponentsInChildren<Collider>();
		
		
		foreach(Collider c in colliders)
		{
			if(!c.enabled)
				continue;
			
			// Skips the controller's own collider. Disabled colliders found at Start are never
			// ignored, even if enabled later.
			if(c != controller.collider)
			{
				Physics.IgnoreCollision(c,controller.collider);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
