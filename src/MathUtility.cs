/// <summary>
/// 數學工具
/// </summary>
public static class MathUtility
{
	/// <summary>
	/// 最低位元 1 的位置 (0 起算)；2 的次方值即為其 log2，例 64 得 6。0 回傳 0。
	/// </summary>
	public static uint FindFirstBit(uint value)
	{
		if (value == 0)
			return 0;

		uint bit = 0;
		while ((value & 1) == 0)
		{
			value >>= 1;
			bit++;
		}
		return bit;
	}
}
