/// <summary>
/// FacebookLogin task report (任務回報): the command, whether it succeeded, and its result.
/// </summary>
public delegate void FBFunctionFinish(ENUM_FaceBookCmd emCmd, bool bResult, object Param);
