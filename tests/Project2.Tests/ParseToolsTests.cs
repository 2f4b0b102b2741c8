/*
 * Checks that ParseTools reads int, bool and float fields from a LitJson row, giving 0 or false
 * when the key is missing or its text does not parse.
 */
using LitJson;
using Xunit;

namespace Project2.Tests
{
	// DBF rows and packets are read field by field through ParseTools.
	public class ParseToolsTests
	{
		[Fact]
		public void ReadsFieldsAndFallsBackOnMissingOrBadText()
		{
			JsonData row = JsonMapper.ToObject("{\"GUID\":\"12\",\"Open\":\"1\",\"Flag\":\"true\",\"Bad\":\"abc\",\"Rate\":\"1.5\"}");
			Assert.Equal(12, ParseTools.ParseInt(row, "GUID"));
			Assert.Equal(0, ParseTools.ParseInt(row, "Missing"));
			Assert.Equal(0, ParseTools.ParseInt(row, "Bad"));
			// Both "1" and "true" read as true, while "abc" and a missing key read as false.
			Assert.True(ParseTools.ParseBool(row, "Open"));
			Assert.True(ParseTools.ParseBool(row, "Flag"));
			Assert.False(ParseTools.ParseBool(row, "Bad"));
			Assert.False(ParseTools.ParseBool(row, "Missing"));
			Assert.Equal(1.5f, ParseTools.ParseFloat(row, "Rate"));
		}
	}
}
