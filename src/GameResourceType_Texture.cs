/*
 * Tags the texture resource type with ENUM_GameResourceType.Texture.
 */
using UnityEngine;

public class GameResourceType_Texture : IGameResourceType
{
    public ENUM_GameResourceType emType = ENUM_GameResourceType.Texture;

}
