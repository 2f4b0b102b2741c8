/*
 * Plays a sprite-sheet animation by stepping a frame index through a uvAnimationTileX by
 * uvAnimationTileY grid of tiles, and sets the material's main texture scale and offset so that
 * only one tile shows. Update advances one frame each time DelaySecond has built up. It wraps to
 * the first frame when Loop is set, bounces between first and last frame when only Pingpong is
 * set, and stops on the last frame when neither is set. With both Loop and Pingpong set, no branch
 * moves the index. The parameterless methods only flip the play and mode flags.
 */
using UnityEngine;

//
//	need object that render Mesh 
//	need apply material to object
//
//	Editor
//		Loop		 : turn Loop ON/OFF
//		DelaySecond  : delay time on each frame
//


public class GIFfast : MonoBehaviour {
	
	//	refer to UV for.
	public int uvAnimationTileX = 4;
	public int uvAnimationTileY = 4;

	
	public bool Loop ;
	public bool Pingpong ;
	public float DelaySecond;
	
	private int index;
	private float DeltaTime = 0;
	private bool stop = false;
	private bool PingpongFlag = true;
	
	void Pause(){
		stop = true;
	}
	
	void Play(){
		stop = false;
	}
	
	void StartPlay(){
		index = 0;
		stop = false;
	}
	
	void SetLoopOn(){
		Loop = true;
	}
	
	void SetLoopOff(){
		Loop = false;
	}
	
	void SetPingpongOn(){
		Pingpong = true;
	}
	
	void SetPingpongOff(){
		Pingpong = false;
	}
	
	void SetDelaySecond(float time){
		DelaySecond = time;
	}
	
	void Start () {
		Vector2 size = new Vector2 ( 1.0f/uvAnimationTileX, 1.0f/uvAnimationTileY ) ;	
		
		int uIndex = index % uvAnimationTileX ;
		int vIndex = index / uvAnimationTileX ;

		// Tiles count left to right with the top row first, because texture V grows upward: in a
		// 4x4 grid, index 5 gives uIndex 1 and vIndex 1, so offset (0.25, 1 - 0.25 - 0.25) =
		// (0.25, 0.5).
		Vector2 offset= new Vector2( uIndex * size.x, 1.0f - size.y - vIndex * size.y ) ;
		renderer.material.SetTextureOffset ("_MainTex", offset);
		renderer.material.SetTextureScale ("_MainTex", size);
	}
	
	void Update () {
		if( stop )
			return ;
		
		DeltaTime += Time.deltaTime;

		if( DeltaTime >= DelaySecond ) {
			if( Pingpong && !Loop ) {
				// Direction flips at the ends: in a 4x4 grid it turns downward on reaching index
				// 15 and upward on reaching 0.
				if( index == uvAnimationTileX*uvAnimationTileY -1 ) 
					PingpongFlag = false ;
				else if( index == 0 )
					PingpongFlag = true ;	
				
				if( PingpongFlag ) {
					index++;
					DeltaTime = 0;
				}
				else {
					index--;
					DeltaTime = 0;
				}
			}
			else if( !Pingpong) {
				if( index == uvAnimationTileX*uvAnimationTileY -1 ) {
					if( Loop ) {
						// Stepping past the last frame here is intended, because the modulo below
						// turns 16 back into 0.
						index++;
						DeltaTime = 0;	
					}
					else {
						stop = true ;
						return ;	
					}
				}
				else {
					index++;
					DeltaTime = 0;
				}
			}
		}

		// This keeps the index inside the tile count on every frame, including frames where the
		// delay has not yet run out.
		index = index % (uvAnimationTileX * uvAnimationTileY);
		
		if(uvAnimationTileX == 0) Debug.Log("uvAnimationTileX = 0");
		if(uvAnimationTileY == 0) Debug.Log("uvAnimationTileY = 0");
		Vector2 size = new Vector2 ( 1.0f/uvAnimationTileX, 1.0f/uvAnimationTileY ) ;	
		int uIndex = index % uvAnimationTileX ;
		int vIndex = index / uvAnimationTileX ;

		Vector2 offset= new Vector2( uIndex * size.x, 1.0f - size.y - vIndex * size.y ) ;
		renderer.material.SetTextureOffset ("_MainTex", offset);
		renderer.material.SetTextureScale ("_MainTex", size);
	}
}
