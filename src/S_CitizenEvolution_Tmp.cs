/*
 * Holds one record of three costs keyed by GUID. GetGUID exposes that key, and ParseJson does no
 * work, so the costs hold only what is assigned to the public fields directly.
 */
using LitJson;

public class S_CitizenEvolution_Tmp : I_BaseDBF
{
    //=====[變數宣告區]=================================================================
    public int GUID;                    //ID
    public int ResourceCost;            //資源花費
    public int GoldCost;                //金幣花費
    public int ItemmallPointCost;       //所花費的"鑽石"數量
    
    //=====[函式宣告區]=================================================================
    public S_CitizenEvolution_Tmp()
    {
    }

    //函式功能:取得GUID(I_BaseDBF Override)
    public int GetGUID()
    {
        return GUID;
    }

    //Override from I_BaseDBF
    public void ParseJson(string JsonString, I_BaseDBF Record)
    {

    }

    
}
