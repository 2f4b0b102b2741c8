/// <summary>
/// User guide record.
/// </summary>
public class UserGuideRecord
{
	/// <summary>
	/// 是否观看过本教学
	/// </summary>
	public bool bPlayed;
	public string name;
	public ENUM_UserGuideType condType;
	public int cond;
	public int unitCheck;
	public int userGuideID;
	/// <summary>
	/// Fields other than bPlayed are kept as given; their meaning is set where records are read.
	/// </summary>
	public int relativeGUID;
}
