/*
 * Game application that, on initialize, builds a server service from the inherited message service
 * and a JSON converter, with message logging set by SHOW_SERVER_JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using SwdApi;
using SwdMessage;


namespace GameFramework
{
	public class NetGameApplication : GameApplication
	{
		public SwdServerService serverSevice{get;private set;	}
		protected static bool SHOW_SERVER_JSON = false; // 要不要顯示詳細收發的訊息在 log

		protected List<BaseHandler> serverReceiveHandlers = new List<BaseHandler>();
		protected override void initialize()
		{
			serverSevice = new SwdServerService(messageService,new SwdJsonCovertor(), SHOW_SERVER_JSON);
		}	





	}
	

}
