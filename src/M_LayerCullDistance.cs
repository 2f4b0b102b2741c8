using UnityEngine;

public class M_LayerCullDistance : MonoBehaviour
{
	private void Start ( )
	{
		// Zero means the camera's far plane is used. Only layer 1 is culled, at 50 units.
		float[] distances = new float[32] ; //	 unity max layers = 32
		distances[1] = 50f ;	//	index 1 is NPC , CullDistance = 50
		camera.layerCullDistances = distances ;
	}
}
