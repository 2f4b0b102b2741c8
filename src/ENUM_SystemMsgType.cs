// 伺服器送出訊息讓 Client 跳出提示的來源
public enum ENUM_SystemMsgType
{

    /// <summary>
    /// Debug_MessageBox is 1 without an explicit number, and Bulletin jumps to 10.
    /// </summary>
    ENUM_SystemMsg_Debug_Log = 0,       // 送出 message 做為 debug log
    ENUM_SystemMsg_Debug_MessageBox,    // 送出 message 做為 debug，並且跳出警告視窗 (避免這類的功能使用於 release 的狀況)
    ENUM_SystemMsg_Bulletin = 10,       // 送出 message 做為一個 bulletin，以玩家身份發佈一段訊息(在聊天板上)

};
