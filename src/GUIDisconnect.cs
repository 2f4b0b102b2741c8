/*
 * Keeps the last awakened instance as a static singleton and, on Start, registers the scene object
 * named tk2dCamera as the GUI camera.
 */
using UnityEngine;

public class GUIDisconnect : MonoBehaviour {
    protected static GUIDisconnect _instance; // for singleton
    public GameObject m_MiddleCenterAnchor;

    public static GUIDisconnect instance { get { return _instance; } }

    protected virtual void Awake() {        
        _instance = this;
    }
    
    void Start() {
        Project2App.instance.mit2DSystem.SetGUICamera(GameObject.Find("tk2dCamera"));
    }

    void Update() {
        
    }
}
