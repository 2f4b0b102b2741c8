/*
 * A scene state whose only work is setting up the tk2d UI audio manager on begin. It asks for no
 * music, does nothing each frame and leaves cleanup to the base state.
 */
using UnityEngine;
using System.Collections.Generic;

public class SceneTransferState : GameFramework.SceneState {
    public SceneTransferState(string name, string sceneName, GameFramework.GameApplication gameApplication)
        : base(name, sceneName, gameApplication) {
    }

    protected override List<string> getRequireMusics() {
        return null;
    }

    // 啟動時呼叫
    public override void begin() {
        Project2App.Inittk2dUIAudioManager();
    }
    //Update() 狀態Update
    public override void update() {
    }

    public override void end() {
        base.end();
    }
}
