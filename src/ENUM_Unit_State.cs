/// <summary>
/// Unit states as JsonSlot_PK names them; they are building states (S_BuildingData.state). A
/// locked building is one still being built, which cannot take a deployment yet.
/// </summary>
public static class ENUM_Unit_State
{
    public const ENUM_BuildingState ENUM_Unit_State_Lock = ENUM_BuildingState.ENUM_BuildingState_Build;
}
