/// <summary>
/// Resource-type marker whose emType field is preset to Character.
/// </summary>
public class GameResourceType_Character : IGameResourceType
{
	
    public ENUM_GameResourceType emType = ENUM_GameResourceType.Character;

    public GameResourceType_Character()
	{
		
	}
}
