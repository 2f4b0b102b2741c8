using UnityEngine;

public class S_MailData{
    public int mailDBID;
    public ENUM_MailType mailType;
    public System.DateTime sendTime;
    /// <summary>
    /// validTime is an absolute time, meaning the send time plus the valid span, not a duration.
    /// </summary>
    public System.DateTime validTime;   //時效有多久。填這封信發出時間+時效多久
    public string senderName;
    public string title;
    public string content;

    public int giftBoxID;  //補償-1。

    //信裡的資源，金額可能0
    public ENUM_MoneyType moneyType;
    public int moneyCount;

    /// <summary>
    /// What attachState means depends on mailType, so read it only together with mailType.
    /// </summary>
    public int attachState;//if( mailType == (int)ENUM_MailType.ENUM_MailType_BonusRequest )  0:有領過2:沒有獎勵沒有領過1:有獎勵沒有領過 
    //else if (             == (int)ENUM_MailType.Mail_Type_Support_Code) 0:不可用  1:可用 
}
