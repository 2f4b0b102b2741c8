/*
 * Shows the player a one-button message box for the current disconnect reason and restarts the
 * game when it is dismissed. begin picks a title and message by reading
 * Project2App.instance.m_DisconnectType, which must be set before this state begins. It then shows
 * the box and calls Inittk2dUIAudioManager. The OK callback runs GameReStart. The other lifecycle
 * overrides only log or defer to SceneState.
 */
using System.Collections.Generic;
using GameFramework;

public class DisconnectState : SceneState
{
    public DisconnectState(string name, string sceneName, GameApplication gameApplication)
        : base(name, sceneName, gameApplication)
    {
    }

    public override void begin()
    {
        string msg = string.Empty;
        string title = string.Empty;

        // Several connection-failure types share one title and message. A type not listed here
        // leaves title and msg as they were initialized.
        switch (Project2App.instance.m_DisconnectType)
        {
            case ENUM_DisconnectType.ENUM_DisconnectType_NoInternet:
                title = GameDataDB.StrID(54);
                msg = GameDataDB.StrID(55);
                break;
            case ENUM_DisconnectType.ENUM_DisconnectType_NoConnectSetting:
            case ENUM_DisconnectType.ENUM_DisconnectType_NoPolicyServer:
            case ENUM_DisconnectType.ENUM_DisconnectType_NoGameServer:
                title = GameDataDB.StrID(54);
                msg = GameDataDB.StrID(56);
                break;
            case ENUM_DisconnectType.ENUM_DisconnectType_DuplicateLogin:
                title = GameDataDB.StrID(25);
                msg = GameDataDB.StrID(67);
                break;
            case ENUM_DisconnectType.ENUM_DisconnectType_Normal:
                title = GameDataDB.StrID(52);
                msg = GameDataDB.StrID(53);
                break;

        }

        // OK is the only button, so OnReconnectOKClick is the only way out of this state from the
        // box.
        Singleton<GUIMessageBox>.instance.Show(msg, title, ENUM_MessageBoxType.OK,
            new System.Action<tk2dUIItem>(OnReconnectOKClick));

        Project2App.Inittk2dUIAudioManager();

    }

    public void OnReconnectOKClick(tk2dUIItem uiItem)
    {
        // The clicked tk2dUIItem is ignored; any click restarts.
        Project2App.instance.GameReStart();
    }

    public override void suspend()
    {
        UnityEngine.Debug.Log("DisconnectState.suspend");
        base.suspend();
    }

    public override void resume()
    {
        UnityEngine.Debug.Log("DisconnectState.resume");
        base.resume();
    }

    public override void update()
    {
        base.update();
    }

    public override void end()
    {
        base.end();
    }


    /// <summary>
    /// Returns null rather than a list.
    /// </summary>
    protected override List<string> getRequireMusics()
    {
        return null;
    }
}
