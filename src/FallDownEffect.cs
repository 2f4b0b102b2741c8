using UnityEngine;

/// <summary>
/// The effects and sounds arrays are only held here for the inspector; Start does nothing.
/// </summary>
public class FallDownEffect : MonoBehaviour {
	
	public GameObject[] effects ;
	public AudioClip[] sounds ;
	
	// Use this for initialization
	void Start () {
	
	}
	
}
