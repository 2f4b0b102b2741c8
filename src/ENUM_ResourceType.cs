//----------------------------------------------------------------------------
// Macro
//----------------------------------------------------------------------------
public enum ENUM_ResourceType
{
    /// <summary>
    /// No values are given, so Developer is 0 and RunTime is 1.
    /// </summary>
    Developer,
    RunTime,

    // An asset that is packed in Resources, i.e. read locally as in Developer.
    Resource = Developer,
};
