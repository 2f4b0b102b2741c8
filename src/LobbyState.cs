/*
 * Runs the lobby scene state: each frame it updates the role system, and until the lobby music
 * clip is found it keeps trying to start background music and background sound. end() clears both
 * and resets the flag, so the next lobby entry starts them again.
 */
using UnityEngine;
using System.Collections.Generic;
using tk2dRuntime.TileMap;
using GameFramework;
using CombatReplaySystem;

public class LobbyState : SceneState
{
	#region property

	protected Project2App gameApplication
	{
		get { return qn as Project2App; }
	}
	#endregion

    /// <summary>
    /// Stays false until the lobby music clip is found, so the clip lookup repeats on every frame
    /// until then.
    /// </summary>
    bool m_BGMousePlay = false;

	#region Begin-End
	public LobbyState(string name, string sceneName, GameApplication gameApplication)
	: base(name, sceneName, gameApplication)
	{
	}	

	public override void onGUI () 
	{
		base.onGUI ();
	}

	public override void begin() 
	{
		base.begin();
		InitChildGUI();
        begin_SetNPcQuest();
	}
    private void begin_SetNPcQuest()
    {
       
    }
	public override void update() 
	{
		base.update(); 

		gameApplication.roleSystem.Update();
        if (!m_BGMousePlay)
        {

            AudioClip tmpClip = SoundClipGenerator.GetClip("BGMusic_Lobby01");
           
            // The UnityEngine.Object bool conversion is false when GetClip returns null.
            if (tmpClip)
            {
                m_BGMousePlay = true;
                Project2App.instance.SetBGMusic(tmpClip, 30f);
            }


            // Runs in the same frame block as the music lookup, so the background sound is set
            // again on each frame until the music is found.
            tmpClip = SoundClipGenerator.GetClip("BGSound_01");
            if (tmpClip)
            {
                Project2App.instance.SetBGSound(tmpClip);
            }
        }
		
    }

    public override void end()
    {
        EndGUI();
        Project2App.instance.SetBGMusic(null, 0f);
        Project2App.instance.SetBGSound(null);
        m_BGMousePlay = false;
		base.end();
    }

    #endregion
    #region 章節關卡設置
	private void InitChildGUI()
    {

    }
    #endregion
	#region 結束處理
    public void EndGUI()
    {
    }
    #endregion

	protected override List<string> getRequireMusics() 
	{
		return null;
	}
    #region 子功能
	private void SetTestData()
	{
	}
    #endregion
}
