/// <summary>
/// NULL is 0, the default value, so an unset field reads as invalid data.
/// </summary>
public enum ENUM_OpenIDType
{
	ENUM_OpenID_NULL,						// 错误数据
	ENUM_OpenID_Facebook,					// Facebook
}
