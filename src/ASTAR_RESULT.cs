//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
/// <summary>
/// Results of AStar.FindPath, the same numbers as AStar.PATH_FOUND (1) and PATH_NONEXISTENT (2).
/// </summary>
public enum ASTAR_RESULT
{
    PATHFIND_FIND_WAY = AStar.PATH_FOUND,
}
