using UnityEngine;
using System;

/// <summary>
/// 市民類別
/// </summary>
[Serializable]
public class S_CitizenData{    
    /// <summary>
    /// guid starts at 1 and index 0 is skipped.
    /// </summary>
    public int guid;            //住民生產代號， 1 ~ 人口MAX(由0跳號)
    public int nameID;          //index of PGM_CitizenName (0 ~ PGM_CitizenName.Length-1)
    public int tmpID;		    //(-1) PGM_Char
    public int normalLV;     //not include limit break
    public int exp;			//用來作多次質變判定
    public int bunkerGUID;	//(-1)防守的位置
    public int bizGUID;      //(-1)商業區 0~8
    public int maxHP;	    //sum of base+bonus
    public int attack;       //base+bonus part
    public int defense;      //base+bonus part
    public int gold;         //只有商業神獸才有
    public int sp;           //只有商業神獸才有
    public int quility_MaxHP;
    public int quility_Attack;
    public int quility_Defense;
    public int quility_Gold;
    public int quility_SP;
    public S_CitizenOptionFlag optionFlag = new S_CitizenOptionFlag();

    /// <summary>
    /// A tmpID of -1 marks an empty citizen until a template is assigned, while the other numbers
    /// start at 0.
    /// </summary>
    public S_CitizenData()
    {
        this.tmpID = -1;
    }

}
