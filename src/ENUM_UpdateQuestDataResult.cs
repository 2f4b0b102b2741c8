//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Result codes from the server; the client names none of them.
/// </summary>
public enum ENUM_UpdateQuestDataResult
{
}
