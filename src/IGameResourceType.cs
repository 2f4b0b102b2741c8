/// <summary>
/// 資源類型的標記基底(GameResourceType_DBF、_Language、_Sound...)，供 TDataAsset&lt;D,T&gt; 區分類型
/// </summary>
public abstract class IGameResourceType
{
}
