/*
 * A rented-in unit: slot guid, the lending role's DB ID, template, level, base stats and quality
 * values.
 */
using UnityEngine;

public class S_MercenaryIn{
    public int guid;        //0~99
    public int fromRoleDBID;     //租借來自玩家的roleDBID
    public int tmpID;
    public int normalLV;
    public int maxHP;                //未裝備加成+進化設定
    public int attack;               //未裝備加成+進化設定
    public int defense;              //未裝備加成+進化設定
    public int quility_MaxHP;
    public int quility_Attack;
    public int quility_Defense;
}
