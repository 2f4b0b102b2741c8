/*
 * Draws a large on-screen button; clicking it only logs a message.
 */
using UnityEngine;

public class M_Restart : MonoBehaviour {

	void OnGUI()
	{		
		if (GUI.Button (new Rect (100, 100, 500, 500), "ConnectSetting.xml設定檔已重新建立,請點擊此按鈕來刷新專案資源後,重新啟動"))
			Debug.Log("專案資源的ConnectSetting.xml設定檔已刷新,請重新啟動");
	}

}
