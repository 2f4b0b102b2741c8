/// <summary>
/// Holds one mercenary's owner, citizen look, level, base and quality stats, and cost.
/// </summary>
public class MercenaryData
{
	public string roleName;
	public int roleDBID;
	public int citizenGUID;
	public int tmpID;
	public int normalLV;
	public int maxHP;
	public int attack;
	public int defense;
	public int quility_MaxHP;
	public int quility_Attack;
	public int quility_Defense;
	public int cost;
}
