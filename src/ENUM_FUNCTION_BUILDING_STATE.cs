/// <summary>
/// Function building states as GUIPVP names them; they are building states (S_BuildingData.state).
/// A function building does not work while it is being built (GUIHUD makes the same temple check
/// with ENUM_BuildingState_Construct).
/// </summary>
public static class ENUM_FUNCTION_BUILDING_STATE
{
    public const ENUM_BuildingState ENUM_FUNCTION_BUILDING_STATE_DISABLE = ENUM_BuildingState.ENUM_BuildingState_Build;
}
