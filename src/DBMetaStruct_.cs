/// <summary>
/// Attribute records for buildings and characters, each built as a pair. A Table class holds int
/// and float stats, and a Final class holds the same stats as doubles. S_BuildAttr and S_CharAttr
/// each join one Table with one Final. Building stats carry a minimum and maximum attack range,
/// while characters have a single range plus Gold and SP.
/// </summary>
public class S_BuildAttr_Table
{
	public int MaxHP;
    public int Attack;
	public int Defense;
	public int PhysicalAtk_Per;
    public int MagicAtk_Per;
    public int AirAtk_Per;
    public int GroundAtk_Per;
    public int PhysicalDef_Per;
    public int MagicDef_Per;
	public int AirDef_Per;
	public int GroundDef_Per;
	public float AttackSpeed;
	public float MoveSpeed;
	public float SightRange;
	public float AttackRangeMax;
	public float AttackRangeMin;

	/// <summary>
	/// Calculate has an empty body, so calling it leaves every field unchanged.
	/// </summary>
	public void Calculate()
	{
	}
}
/// <summary>
/// Same stats as S_BuildAttr_Table but stored as doubles, so fractional values survive.
/// </summary>
public class S_BuildAttr_Final
{
	public double maxHP;
	public double attack;
	public double defense;
	public double physicalAtk_Per;
	public double magicAtk_Per;
	public double airAtk_Per;
	public double groundAtk_Per;
	public double physicalDef_Per;
	public double magicDef_Per;
	public double airDef_Per;
	public double groundDef_Per;
	public double attackSpeed;
	public double moveSpeed;
	public double sightRange;
	public double attackRangeMax;
	public double attackRangeMin;
}
public class S_BuildAttr
{
	public S_BuildAttr_Table table;
	public S_BuildAttr_Final final;
}

public class S_CharAttr_Table
{
	public int MaxHP;
	public int Attack;
	public int Defense;
	public int PhysicalAtk_Per;
	public int MagicAtk_Per;
	public int AirAtk_Per;
	public int GroundAtk_Per;
	public int PhysicalDef_Per;
	public int MagicDef_Per;
	public int AirDef_Per;
	public int GroundDef_Per;
	public float AttackSpeed;
	public float MoveSpeed;
	public float SightRange;
	public float AttackRange;
	public int Gold;
	public int SP;
}
public class S_CharAttr_Final
{
	public double maxHP;
	public double attack;
	public double defense;
	public double physicalAtk_Per;
	public double magicAtk_Per;
	public double airAtk_Per;
	public double groundAtk_Per;
	public double physicalDef_Per;
	public double magicDef_Per;
	public double airDef_Per;
	public double groundDef_Per;
	public double attackSpeed;
	public double moveSpeed;
	public double sightRange;
	public double attackRange;
	public int gold;
	public int sp;
}
public class S_CharAttr
{
	public S_CharAttr_Table table;
	public S_CharAttr_Final final;
}
