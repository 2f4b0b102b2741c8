/*
 * Declares fadeIn and fadeOut, each taking a time, and both bodies are empty.
 */
using UnityEngine;

public class Fade : MonoBehaviour {
	
	void fadeIn(float time){
		
	}
	
	void fadeOut(float time){
		
	}
}
