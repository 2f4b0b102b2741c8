/// <summary>
/// Named constants.
/// </summary>
public static class Cst
{
    /// <summary>
    /// User guide GUIDs (UserGuide table).
    /// </summary>
    public static class ENUM_USER_GUIDE
    {
        // The gacha guide; MinoLinUtility checks guide 10 before listing non-gem gachas, as GUISummon does with this one.
        public const int GACHA = 10;
    }
}
