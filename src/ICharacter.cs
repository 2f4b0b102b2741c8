/*
 * GameObject asset base for characters; "character" keys its path lookups.
 */
using UnityEngine;

public abstract class ICharacter : TDataAsset<GameResourceType_Character  , GameObject>
{
    protected  ICharacter( ) { }

    public override string GetGameResourceName()
    {
        return "character";
    }

}
