/*
 * Pairs a mail record with a new-quest flag and a key that starts at -1.
 */
using UnityEngine;
using MiniJSON;

public class MailShowData
{
    public S_MailData mailData;
    public bool IsNewQuest = false;

    public int Key = -1;
}
