/*
 * At Start, makes each enabled collider on this object and its children ignore the collider
 * reached through this object's CharacterController, skipping that collider itself.
 */
using UnityEngine;

public class M_IgnoreCHaracterController : MonoBehaviour
{
	private CharacterController controller ;
	private Collider[] colliders ;
	
	private void Start ( )
	{
		controller = GetComponent<CharacterController>();
		colliders = GetComponentsInChildren<Collider>();
		
		foreach(Collider c in colliders)
		{
			if(!c.enabled)
				continue;
			
			if(c != controller.collider)
			{
				Physics.IgnoreCollision(c,controller.collider);
			}
		}
	}
}
