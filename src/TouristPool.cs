/*
 * Keeps reusable male and female tourist objects. Init creates pooledAmount of each from the agent
 * manager's preloaded prefabs, parents them under the tourist container, deactivates them and
 * attaches their UI. The getters hand out the first inactive object, or add one more to the list
 * when willGrow is set. Init must run before either getter.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 觀光客 物件池
/// </summary>
public class TouristPool : MonoBehaviour {
	
	/// <summary>
	/// &lt;remarks>靜態宣告，以確保每一次要使用時不需重新宣告。&lt;/remarks>
	/// </summary>
	protected static TouristPool _instance;
	
	/// <summary>
	/// &lt;remarks>靜態宣告，以提供外部取得TouristPool實體的管道。&lt;/remarks>
	/// </summary>
	public static TouristPool instance {
		// Set in Awake, so it is null until a TouristPool has awakened.
		get {
			return _instance;
		}
	}
	
	public GameObject pooledTouristMan;    // 觀光客 男
	public GameObject pooledTouristWoman;  // 觀光客 女
	
	/// <summary>
	/// Read only by Init as the starting count. The list capacity of 3 below is just an initial
	/// size and grows as objects are added.
	/// </summary>
	public int pooledAmount = 3;           // 一行最大的人數以三人做為上限
	private List<GameObject> pooledTouristMans;    
	private List<GameObject> pooledTouristWomans;  
	/// <summary>
	/// When false, the getters return null once every pooled object is active.
	/// </summary>
	public bool willGrow = true;   // 數量是否會成長
	
	// Use this for initialization
	void Awake () {
		// 调整实体为此类
		_instance = this;
	}
	
	public void Init() {
		pooledTouristMans = new List<GameObject>(3);
		pooledTouristWomans = new List<GameObject>(3);
		for(int i = 0; i < pooledAmount; i++) {
        		GameObject obj = (GameObject)Instantiate(Project2App.instance.mapManager.AgentManager.PreLoadedAgentPrefab["B_8000000_TouristMan"]);
        		obj.transform.parent = Project2App.instance.mapManager.AgentManager.TouristContainer.transform;
			// Deactivating marks the object as free, because the getters hand out only inactive
			// objects.
			obj.SetActive(false);
            		obj.GetComponent<Tourist>().AttachUI();
       	    	pooledTouristMans.Add(obj);
      		}	
		
		for(int i = 0; i < pooledAmount; i++) {
        		GameObject obj = (GameObject)Instantiate(Project2App.instance.mapManager.AgentManager.PreLoadedAgentPrefab["B_8001000_TouristWoman"]);
        		obj.transform.parent = Project2App.instance.mapManager.AgentManager.TouristContainer.transform;
			obj.SetActive(false);
            		obj.GetComponent<Tourist>().AttachUI();
       	    	pooledTouristWomans.Add(obj);
      		}
	}
	
	// 取得被關閉中待用物件 男
	public GameObject GetPooledTouristMan() {
		for(int i = 0; i < pooledTouristMans.Count; i++) {
			// activeInHierarchy is also false when any parent is inactive, so deactivating the
			// container would make every object look free.
			if(!pooledTouristMans[i].activeInHierarchy) {
				return pooledTouristMans[i];
			}
		}
		
		// 動態增加一個Object來補充數量
		if(willGrow) {	
		     	GameObject obj = (GameObject)Instantiate(Project2App.instance.mapManager.AgentManager.PreLoadedAgentPrefab["B_8000000_TouristMan"]);
        		obj.transform.parent = Project2App.instance.mapManager.AgentManager.TouristContainer.transform;
			obj.SetActive(false);
            		obj.GetComponent<Tourist>().AttachUI();
       	    	pooledTouristMans.Add(obj);
			// The new object is returned still inactive. Once the caller activates it, the scan
			// above no longer hands it out.
			return obj;
		}
		// Reached only when every object is active and growth is off.
		return null;
	}
	
	// 取得被關閉中待用物件 女
	public GameObject GetPooledTouristWoman() {
		for(int i = 0; i < pooledTouristWomans.Count; i++) {
			if(!pooledTouristWomans[i].activeInHierarchy) {
				return pooledTouristWomans[i];
			}
		}
		
		// 動態增加一個Object來補充數量
		if(willGrow) {	
		     	GameObject obj = (GameObject)Instantiate(Project2App.instance.mapManager.AgentManager.PreLoadedAgentPrefab["B_8001000_TouristWoman"]);
        		obj.transform.parent = Project2App.instance.mapManager.AgentManager.TouristContainer.transform;
			obj.SetActive(false);
            		obj.GetComponent<Tourist>().AttachUI();
       	    	pooledTouristWomans.Add(obj);
			return obj;
		}
		return null;
	}
}
