/*
 * Declares a game services demo that inherits NPDisabledFeatureDemo and holds only leaderboard and
 * achievement selection state. The time scope and maximum score results are serialized fields set
 * in the Inspector. The current IDs start null, the ID lists start empty, and the selected indices
 * start at -1.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace VoxelBusters.NativePlugins.Demo
{
	public class GameServicesDemo : NPDisabledFeatureDemo
	{
		#region Properties

		[Header ("Leaderboard Properties")]
		[SerializeField]
		private eLeaderboardTimeScope 	m_timeScope;

		private Leaderboard				m_curLeaderboard			= null;
		private string 					m_curLeaderboardGID			= null;
		private string 					m_curAchievementGID			= null;
		
		[SerializeField]
		private int 					m_maxScoreResults			= 20;
		private int 					m_curLeaderboardGIDIndex	= -1;
		private string[] 				m_leaderboardGIDList		= new string[0];
		private int 					m_curAchievementGIDIndex	= -1;
		private string[] 				m_achievementGIDList		= new string[0];

		#endregion
	}
}
