/// <summary>
/// Define effect state.
/// </summary>
public enum EffectState
{
    /// <summary>
    /// Show takes 1 implicitly from Idle = 0.
    /// </summary>
    Idle = 0,
    Show,
}
